// Stand-in for UnityEngine's rendering, audio and effects as plain data: Material, Shader,
// Texture, Sprite, the Renderers, Camera (world to screen), CanvasGroup, ParticleSystem (playing
// until its time is up), AudioSource (plays nothing), Animation and AnimationCurve.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        Shader() { }
        /// <summary>
        /// Any name gives a shader here, where Unity returns null when no shader of that name
        /// exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        /// <summary>
        /// The shader argument is ignored, while Unity builds the material from it.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source) { name = source.name; color = source.color; }
        public Color color { get; set; } = Color.white;
    }

    public class Texture : Object { }

    /// <summary>Every sprite is 100 × 100 pixels.</summary>
    public class Sprite : Object
    {
        internal Sprite() { }
        public Rect rect => new Rect(0, 0, 100, 100);
    }

    public class Renderer : Component
    {
        Material m_Material;
        [NonSerialized] bool m_Own;

        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!m_Own) m_Material = m_Material is null ? new Material((Shader)null) : new Material(m_Material) { name = m_Material.name + " (Instance)" };
                m_Own = true;
                return m_Material;
            }
            set { m_Material = value; m_Own = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }

    public class TrailRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get
            {
                List<Object> all = Engine.FindAll(typeof(Camera)).FindAll(c => ((Camera)c).enabled);
                // When no enabled camera is tagged MainCamera, any enabled camera is returned,
                // while Unity returns null.
                return (Camera)(all.Find(c => ((Camera)c).gameObject.tag == "MainCamera") ?? all.Find(c => true));
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            // A perspective camera is taken to have a 60° field of view.
            float h = orthographic ? orthographicSize : 0.577f * l.z;
            if (Math.Abs(h) < 1e-6f) return new Vector3(Screen.width / 2f, Screen.height / 2f, l.z);
            return new Vector3((l.x * Screen.height / Screen.width / h + 1f) * Screen.width / 2, (l.y / h + 1f) * Screen.height / 2, l.z);
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    /// <summary>Plays when its object goes live, until its delay, duration and lifetime pass.</summary>
    public sealed class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }
            public float duration { get => m_PS.m_Duration; set => m_PS.m_Duration = value; }
            public bool loop { get => m_PS.m_Loop; set => m_PS.m_Loop = value; }
            public float startDelayMultiplier { get => m_PS.m_StartDelay; set => m_PS.m_StartDelay = value; }
            public float startLifetimeMultiplier { get => m_PS.m_StartLifetime; set => m_PS.m_StartLifetime = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_PS;
            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.m_Emission; set => m_PS.m_Emission = value; }
            public float rateOverDistanceMultiplier { get => m_PS.m_RateOverDistance; set => m_PS.m_RateOverDistance = value; }
        }

        float m_Duration = 5f, m_StartDelay, m_StartLifetime = 5f, m_RateOverDistance;
        bool m_Loop = true, m_Emission = true;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Start;

        ParticleSystem() { }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public bool isPlaying => m_Playing && (m_Loop || Time.time - m_Start < m_StartDelay + m_Duration + m_StartLifetime);

        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.OnLiveChanged(true);
        }

        public void Stop() { m_Playing = false; }
        /// <summary>
        /// This is empty, while Unity's Clear removes the live particles.
        /// </summary>
        public void Clear() { }

        internal override void OnLiveChanged(bool live)
        {
            m_Playing = live;
            m_Start = Time.time;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Animation : Behaviour { }

    public class AnimationCurve
    {
        float m_T0, m_V0, m_T1, m_V1;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { m_T0 = timeStart, m_V0 = valueStart, m_T1 = timeEnd, m_V1 = valueEnd };

        public float Evaluate(float time) => m_T1 > m_T0 ? Mathf.Lerp(m_V0, m_V1, (time - m_T0) / (m_T1 - m_T0)) : m_V0;
    }
}
