using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// Base of the world UI pieces that ride along with a scene object: each frame it moves to
    /// its target's screen point (through the main camera, when there is one) plus m_Offset.
    /// </summary>
    public class WorldUIBindPos : MonoBehaviour
    {
        [SerializeField]
        protected Vector3 m_Offset;

        protected Transform m_Target;

        public void SetTarget(Transform target)
        {
            m_Target = target;
            UpdatePos();
        }

        private void LateUpdate()
        {
            UpdatePos();
        }

        private void UpdatePos()
        {
            if (m_Target == null)
            {
                return;
            }

            Camera cam = Camera.main;
            Vector3 pos = cam != null ? cam.WorldToScreenPoint(m_Target.position) : m_Target.position;
            transform.position = pos + m_Offset;
        }
    }
}
