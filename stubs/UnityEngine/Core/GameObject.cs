// Stand-in for the Unity engine: GameObject (components, active flags, tags, layers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds an object's component list, led by its Transform or RectTransform, and its active
    /// flag; AddComponent and SetActive hand the object to Engine.Refresh so Awake, OnEnable and
    /// OnDisable run at once, while lookups skip destroyed components and activeInHierarchy walks
    /// the parent chain, failing on any inactive, prefab or destroyed ancestor.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_bActive = true;
        internal bool m_bKeep;
        internal bool m_bPrefab;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.s_objects.Add(this);
            bool bRect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_transform = (Transform)Engine.Create(bRect ? typeof(RectTransform) : typeof(Transform), this);
            m_components.Add(m_transform);
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform))
                {
                    AddComponent(t);
                }
            }
        }

        public Transform transform { get { return m_transform; } }
        /// <summary>
        /// Any int is stored here, while Unity rejects layers outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag that is not defined is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return m_bActive; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    GameObject go = t.gameObject;
                    if (!go.m_bActive || go.m_bPrefab || go.m_bDestroyed)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>Runs Awake/OnEnable or OnDisable on the subtree at once when its active state in the hierarchy changes.</summary>
        public void SetActive(bool value)
        {
            if (m_bActive == value)
            {
                return;
            }
            m_bActive = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        /// <summary>Adds the component (and the ones its [RequireComponent] names); Awake and OnEnable run inside this call when the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && !(m_transform is RectTransform))
            {
                return ReplaceTransform();
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                Debug.LogError("Can't add component 'Transform' to " + name + " because such a component is already added.");
                return null;
            }
            if (Engine.s_iCloning == 0)
            {
                foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    if (GetComponent(req.m_Type0) == null)
                    {
                        AddComponent(req.m_Type0);
                    }
                }
            }
            Component c = Engine.Create(componentType, this);
            m_components.Add(c);
            if (c is MonoBehaviour)
            {
                Engine.s_behaviours.Add((MonoBehaviour)c);
                Engine.Refresh(this);
            }
            return c;
        }

        Component ReplaceTransform()
        {
            Transform old = m_transform;
            var rt = (RectTransform)Engine.Create(typeof(RectTransform), this);
            rt.m_localPosition = old.m_localPosition; rt.m_localRotation = old.m_localRotation; rt.m_localScale = old.m_localScale;
            rt.m_parent = old.m_parent;
            if (old.m_parent != null)
            {
                old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            }
            rt.m_children = old.m_children;
            foreach (Transform ch in rt.m_children)
            {
                ch.m_parent = rt;
            }
            m_components[m_components.IndexOf(old)] = rt;
            m_transform = rt;
            old.m_bDestroyed = true;
            return rt;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_bDestroyed)
                {
                    return c;
                }
            }
            return null;
        }
        public T[] GetComponents<T>()
        {
            var res = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T && !c.m_bDestroyed)
                {
                    res.Add((T)(object)c);
                }
            }
            return res.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }
        /// <summary>Components on this object and below (depth first), on active objects only.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var res = new List<T>();
            foreach (GameObject go in Engine.Subtree(this))
            {
                if (go.activeInHierarchy)
                {
                    res.AddRange(go.GetComponents<T>());
                }
            }
            return res.ToArray();
        }

        internal override void DestroyNow() { Engine.DestroyTree(this); }
    }
}
