// Stand-in for the Unity engine: UnityEngine.Object (null semantics, Instantiate, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string m_name;
        internal bool m_bDestroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }
        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string strName) { m_name = strName; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_bDestroyed; }
        public static bool operator ==(Object x, Object y)
        {
            bool bX = IsNull(x), bY = IsNull(y);
            return bX || bY ? bX && bY : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // ---------- Instantiate ----------
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object { return (T)Clone(original, parent, instantiateInWorldSpace, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, Tuple.Create(position, rotation)); }

        static Object Clone(Object original, Transform parent, bool bWorld, Tuple<Vector3, Quaternion> pose)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
            if (src == null)
            {
                // An asset (material, texture...): a shallow copy.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Engine.s_iSuspend++;
            Engine.s_iCloning++;
            GameObject dst;
            try
            {
                dst = CloneTree(src, map);
                foreach (var kv in new List<KeyValuePair<object, object>>(map))
                {
                    if (kv.Key is Component)
                    {
                        CopyFields((Component)kv.Key, (Component)kv.Value, map);
                    }
                }
                dst.name = src.name + "(Clone)";
                Transform t = dst.transform;
                if (pose != null)
                {
                    t.SetParent(parent, false);
                    t.position = pose.Item1;
                    t.rotation = pose.Item2;
                }
                else if (parent == null)
                {
                    // Without a parent the clone keeps the original's place in the world.
                    t.position = src.transform.position;
                    t.rotation = src.transform.rotation;
                }
                else
                {
                    Vector3 pos = src.transform.position; Quaternion rot = src.transform.rotation;
                    t.SetParent(parent, false);
                    if (bWorld)
                    {
                        t.position = pos;
                        t.rotation = rot;
                    }
                }
            }
            finally
            {
                Engine.s_iSuspend--;
                Engine.s_iCloning--;
            }
            Engine.Refresh(dst);
            return original is GameObject ? dst : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform ? new Type[] { typeof(RectTransform) } : Type.EmptyTypes);
            dst.m_bActive = src.m_bActive;
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.isStatic = src.isStatic;
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (Component c in src.m_components)
            {
                if (!(c is Transform))
                {
                    map[c] = dst.AddComponent(c.GetType());
                }
            }
            foreach (Transform ch in src.transform.m_children)
            {
                CloneTree(ch.gameObject, map).transform.SetParent(dst.transform, false);
            }
            return dst;
        }

        /// <summary>Copies a component's fields as Unity's serializer does: references into the cloned tree are re-pointed; arrays, lists, [Serializable] game classes and engine helper
        /// classes (UnityEvent...) are copied. A game's private field that is not [SerializeField] is copied only when it holds a value, a string or an engine object; otherwise it keeps
        /// the clone's own initial value (so clones share no runtime collections or delegates).</summary>
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour)
            {
                ((Behaviour)dst).m_bEnabled = ((Behaviour)src).m_bEnabled;
            }
            if (src is Transform)
            {
                var s = (Transform)src; var d = (Transform)dst;
                d.m_localPosition = s.m_localPosition; d.m_localRotation = s.m_localRotation; d.m_localScale = s.m_localScale;
            }
            for (Type t = src.GetType(); t != typeof(Transform) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(src);
                    bool bSerialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Assembly == typeof(Object).Assembly) && !f.IsDefined(typeof(NonSerializedAttribute), false);
                    // A private game field without SerializeField is still copied here when it
                    // holds a number, struct, enum, string or engine object, even if it is marked
                    // NonSerialized. Unity's Instantiate leaves such a field at the value the
                    // clone's own construction gives it.
                    if (!bSerialized && v != null && !(v is Object) && !(v is string) && !f.FieldType.IsValueType)
                    {
                        continue;
                    }
                    f.SetValue(dst, CopyValue(v, map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
            {
                return v;
            }
            object mapped;
            if (map.TryGetValue(v, out mapped))
            {
                return mapped;
            }
            if (v is Object)
            {
                return v;
            }
            Type t = v.GetType();
            if (v is Array)
            {
                var a = (Array)((Array)v).Clone();
                map[v] = a;
                for (int i = 0; i < a.Length; i++)
                {
                    a.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (object o in (IList)v)
                {
                    l.Add(CopyValue(o, map));
                }
                return l;
            }
            if ((t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly || t.Assembly == typeof(Object).Assembly) && !(v is Delegate))
            {
                object c = RuntimeHelpers.GetUninitializedObject(t);
                // Because of the map, two fields that point at one serializable object end up
                // pointing at one shared copy. Unity's default serializer stores such objects
                // inline, so its clone would get two separate copies.
                map[v] = c;
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                {
                    foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(c, CopyValue(f.GetValue(v), map));
                    }
                }
                return c;
            }
            // Anything else, such as a Dictionary or a delegate in a public field, is returned as
            // is, so the original and the clone share it. Unity does not serialize these and
            // leaves the clone's field at its initial value.
            return v;
        }

        // ---------- Destroy ----------
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        /// <summary>Takes effect at the end of the frame (after end-of-frame coroutines), or once the delay has passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Engine.s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }
        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                obj.DestroyNow();
            }
        }
        internal virtual void DestroyNow() { m_bDestroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (go != null)
            {
                // For a component or a child object, this marks the root as kept. Unity applies
                // DontDestroyOnLoad only to root GameObjects or components on them, and for other
                // objects it just logs a warning.
                go.transform.root.gameObject.m_bKeep = true;
            }
        }
    }
}
