// Stand-in for UnityEngine.Transform and RectTransform: a parent/child hierarchy with local
// position, rotation and scale; world values are composed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Find here also searches every descendant for a name without a slash, unlike Unity's
    /// Transform.Find, which only looks among the direct children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        protected Transform() { }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent is null ? v : m_Parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p) =>
            Vector3.Scale(Quaternion.Inverse(m_LocalRotation) * ((m_Parent is null ? p : m_Parent.InverseTransformPoint(p)) - m_LocalPosition), Inverse(m_LocalScale));

        static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(dir);
        }

        public Transform parent { get => m_Parent; set => SetParent(value); }

        /// <summary>Keeps the world position, rotation and scale unless worldPositionStays is false.</summary>
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (!Alive(parent)) parent = null;
            if (ReferenceEquals(parent, m_Parent)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                m_LocalScale = parent is null ? scale : Vector3.Scale(scale, Inverse(parent.lossyScale));
            }
            Engine.SyncTree(gameObject);
        }

        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        /// <summary>A child by name or path "a/b"; a lone name is also looked for further down.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
                if ((t = t?.m_Children.Find(c => c.name == part)) is null) break;
            if (!(t is null) || n.Contains("/")) return t;
            foreach (Transform c in m_Children)
                if (!((t = c.Find(n)) is null)) return t;
            return null;
        }

        public void SetAsLastSibling()
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent?.m_Children.Add(this);
        }

        /// <summary>Walks a copy of the children, so they may be moved or destroyed meanwhile.</summary>
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        RectTransform() { }

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            // Here anchoredPosition is simply the local position, while Unity measures it from the
            // anchors to the pivot, so the two agree only when the anchors sit at the parent's
            // pivot.
            get => m_LocalPosition;
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }
    }
}
