/*
 * Runs on the ground object. Each physics step it fetches LevelMgr's gaming body if it has none
 * yet, and measures that body's horizontal distance to this object's center. It also exposes its
 * renderer so SceneCtrller can recolor the ground.
 */
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class CentripetalChecker : MonoBehaviour
    {
        [SerializeField]
        private Renderer m_Renderer;

        public Renderer Renderer => m_Renderer;

        private Rigidbody m_Mover;
        
        public float fRadiusIn = 0.8f;
        public float fRadiusOut = 1.3f;
        public float fCenStrength = 30f;
        public float fGravScale = 10f;

        private void FixedUpdate()
        {
            if (m_Mover == null)
            {
                // Fetching is retried each physics step until LevelMgr has registered a body.
                m_Mover = TSingleton<LevelMgr>.S.levelGamingBody;
            }
             
            if (m_Mover != null)
            {
                Vector3 moverPos = m_Mover.transform.position;
                Vector3 centerPos = transform.position;

                // Both y values are zeroed, so the distance is measured in the XZ plane only.
                moverPos.y = centerPos.y = 0f;

                float distance = Vector3.Distance(moverPos, centerPos);
            }
        }
    }
}
