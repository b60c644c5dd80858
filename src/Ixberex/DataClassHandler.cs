using System.IO;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Base of saved data. The dirty flag is a private field, so it is not saved.
    /// </summary>
    public abstract class IDataClass
    {
        private bool m_IsDirty = false;

        public void SetDataDirty()
        {
            m_IsDirty = true;
        }

        public bool IsDirty()
        {
            return m_IsDirty;
        }

        public void ClearDirty()
        {
            m_IsDirty = false;
        }
    }

    /// <summary>
    /// Holds one data class for the whole app, saved as JSON in
    /// persistentDataPath/&lt;type name&gt;.json.
    /// </summary>
    public class DataClassHandler<T> where T : IDataClass, new()
    {
        private const float AUTO_SAVE_INTERVAL = 60.0f;

        protected static T m_Data;

        private static bool m_AutoSaveEnabled = false;

        /// <summary>
        /// Loaded on first use if Load has not run yet.
        /// </summary>
        public static T data
        {
            get
            {
                if (m_Data == null)
                {
                    m_Data = ReadData();
                }
                return m_Data;
            }
        }

        public static void Save()
        {
            if (m_Data == null)
            {
                return;
            }

            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(DataFilePath(), JsonUtility.ToJson(m_Data));
            m_Data.ClearDirty();
        }

        /// <summary>
        /// Reads the saved file, or starts new data. Data already in memory is kept, so nobody
        /// holding a part of it is left with a stale copy.
        /// </summary>
        public void Load()
        {
            if (m_Data == null)
            {
                m_Data = ReadData();
            }
        }

        /// <summary>
        /// Every 60 real seconds, dirty data is saved. Enabling it again adds no second timer.
        /// </summary>
        public void EnableAutoSave()
        {
            if (m_AutoSaveEnabled)
            {
                return;
            }
            m_AutoSaveEnabled = true;
            Timer.S.Post2Really(OnAutoSave, AUTO_SAVE_INTERVAL, -1);
        }

        private static void OnAutoSave(int count)
        {
            if (m_Data != null && m_Data.IsDirty())
            {
                Save();
            }
        }

        private static string DataFilePath()
        {
            return Path.Combine(Application.persistentDataPath, typeof(T).Name + ".json");
        }

        private static T ReadData()
        {
            string path = DataFilePath();
            if (File.Exists(path))
            {
                try
                {
                    T loaded = JsonUtility.FromJson<T>(File.ReadAllText(path));
                    if (loaded != null)
                    {
                        return loaded;
                    }
                }
                catch (System.Exception e)
                {
                    Log.i("Load {0} failed: {1}", typeof(T).Name, e.Message);
                }
            }
            return new T();
        }
    }

    /// <summary>
    /// Kept by the player data owner for dirty-data bookkeeping; saving goes through
    /// DataClassHandler, so it holds no state yet.
    /// </summary>
    public class DataDirtyRecorder
    {
    }
}
