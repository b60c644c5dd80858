using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Finds a UI node for a guide, e.g. the node an arrow points at.
    /// </summary>
    public interface IUINodeFinder
    {
        Transform FindNode();
    }

    /// <summary>
    /// Finds a node by its path: under the UI root or one of its layers first
    /// ("MainPanel/m_BtnStart"), else as a scene path ("UIRoot/Normal/MainPanel/m_BtnStart").
    /// Null when nothing matches.
    /// </summary>
    public class UINodeFinder : IUINodeFinder
    {
        private string m_Path;

        public UINodeFinder(string path)
        {
            m_Path = path;
        }

        public Transform FindNode()
        {
            Transform root = TMonoSingleton<UIMgr>.S.uiRoot;
            Transform node = root.Find(m_Path);

            for (int i = 0; node == null && i < root.childCount; i++)
            {
                node = root.GetChild(i).Find(m_Path);
            }

            if (node == null)
            {
                GameObject obj = GameObject.Find(m_Path);
                if (obj != null)
                {
                    node = obj.transform;
                }
            }
            return node;
        }
    }
}
