// Stand-in for UnityEngine's object model: Object (a destroyed object equals null), Component,
// Behaviour, MonoBehaviour with coroutines, WaitForSeconds, the script attributes, and Debug
// (one line each to EngineHost.Output).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;

        public virtual string name { get; set; } = "";
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal static bool Alive(Object o) => !(o is null) && !o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o is Object other ? this == other : o is null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }

        public static Object Instantiate(Object original, Transform parent = null, bool worldPositionStays = false) =>
            Engine.Instantiate(original, parent, worldPositionStays, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent = null) =>
            Engine.Instantiate(original, parent, false, (position, rotation));
        public static T Instantiate<T>(T original, Transform parent = null, bool worldPositionStays = false) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object =>
            (T)Instantiate((Object)original, position, rotation, parent);

        public static T FindObjectOfType<T>() where T : Object => (T)Engine.FindAll(typeof(T)).Find(o => true);
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_WasLive;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            m_GameObject.SendMessage(methodName, value, options);

        internal virtual void OnLiveChanged(bool live) { }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                m_Enabled = value;
                if (this is MonoBehaviour mb) Engine.Sync(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_OnSent, m_Started;

        /// <summary>
        /// Only the IEnumerator form of StartCoroutine exists in this stub, and the class has no
        /// StopCoroutine, unlike Unity's MonoBehaviour. A coroutine here ends in one of four ways:
        /// its routine finishes or throws, its object goes inactive in the hierarchy, or the script
        /// is destroyed.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal int m_ResumeFrame;
        internal float m_ResumeTime;
        internal bool m_Done;
        internal Coroutine m_WaitFor;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Write(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// Warnings and errors become plain text lines with a prefix in this stub, whereas Unity
        /// records them as console entries of warning or error type.
        /// </summary>
        public static void LogWarning(object message) { EngineHost.Write("Warning: " + message); }
        public static void LogError(object message) { EngineHost.Write("Error: " + message); }

        // One line: type, message and the frame that threw.
        public static void LogException(Exception e) =>
            LogError(e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Split('\n')[0].Trim());
    }
}
