/*
 * Holds inner and outer radii, a suck strength and a gravity scale for a hole. Each physics step
 * it measures the mover's horizontal distance to this object.
 */
using UnityEngine;

namespace SydaTia.Demo
{
    public class HoleSucker : MonoBehaviour
    {
        public Rigidbody mover;

        public float Radius = 1f;
        public float RadiusOut = 1.85f;
        public float suckStrength = 35f;
        public float gravScale = 5f;      

        private void Start()
        {
        }

        private void FixedUpdate()
        {
            if (mover != null)
            {
                Vector3 moverPos = mover.transform.position;
                Vector3 centerPos = transform.position;

                // Flattening both y values measures the distance in the XZ plane only.
                moverPos.y = centerPos.y = 0f;

                float distance = Vector3.Distance(moverPos, centerPos);
            }
        }
    }
}
