/*
 * Moves any object entering this trigger to the paired wall's door point and sets the inherited
 * m_Timer to 1.3. Only the transform position changes, so a rigidbody's velocity is kept.
 */
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class GatewayWall : WallBase
    {
        [SerializeField]
        private GatewayWall m_OutDoor = null;
        [SerializeField]
        private Transform m_DoorRoot = null;

        private Renderer m_Render = null;

        private void OnTriggerEnter(Collider other)
        {
            SendBall(other.gameObject);
            m_Timer = 1.3f;
        }

        public void SendBall(GameObject ball)
        {
            m_OutDoor.ReceiveBall(ball);
        }

        public void ReceiveBall(GameObject ball)
        {
            ball.transform.position = m_DoorRoot.position;
        }
    }
}
