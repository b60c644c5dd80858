// Stand-in for UnityEngine.GameObject: name, tag, active state, components, SendMessage by
// name and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Mimics a scene object whose scripts get messages only while it and every ancestor is active,
    /// outside a prefab template, woken and not mid-copy; activation changes and new components are
    /// handed to the engine to sync.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Template;   // a prefab: it and its children run no messages
        internal bool m_Pending;    // made between BeginScene and EndScene, not woken yet
        internal bool m_Building;   // an Instantiate copy whose fields are not copied yet

        /// <summary>
        /// Any string is accepted as a tag in this stub, whereas Unity throws when the tag is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(typeof(Transform), name) { }

        internal GameObject(Type transformType, string name)
        {
            this.name = name;
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_Pending = Engine.s_SceneLoading;
            Engine.s_Objects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;

        /// <summary>False inside a prefab template, as for an asset outside the scene.</summary>
        public bool activeInHierarchy => Engine.Up(this, g => g.m_ActiveSelf && !g.m_Template);

        /// <summary>Active, in the scene and woken: its scripts get messages.</summary>
        internal bool Live => !m_Destroyed && Engine.Up(this, g => g.m_ActiveSelf && !g.m_Template && !g.m_Pending && !g.m_Building);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Every UIBehaviour subclass, EventSystem included, swaps in a RectTransform here, while
        /// Unity adds one only for components that require it.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            // UI parts get a RectTransform, as in the editor.
            if ((componentType == typeof(RectTransform) || componentType.IsSubclassOf(typeof(EventSystems.UIBehaviour))) && !(m_Transform is RectTransform))
                ToRectTransform();
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            Component c = Engine.Attach(this, componentType);
            Engine.SyncComponent(c);
            return c;
        }

        void ToRectTransform()
        {
            Transform old = m_Transform, rt = (Transform)Activator.CreateInstance(typeof(RectTransform), true);
            rt.m_GameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            rt.m_Children.ForEach(c => c.m_Parent = rt);
            if (!(old.m_Parent is null)) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            m_Components[0] = m_Transform = rt;
            old.m_Destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)m_Components.Find(c => c is T && !c.m_Destroyed);
        public Component GetComponent(Type type) => m_Components.Find(c => type.IsInstanceOfType(c) && !c.m_Destroyed);

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            foreach (GameObject go in Engine.Tree(this))
                if (includeInactive || Engine.Up(go, g => g.m_ActiveSelf))
                    list.AddRange(go.m_Components.FindAll(c => c is T && !c.m_Destroyed).ConvertAll(c => (T)(object)c));
            return list.ToArray();
        }

        /// <summary>Calls the method, public or not, on every script of this object.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed) received |= Engine.Send(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>An active scene object by name, or by path from a root ("Root/Child").</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/', 2);
            foreach (GameObject go in Engine.s_Objects)
                if (go.name == parts[0] && (parts.Length == 1 || go.m_Transform.m_Parent is null))
                {
                    GameObject found = parts.Length == 1 ? go : go.m_Transform.Find(parts[1])?.gameObject;
                    if (found != null && found.activeInHierarchy) return found;
                }
            return null;
        }
    }
}
