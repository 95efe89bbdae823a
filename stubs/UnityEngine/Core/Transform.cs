// Stand-in for the Unity engine: Transform tree (local and world position, rotation, scale) and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        protected Transform() { }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value.normalized; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Vector3 position
        {
            get { return m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
            set { m_localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
        }
        public Quaternion rotation
        {
            get { return m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
            set { m_localRotation = (m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value).normalized; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        /// <summary>World scale, ignoring the skew that rotated parents add.</summary>
        public Vector3 lossyScale { get { return m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale; } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 v = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, position);
            return m_parent != null ? m_parent.TransformPoint(v) : v;
        }
        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(m_localRotation) * ((m_parent != null ? m_parent.InverseTransformPoint(position) : position) - m_localPosition);
            return Unscale(v, m_localScale);
        }

        static Vector3 Unscale(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
        }

        // ---------- hierarchy ----------
        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }
        /// <summary>
        /// A root reports 0 here, unlike Unity, which numbers root objects by their order in the
        /// scene.
        /// </summary>
        public int GetSiblingIndex() { return m_parent != null ? m_parent.m_children.IndexOf(this) : 0; }

        /// <summary>Re-parents; with worldPositionStays the world position, rotation and scale are kept. Active state changes run OnEnable/OnDisable.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_parent || parent == this)
            {
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool bWasActive = gameObject.activeInHierarchy;
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = parent;
            if (parent != null)
            {
                parent.m_children.Add(this);
                gameObject.m_bKeep = false;
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                m_localScale = parent != null ? Unscale(scale, parent.lossyScale) : scale;
            }
            if (bWasActive != gameObject.activeInHierarchy)
            {
                Engine.Refresh(gameObject);
            }
        }

        /// <summary>A child by name, or by a path "a/b/c" of names below this one.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform ch in t.m_children)
                {
                    if (ch.name == part)
                    {
                        found = ch;
                        break;
                    }
                }
                if (found == null)
                {
                    return null;
                }
                t = found;
            }
            return t;
        }
    }

    /// <summary>A Transform with a rectangle (no layout is computed: rect is sizeDelta around a centred pivot).</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        RectTransform() { }

        public Rect rect { get { return new Rect(-0.5f * sizeDelta.x, -0.5f * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }
}
