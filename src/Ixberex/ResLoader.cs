using System.Collections.Generic;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Loads assets from Resources by plain name and keeps what it loaded. Names can be queued
    /// with Add2Load and loaded in one batch with LoadSync().
    /// </summary>
    public class ResLoader
    {
        private string m_Name;
        private List<string> m_WaitLoad = new List<string>();
        private Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        public static ResLoader Allocate(string name)
        {
            return new ResLoader(name);
        }

        private ResLoader(string name)
        {
            m_Name = name;
        }

        public void Add2Load(string name)
        {
            if (!string.IsNullOrEmpty(name) && !m_WaitLoad.Contains(name))
            {
                m_WaitLoad.Add(name);
            }
        }

        /// <summary>
        /// Loads every queued name.
        /// </summary>
        public void LoadSync()
        {
            string[] names = m_WaitLoad.ToArray();
            m_WaitLoad.Clear();
            for (int i = 0; i < names.Length; i++)
            {
                LoadSync(names[i]);
            }
        }

        /// <summary>
        /// The asset, or null when Resources has none of that name.
        /// </summary>
        public Object LoadSync(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            Object asset;
            if (m_Loaded.TryGetValue(name, out asset) && asset != null)
            {
                return asset;
            }

            asset = Resources.Load(name);
            if (asset != null)
            {
                m_Loaded[name] = asset;
            }
            return asset;
        }

        public Sprite FindSprite(string name)
        {
            return Resources.Load<Sprite>(name);
        }

        /// <summary>
        /// Sprites are found by their own name; the atlas name only groups them.
        /// </summary>
        public Sprite FindSprite(string atlas, string name)
        {
            return FindSprite(name);
        }
    }

    /// <summary>
    /// Keeps the app's common assets loaded for the whole run.
    /// </summary>
    public class ResHolder : TSingleton<ResHolder>
    {
        private ResLoader m_Loader = ResLoader.Allocate("ResHolder");

        public ResLoader loader
        {
            get { return m_Loader; }
        }

        public void AddRes(string name)
        {
            m_Loader.Add2Load(name);
        }
    }

    /// <summary>
    /// The game's sprite holder; sprites are found through ResLoader.FindSprite.
    /// </summary>
    public class SpritesHandler
    {
    }
}
