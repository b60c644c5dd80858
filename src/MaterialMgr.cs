/*
 * Loads the floor materials named in the inspector once, at singleton init, drops any that fail to
 * load, and hands out a random one that differs from the previous result.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ixberex;

namespace SydaTia.Game
{
    public class MaterialMgr : TMonoSingleton<MaterialMgr>
    {
        [SerializeField]
        private string[] m_FloorMatNames;
        private List<Material> m_FloorMats;
        private ResLoader m_Loader;

        private Material m_LastResult = null;

        public override void OnSingletonInit()
        {
            m_Loader = ResLoader.Allocate("MaterialMgr");
            m_FloorMats = new List<Material>();

            foreach (string mat in m_FloorMatNames)
            {
                Material loadMat = m_Loader.LoadSync(mat) as Material;
                if (loadMat != null)
                {
                    m_FloorMats.Add(loadMat);
                }
            }
        }

        public Material GetRandomMat()
        {

            if (m_LastResult == null)
            {
                m_LastResult = m_FloorMats.GetRandomItem();
            }
            else
            {
                // Leaves out the previous result. With a single material this list is empty, so
                // calls alternate between that material and null, because a null last result lets
                // any material be picked.
                var result = (from m in m_FloorMats where m != m_LastResult select m).ToList();
                if (result != null && result.Count > 0)
                {
                    m_LastResult = result.GetRandomItem();
                }
                else
                {
                    m_LastResult = null;
                }
            }

            return m_LastResult;
        }
    }
}
