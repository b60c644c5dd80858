/*
 * Loads effect prefabs through a given loader into named object pools. On request it takes pooled
 * instances, attaches ParticleCtrller, parents them under this object and places them at the given
 * point. InitEffectControl must run before any Play method, because each one allocates from a pool
 * by the name Init registered. The bingo and show-heart effects store their callbacks on
 * ParticleCtrller as overCallback, while the coin effect runs its callback when its move tween
 * ends. It also shows, places and hides the two-point direction line that BallBase draws while
 * aiming.
 */
using System;
using DG.Tweening;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class EffectControl : TMonoSingleton<EffectControl>
    {
        private ResLoader m_Loader;

        [SerializeField]
        private LineRenderer m_LineDirection;

        public void InitEffectControl(ResLoader loader)
        {
            Log.i("InitEffectControl.");

            // Stored before Init because Init loads every prefab through it.
            m_Loader = loader;

            Init();
        }

        #region  [Q]特效池初始化
        /// <summary>
        /// Sets up the effect pools once, before any Play call; each Play method returns silently
        /// if its pool gives nothing.
        /// </summary>
        private void Init()
        {
            GameObject go;

            // Each pool key here matches the name a Play method passes to Allocate, so a renamed
            // key must change in both places.
            go = m_Loader.LoadSync("p_Correct") as GameObject;
            TMonoSingleton<GameObjectPoolMgr>.S.AddPool("p_Correct", go, 20, 1);

            go = m_Loader.LoadSync("p_SoftPunchHeavy") as GameObject;
            TMonoSingleton<GameObjectPoolMgr>.S.AddPool("p_SoftPunchHeavy", go, 3, 1);

            go = m_Loader.LoadSync("Whoosh-in") as GameObject;
            TMonoSingleton<GameObjectPoolMgr>.S.AddPool("Whoosh-in", go, 3, 1);

            go = m_Loader.LoadSync("bombHeart") as GameObject;
            TMonoSingleton<GameObjectPoolMgr>.S.AddPool("bombHeart", go, 2, 1);

            go = m_Loader.LoadSync("show_heart") as GameObject;
            TMonoSingleton<GameObjectPoolMgr>.S.AddPool("show_heart", go, 2, 1);

            go = m_Loader.LoadSync("bombHeart_Small") as GameObject;
            TMonoSingleton<GameObjectPoolMgr>.S.AddPool("bombHeart_Small", go, 2, 1);

            go = m_Loader.LoadSync("Eff_DiamondBigGet") as GameObject;
            TMonoSingleton<GameObjectPoolMgr>.S.AddPool("Eff_DiamondBigGet", go, 2, 1);
        }
        #endregion

        private void PlayParticleSystem(GameObject p, Vector3 position)
        {
            // Clear drops particles left from an earlier use before the instance is moved and
            // replayed.
            var particleSystem = p.GetComponent<ParticleSystem>();
            particleSystem.Clear();
            particleSystem.transform.SetParent(transform);
            particleSystem.transform.position = position;

            particleSystem.Play();
        }

        /// <summary>
        /// Returns -1 for a looping system and 0 when emission is off. Otherwise it returns start
        /// delay plus lifetime, or, when particles are emitted over distance, delay plus the larger
        /// of duration and lifetime. Example: delay 0.2, lifetime 1 and no distance rate give 1.2.
        /// </summary>
        private float ParticleSystemLength(ParticleSystem ps)
        {
            float max = 0.0f;
            if (ps.emission.enabled)
            {
                if (ps.main.loop) return -1.0f;
                float local = 0.0f;
                if (ps.emission.rateOverDistanceMultiplier <= 0.0f)
                {
                    local = ps.main.startDelayMultiplier + ps.main.startLifetimeMultiplier;
                }
                else
                {
                    local = ps.main.startDelayMultiplier + Mathf.Max(ps.main.duration, ps.main.startLifetimeMultiplier);
                }
                if (local > max) max = local;
            }
            return max;
        }

        public void SwitchDirectionLine(bool state)
        {
            if (m_LineDirection != null)
            {
                m_LineDirection.gameObject.SetActive(state);
            }
        }

        /// <summary>
        /// Also activates the line, so each drag update makes it visible again after
        /// SwitchDirectionLine(false) hid it.
        /// </summary>
        public void SetLinePoint(Vector3 p1, Vector3 p2)
        {
            if (m_LineDirection != null)
            {
                m_LineDirection.gameObject.SetActive(true);
                m_LineDirection.SetPosition(0, p1);
                m_LineDirection.SetPosition(1, p2);
            }
        }

        public void PlayGetBigCoinsEffect(Transform trs, Vector3 src, Vector3 des, Action callback = null, float duration = 0.5f)
        {
            GameObject effect = TMonoSingleton<GameObjectPoolMgr>.S.Allocate("Eff_DiamondBigGet");
            // An empty pool still runs the callback at once, so the caller's flow goes on without
            // the effect.
            if (effect == null)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            var mono = effect.AddMissingComponent<ParticleCtrller>();

            // SetMaxTimeUseless is called before the tweens, and ResetMaxTimeUseful only when the
            // move finishes.
            mono.SetMaxTimeUseless();

            effect.transform.SetParent(trs.parent);
            effect.transform.position = src;
            effect.transform.localScale = Vector3.one;
			// Both tweens wait 0.5 s, then shrink the effect to half size and move it to des over
			// the same duration. des is local to trs.parent, the parent set above.
			effect.transform.DOScale(Vector3.one * 0.5f, duration).SetDelay(0.5f);
			effect.transform.DOLocalMove(des, duration).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
                effect.GetComponent<ParticleCtrller>().ResetMaxTimeUseful();
            }).SetDelay(0.5f);
        }

        /// <summary>
        /// 在球撞击墙壁的时候
        /// </summary>
        /// <param name="pos"></param>
        public void PlayHitEffect(Vector3 pos)
        {
            GameObject go = TMonoSingleton<GameObjectPoolMgr>.S.Allocate("p_Correct");
            if (go == null)
            {
                return;
            }
            go.AddMissingComponent<ParticleCtrller>();

            go.transform.SetParent(transform);
            go.transform.position = pos;
            go.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// 难关石头击碎
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="callback"></param>
        public void PlayBingoEffect(Vector3 pos, Action callback = null)
        {
            GameObject go = TMonoSingleton<GameObjectPoolMgr>.S.Allocate("p_SoftPunchHeavy");
            if (go == null)
            {
                // Unlike the coin effect, an empty pool here returns without invoking the
                // callback.
                return;
            }
            var mono = go.AddMissingComponent<ParticleCtrller>();
            mono.overCallback = callback;

            go.transform.SetParent(transform);
            go.transform.position = pos;
            go.transform.localScale = Vector3.one;
            // Turned -90 degrees on X, unlike the other effects.
            go.transform.localEulerAngles = new Vector3(-90, 0, 0);
        }

        /// <summary>
        /// 石头碎片
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="callback"></param>
        public void PlayBingoEffectBig(Vector3 pos, Action callback = null)
        {
            GameObject go = TMonoSingleton<GameObjectPoolMgr>.S.Allocate("Whoosh-in");
            if (go == null)
            {
                return;
            }
            var mono = go.AddMissingComponent<ParticleCtrller>();
            mono.overCallback = callback;

            go.transform.SetParent(transform);
            go.transform.position = pos;
            go.transform.localScale = Vector3.one;
            go.transform.localEulerAngles = Vector3.zero;
        }

        public void PlayBombHeartEffect(Vector3 pos)
        {
            string path = string.Empty;
            // A progress of exactly 4 picks the large effect; any other value, such as 3, picks
            // bombHeart_Small.
            if (TSingleton<LevelMgr>.S.levelProgress == 4)
            {
                path = "bombHeart";
            }
            else
            {
                path = "bombHeart_Small";
            }
            var go = TMonoSingleton<GameObjectPoolMgr>.S.Allocate(path);
            if (go == null)
            {
                return;
            }

            go.AddMissingComponent<ParticleCtrller>();

            go.transform.SetParent(transform);
            go.transform.position = pos;
            go.transform.localScale = Vector3.one;
        }

        public void PlayShowHeartEffect(Vector3 pos, Action callBack = null)
        {
            var go = TMonoSingleton<GameObjectPoolMgr>.S.Allocate("show_heart");
            if (go == null)
            {
                return;
            }
            var mono = go.AddMissingComponent<ParticleCtrller>();
            mono.overCallback = callBack;

            go.transform.SetParent(transform);
            go.transform.position = pos;
            go.transform.localScale = Vector3.one;
            go.transform.localEulerAngles = Vector3.zero;
        }
    }
}
