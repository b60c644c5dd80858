using UnityEngine;
using Ixberex;

namespace SydaTia.Game
{
    public class WallBase : MonoBehaviour
    {
        [SerializeField]
        private bool m_HitDeath = false;

        [SerializeField, Range(1, 3)]
        private float m_BounceMultiRatio = 1;

        [SerializeField]
        private Color m_ColorOrigin = Color.white;

        [SerializeField]
        private Color m_ColorHit = new Color(0.5f, 0.6f, 1, 1);

        [SerializeField]
        private float m_FadeDuration = 1.3f;

        protected float m_Timer;

        private Material m_WallMat;

        private void Start()
        {
            m_WallMat = GetComponent<MeshRenderer>().material;
            m_Timer = 0.0f;

            UpdateColor();
        }

        private void UpdateColor()
        {
            m_WallMat.color = Color.Lerp(m_ColorOrigin, m_ColorHit, m_Timer / m_FadeDuration);
        }

        private void Update()
        {
            UpdateColor();

            m_Timer = Mathf.Max(0.0f, m_Timer - Time.deltaTime);
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (Physics.autoSimulation)
            {
                m_Timer = 1.3f;

                TMonoSingleton<EffectControl>.S.PlayHitEffect((collision.transform.position + collision.contacts[0].point) / 2.0f);

#if UNITY_EDITOR
                Debug.LogWarning(string.Format("Pos:{0}.", this.transform.position));
                Debug.LogWarning(string.Format("Contact Point:{0}.", collision.contacts[0].point));
#endif

                GameExtensions.DoBuzz();
                TMonoSingleton<AudioMgr>.S.PlaySound("Effect_Wall");

                if (m_HitDeath)
                {
                    BallBase ball = collision.gameObject.GetComponent<BallBase>();
                    if (ball != null && !ball.CtrlLock)
                    {
                        ball.Reset(true);
                    }
                }
            }

            if (m_BounceMultiRatio > 1)
            {
                collision.rigidbody.AddForce(collision.impulse * (m_BounceMultiRatio - 1), ForceMode.Impulse);
            }

            OnSomeThingHit(collision);
        }

        public virtual void OnSomeThingHit(Collision collision) { }

        /// <summary>
        /// 颜色随着碰撞变化：红色收缩死亡
        /// </summary>
        public void SetRedColor()
        {
            m_ColorOrigin = Helper.String2ColorHex("FF3A3AFF");
            m_ColorHit = Helper.String2ColorHex("9C3746FF");
            m_HitDeath = true;
        }

        /// <summary>
        /// 颜色随着碰撞变化：绿色展开，不会死亡
        /// </summary>
        public void SetGreenColor()
        {
            m_ColorOrigin = Helper.String2ColorHex("C7FF45FF");
            m_ColorHit = Helper.String2ColorHex("327844FF");
            m_HitDeath = false;
        }
    }
}
