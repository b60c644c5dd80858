// Stand-in for UnityEngine physics: a Rigidbody moves by its velocity each fixed step (AddForce by
// ForceMode; no gravity, no collision). The engine's part delivers contacts and triggers with
// SendMessage("OnCollisionEnter", new Collision(…)) and SendMessage("OnTriggerEnter", collider).
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

    public sealed class Rigidbody : Component
    {
        bool m_IsKinematic;

        Rigidbody() { }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;   // kept only: no gravity is simulated
        public RigidbodyConstraints constraints { get; set; }

        public bool isKinematic
        {
            get => m_IsKinematic;
            set
            {
                m_IsKinematic = value;
                if (value) velocity = angularVelocity = Vector3.zero;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass > 0f ? mass : 1f;
            // The velocity changes at once, not at the next physics step as in Unity.
            velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
        }

        /// <summary>
        /// Only position moves here; angularVelocity is never applied, so nothing spins as in Unity
        /// and the FreezeRotation flags have no effect.
        /// </summary>
        internal void Integrate(float dt)
        {
            if (m_IsKinematic) return;
            Vector3 d = velocity * dt;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) d.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) d.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) d.z = 0;
            transform.position += d;
            velocity *= Mathf.Clamp01(1f - drag * dt);
        }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider { }

    public class SphereCollider : Collider { }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    /// <summary>A contact as seen by the object that was hit: gameObject is the other one.</summary>
    public class Collision
    {
        readonly GameObject m_Other;

        public Collision(GameObject other, Vector3 point, Vector3 impulse)
        {
            m_Other = other;
            this.impulse = impulse;
            contacts = new[] { new ContactPoint { point = point } };
        }

        public GameObject gameObject => m_Other;
        public Transform transform => m_Other.transform;
        public Rigidbody rigidbody => m_Other.GetComponent<Rigidbody>();
        public Vector3 impulse { get; }
        public ContactPoint[] contacts { get; }
    }

    public static class Physics
    {
        public static bool autoSimulation { get; set; } = true;
    }
}
