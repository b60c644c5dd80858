using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// UI that follows the play field: the ball's lives, the aiming circle and the prize box
    /// guide. S is the open panel, or null while it is closed.
    /// </summary>
    public class WorldUIPanel : AbstractPanel
    {
        [SerializeField]
        private BallLifeHandler m_BallLife;
        [SerializeField]
        private Transform m_CtrlCircle;
        [SerializeField]
        private BallLoveHandler m_BoxGuide;

        private Vector3 m_CtrlStartPos;
        private bool m_CtrlShown = false;

        private static WorldUIPanel m_Current;

        public static WorldUIPanel S
        {
            get { return m_Current; }
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_Current = this;
            m_CtrlCircle.gameObject.SetActive(false);
        }

        protected override void BeforDestroy()
        {
            base.BeforDestroy();
            if (m_Current == this)
            {
                m_Current = null;
            }
        }

        public void SetBallLife(Transform target, int count)
        {
            m_BallLife.SetTarget(target);
            m_BallLife.Show(count);
        }

        public void HideBallLife(bool instance = false)
        {
            m_BallLife.Hide(instance);
        }

        /// <summary>
        /// Shows the circle where the aiming touch began (screen position).
        /// </summary>
        public void SetCtrlCircle(Vector3 screenPos)
        {
            m_CtrlStartPos = screenPos;
            m_CtrlShown = true;
            m_CtrlCircle.position = screenPos;
            m_CtrlCircle.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the circle. True when the release is farther than Define.CTRL_EXIT_RANG from
        /// where the touch began, so it counts as a shot; a release with no aim begun is no
        /// cancel either, so it also gives true.
        /// </summary>
        public bool HideCtrlCircle(Vector3 releasePos)
        {
            m_CtrlCircle.gameObject.SetActive(false);
            if (!m_CtrlShown)
            {
                return true;
            }
            m_CtrlShown = false;
            return Vector3.Distance(m_CtrlStartPos, releasePos) > Define.CTRL_EXIT_RANG;
        }

        public void ShowBoxGuide(Transform target)
        {
            m_BoxGuide.SetTarget(target);
            m_BoxGuide.Show();
        }
    }
}
