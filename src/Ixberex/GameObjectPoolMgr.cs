using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Named pools of prefab copies. Allocate reuses a recycled copy or makes a new one; Recycle
    /// keeps up to the pool's max count and destroys the rest.
    /// </summary>
    [TMonoSingleton("[App]/GameObjectPoolMgr")]
    public class GameObjectPoolMgr : TMonoSingleton<GameObjectPoolMgr>
    {
        private class Pool
        {
            public string name;
            public GameObject prefab;
            public int maxCount;
            public Stack<GameObject> cache = new Stack<GameObject>();
        }

        private Dictionary<string, Pool> m_Pools = new Dictionary<string, Pool>();
        // Which pool each copy came from.
        private Dictionary<GameObject, Pool> m_Owners = new Dictionary<GameObject, Pool>();

        /// <summary>
        /// The first registration of a name wins; later ones are ignored. initCount copies are
        /// made up front.
        /// </summary>
        public void AddPool(string name, GameObject prefab, int maxCount, int initCount)
        {
            if (m_Pools.ContainsKey(name))
            {
                return;
            }

            Pool pool = new Pool();
            pool.name = name;
            pool.prefab = prefab;
            pool.maxCount = maxCount;
            m_Pools.Add(name, pool);

            if (prefab == null)
            {
                return;
            }

            for (int i = 0; i < initCount && i < maxCount; i++)
            {
                Recycle(Create(pool));
            }
        }

        /// <summary>
        /// An active copy, or null when the pool is unknown or has no prefab.
        /// </summary>
        public GameObject Allocate(string name)
        {
            Pool pool;
            if (!m_Pools.TryGetValue(name, out pool) || pool.prefab == null)
            {
                return null;
            }

            GameObject go = null;
            // Copies destroyed while cached compare equal to null and are skipped.
            while (go == null && pool.cache.Count > 0)
            {
                go = pool.cache.Pop();
            }
            if (go == null)
            {
                go = Create(pool);
            }

            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// A copy from no pool is destroyed.
        /// </summary>
        public void Recycle(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            Pool pool;
            if (!m_Owners.TryGetValue(go, out pool))
            {
                Destroy(go);
                return;
            }

            if (pool.cache.Contains(go))
            {
                return;
            }

            if (pool.cache.Count >= pool.maxCount)
            {
                m_Owners.Remove(go);
                Destroy(go);
                return;
            }

            go.SetActive(false);
            go.transform.SetParent(transform, false);
            pool.cache.Push(go);
        }

        private GameObject Create(Pool pool)
        {
            GameObject go = Instantiate(pool.prefab, transform) as GameObject;
            go.name = pool.name;
            m_Owners.Add(go, pool);
            return go;
        }
    }

    /// <summary>
    /// Put on a pooled effect: once its particle system has played, or after the max time, the
    /// object goes back to its pool and overCallback runs. SetMaxTimeUseless suspends that (e.g.
    /// while the effect is tweened) and ResetMaxTimeUseful restores it with a fresh max time.
    /// </summary>
    public class ParticleCtrller : MonoBehaviour
    {
        [SerializeField]
        private float m_MaxTime = 3.0f;

        public Action overCallback;

        private bool m_MaxTimeUseful = true;
        private bool m_HasPlayed = false;
        private float m_Timer = 0;

        public void SetMaxTimeUseless()
        {
            m_MaxTimeUseful = false;
        }

        public void ResetMaxTimeUseful()
        {
            m_MaxTimeUseful = true;
            m_Timer = 0;
        }

        // Each allocation starts afresh.
        private void OnEnable()
        {
            m_MaxTimeUseful = true;
            m_HasPlayed = false;
            m_Timer = 0;
        }

        private void Update()
        {
            if (!m_MaxTimeUseful)
            {
                return;
            }

            m_Timer += Time.deltaTime;
            ParticleSystem particle = GetComponentInChildren<ParticleSystem>();
            bool isPlaying = particle != null && particle.isPlaying;
            if (isPlaying)
            {
                m_HasPlayed = true;
            }

            if ((m_HasPlayed && !isPlaying) || m_Timer >= m_MaxTime)
            {
                Over();
            }
        }

        private void Over()
        {
            Action callback = overCallback;
            overCallback = null;
            TMonoSingleton<GameObjectPoolMgr>.S.Recycle(gameObject);
            if (callback != null)
            {
                callback();
            }
        }
    }
}
