// Stand-in for EZ Camera Shake (EZCameraShake): a CameraShaker that sums its shake instances
// each frame and offsets its own transform from where it rested when it woke.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        // How far a magnitude of 1 moves (units) and turns (degrees) the transform on each axis.
        public Vector3 DefaultPosInfluence = new Vector3(0.15f, 0.15f, 0.15f);
        public Vector3 DefaultRotInfluence = new Vector3(1f, 1f, 1f);

        private readonly List<CameraShakeInstance> m_Instances = new List<CameraShakeInstance>();
        private Vector3 m_RestPosition;
        private Vector3 m_RestRotation;

        private void Awake()
        {
            Instance = this;
            m_RestPosition = transform.localPosition;
            m_RestRotation = transform.localEulerAngles;
        }

        // A shake that fades in and holds until faded out.
        public CameraShakeInstance StartShake(float magnitude, float roughness, float fadeInTime)
        {
            CameraShakeInstance instance = new CameraShakeInstance(magnitude, roughness);
            instance.PositionInfluence = DefaultPosInfluence;
            instance.RotationInfluence = DefaultRotInfluence;
            instance.StartFadeIn(fadeInTime);
            m_Instances.Add(instance);
            return instance;
        }

        // A shake that fades in, then straight out again.
        public CameraShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            CameraShakeInstance instance = StartShake(magnitude, roughness, fadeInTime);
            instance.m_Sustain = false;
            instance.m_FadeOutTime = fadeOutTime;
            return instance;
        }

        private void Update()
        {
            // The transform is left alone while there is nothing to shake it.
            if (m_Instances.Count == 0)
            {
                return;
            }
            Vector3 position = Vector3.zero;
            Vector3 rotation = Vector3.zero;
            foreach (CameraShakeInstance instance in m_Instances.ToArray())
            {
                Vector3 shake = instance.UpdateShake(Time.deltaTime);
                position += new Vector3(shake.x * instance.PositionInfluence.x, shake.y * instance.PositionInfluence.y, shake.z * instance.PositionInfluence.z);
                rotation += new Vector3(shake.x * instance.RotationInfluence.x, shake.y * instance.RotationInfluence.y, shake.z * instance.RotationInfluence.z);
                if (instance.isInactive && instance.DeleteOnInactive)
                {
                    m_Instances.Remove(instance);
                }
            }
            transform.localPosition = m_RestPosition + position;
            transform.localEulerAngles = m_RestRotation + rotation;
        }
    }

    public class CameraShakeInstance
    {
        public Vector3 PositionInfluence;
        public Vector3 RotationInfluence;
        // Dropped by the shaker once it has faded out.
        public bool DeleteOnInactive = true;
        // Retuned while the shake runs.
        public float Magnitude;
        public float Roughness;

        internal bool m_Sustain;
        internal float m_FadeOutTime;
        // The fade level, 0 to 1, and how fast it changes a second.
        private float m_Fade;
        private float m_FadeSpeed;
        private float m_Tick;

        public CameraShakeInstance(float magnitude, float roughness)
        {
            Magnitude = magnitude;
            Roughness = roughness;
        }

        internal bool isInactive
        {
            get { return m_Fade <= 0f && m_FadeSpeed <= 0f; }
        }

        // Fades in over the time and then holds.
        public void StartFadeIn(float fadeInTime)
        {
            m_Sustain = true;
            m_FadeSpeed = fadeInTime > 0f ? 1f / fadeInTime : 1e9f;
        }

        public void StartFadeOut(float fadeOutTime)
        {
            m_Sustain = false;
            m_FadeSpeed = fadeOutTime > 0f ? -1f / fadeOutTime : -1e9f;
        }

        // Moves the fade on and returns this frame's shake, each axis within +-magnitude.
        internal Vector3 UpdateShake(float deltaTime)
        {
            m_Fade = Math.Clamp(m_Fade + m_FadeSpeed * deltaTime, 0f, 1f);
            if (m_Fade >= 1f && m_FadeSpeed > 0f)
            {
                m_FadeSpeed = 0f;
                if (!m_Sustain)
                {
                    StartFadeOut(m_FadeOutTime);
                }
            }
            // Roughness is wobbles a second; the three axes wobble out of step.
            m_Tick += deltaTime * Roughness;
            double phase = m_Tick * 2.0 * Math.PI;
            float amount = Magnitude * m_Fade;
            return new Vector3((float)Math.Sin(phase) * amount, (float)Math.Sin(phase * 1.31 + 1.7) * amount, (float)Math.Sin(phase * 0.77 + 3.1) * amount);
        }
    }
}
