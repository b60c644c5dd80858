using System;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Plain singleton: S makes the instance on first use and calls OnSingletonInit once.
    /// The class keeps a public constructor, so a separate instance can still be made with new.
    /// </summary>
    public class TSingleton<T> where T : TSingleton<T>, new()
    {
        private static T m_Instance;

        public static T S
        {
            get
            {
                if (m_Instance == null)
                {
                    // Stored before init, so OnSingletonInit may read S itself.
                    m_Instance = new T();
                    m_Instance.OnSingletonInit();
                }
                return m_Instance;
            }
        }

        public virtual void OnSingletonInit()
        {
        }
    }

    /// <summary>
    /// Where a mono singleton is created when the scene has none, e.g. "[App]/ApplicationMgr".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TMonoSingletonAttribute : Attribute
    {
        private string m_Path;

        public TMonoSingletonAttribute(string path)
        {
            m_Path = path;
        }

        public string path
        {
            get { return m_Path; }
        }
    }

    /// <summary>
    /// MonoBehaviour singleton. S takes the scene's instance first, else creates a GameObject at the
    /// TMonoSingleton path (or named after the type) and adds T. OnSingletonInit runs once per
    /// instance, on that first S, so a scene instance already has its fields. A destroyed instance
    /// is found or created again on the next S.
    /// </summary>
    public class TMonoSingleton<T> : MonoBehaviour where T : TMonoSingleton<T>
    {
        private static T m_Instance;

        private bool m_SingletonInited = false;

        public static T S
        {
            get
            {
                if (m_Instance == null)
                {
                    T instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        instance = CreateInstance();
                    }
                    m_Instance = instance;

                    if (!instance.m_SingletonInited)
                    {
                        instance.m_SingletonInited = true;
                        instance.OnSingletonInit();
                    }
                }
                return m_Instance;
            }
        }

        public virtual void OnSingletonInit()
        {
        }

        private static T CreateInstance()
        {
            string path = typeof(T).Name;
            object[] attributes = typeof(T).GetCustomAttributes(typeof(TMonoSingletonAttribute), true);
            if (attributes.Length > 0)
            {
                path = ((TMonoSingletonAttribute)attributes[0]).path;
            }

            GameObject go = FindOrCreatePath(path);
            T instance = go.GetComponent<T>();
            if (instance == null)
            {
                instance = go.AddComponent<T>();
            }
            return instance;
        }

        /// <summary>
        /// "[App]/ApplicationMgr": finds or creates the "[App]" root, then its child.
        /// </summary>
        private static GameObject FindOrCreatePath(string path)
        {
            string[] names = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            GameObject root = GameObject.Find(names[0]);
            if (root == null)
            {
                root = new GameObject(names[0]);
            }

            Transform parent = root.transform;
            for (int i = 1; i < names.Length; i++)
            {
                Transform child = parent.Find(names[i]);
                if (child == null)
                {
                    child = new GameObject(names[i]).transform;
                    child.SetParent(parent, false);
                }
                parent = child;
            }
            return parent.gameObject;
        }
    }
}
