// Stand-in for the Unity engine: the object registry, messages by name and the frame loop (EngineHost is the one non-engine entry).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's entry: builds scenes, runs frames. Not part of Unity.</summary>
    public static class EngineHost
    {
        /// <summary>Host builds the scene's objects; called by Application.LoadLevel after the old scene's objects (not DontDestroyOnLoad) are dropped.
        /// Awake/OnEnable of what it builds run after it returns, as on a scene load.</summary>
        public static Action<string> BuildScene;
        /// <summary>Invoked once per Step before Update.</summary>
        public static Action OnFrame;

        /// <summary>Same as Application.LoadLevel: now when called between frames, at the end of the frame when called during one.</summary>
        public static void LoadScene(string name) { Application.LoadLevel(name); }

        /// <summary>One frame: Time advanced; OnFrame; pending Start; FixedUpdate (per fixed step due); Update; Invoke/coroutines; LateUpdate; end-of-frame coroutines; due Destroy; pending scene load.</summary>
        public static void Step(float dt) { Engine.Step(dt); }

        /// <summary>Drops every object (OnDisable/OnDestroy run), prefabs too; Time to 0; Input cleared.</summary>
        public static void Reset() { Engine.Reset(); }

        /// <summary>Live root objects of the scene (prefabs excluded).</summary>
        public static IEnumerable<GameObject> Roots
        {
            get
            {
                foreach (GameObject go in Engine.s_objects.ToArray())
                {
                    if (!go.m_bDestroyed && !go.m_bPrefab && go.transform.m_parent == null)
                    {
                        yield return go;
                    }
                }
            }
        }

        /// <summary>The object and every object below it, depth first, inactive ones too.</summary>
        public static IEnumerable<GameObject> Subtree(GameObject root) { return Engine.Subtree(root); }

        /// <summary>Makes a root object a prefab, as an asset is in Unity: not in the scene (no messages, not in Roots, kept across loads); Instantiate gives live clones.
        /// Mark it before adding components so that none of them wakes.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.m_bPrefab = true;
            Engine.Refresh(go);
            return go;
        }
    }

    internal static class Engine
    {
        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static List<Invocation> s_invokes = new List<Invocation>();
        internal static List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        /// <summary>While above 0, objects built or cloned do not wake (Awake/OnEnable) until the caller activates them.</summary>
        internal static int s_iSuspend;
        internal static int s_iCloning;
        internal static GameObject s_newOwner;
        internal static bool s_bInFrame;
        internal static string s_strPendingScene;
        static Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal sealed class Invocation
        {
            internal MonoBehaviour m_owner;
            internal string m_strMethod;
            internal float m_fTime, m_fRepeat;
            internal Invocation(MonoBehaviour owner, string strMethod, float fTime, float fRepeat) { m_owner = owner; m_strMethod = strMethod; m_fTime = fTime; m_fRepeat = fRepeat; }
        }

        internal static Component Create(Type type, GameObject owner)
        {
            GameObject prev = s_newOwner;
            s_newOwner = owner;
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                s_newOwner = prev;
            }
        }

        /// <summary>An instance method without parameters, of any accessibility, found on the type or its bases.</summary>
        internal static MethodInfo Find(Type type, string strName)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_methods.TryGetValue(type, out byName))
            {
                s_methods[type] = byName = new Dictionary<string, MethodInfo>();
            }
            MethodInfo m;
            if (!byName.TryGetValue(strName, out m))
            {
                for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name == strName && mi.GetParameters().Length == 0 && !mi.IsAbstract)
                        {
                            m = mi;
                            break;
                        }
                    }
                }
                byName[strName] = m;
            }
            return m;
        }

        /// <summary>Calls a message by name; an exception is logged, as Unity does, and the frame goes on.</summary>
        internal static object Send(MonoBehaviour b, string strName)
        {
            MethodInfo m = Find(b.GetType(), strName);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            var res = new List<GameObject>();
            var stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                res.Add(t.gameObject);
                for (int i = t.m_children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.m_children[i]);
                }
            }
            return res;
        }

        /// <summary>Brings the subtree's behaviours in line with their active/enabled state: Awake once when first active, then OnEnable; OnDisable when they stop being active and enabled
        /// (a deactivated object also loses its coroutines).</summary>
        internal static void Refresh(GameObject root)
        {
            if (s_iSuspend > 0 || root.m_bDestroyed)
            {
                return;
            }
            foreach (GameObject go in Subtree(root))
            {
                bool bActive = go.activeInHierarchy;
                foreach (Component c in go.m_components.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b == null || b.m_bDestroyed)
                    {
                        continue;
                    }
                    if (bActive && !b.m_bAwoken)
                    {
                        b.m_bAwoken = true;
                        Send(b, "Awake");
                    }
                    bool bWant = bActive && b.m_bEnabled && !b.m_bDestroyed;
                    if (bWant && !b.m_bOnEnabled)
                    {
                        b.m_bOnEnabled = true;
                        Send(b, "OnEnable");
                    }
                    else if (!bWant && b.m_bOnEnabled)
                    {
                        b.m_bOnEnabled = false;
                        Send(b, "OnDisable");
                    }
                    if (!bActive)
                    {
                        b.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void DestroyTree(GameObject root)
        {
            List<GameObject> all = Subtree(root);
            root.m_bActive = false;
            Refresh(root);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b != null && b.m_bAwoken && !b.m_bDestroyed)
                    {
                        Send(b, "OnDestroy");
                    }
                }
            }
            foreach (GameObject go in all)
            {
                go.m_bDestroyed = true;
                foreach (Component c in go.m_components)
                {
                    Forget(c);
                }
                s_objects.Remove(go);
            }
            Transform parent = root.transform.m_parent;
            if (parent != null)
            {
                parent.m_children.Remove(root.transform);
            }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            var b = c as MonoBehaviour;
            if (b != null)
            {
                if (b.m_bOnEnabled)
                {
                    b.m_bOnEnabled = false;
                    Send(b, "OnDisable");
                }
                if (b.m_bAwoken)
                {
                    Send(b, "OnDestroy");
                }
            }
            Forget(c);
            c.m_gameObject.m_components.Remove(c);
        }

        static void Forget(Component c)
        {
            c.m_bDestroyed = true;
            var b = c as MonoBehaviour;
            if (b != null)
            {
                b.StopAllCoroutines();
                s_behaviours.Remove(b);
                s_invokes.RemoveAll(i => i.m_owner == b);
            }
        }

        static bool Live(MonoBehaviour b) { return !b.m_bDestroyed && b.m_bOnEnabled; }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
            {
                if (!b.m_bStarted && Live(b))
                {
                    b.m_bStarted = true;
                    var routine = Send(b, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
        }

        static void Broadcast(string strName)
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
            {
                if (b.m_bStarted && Live(b))
                {
                    Send(b, strName);
                }
            }
        }

        static void ResumeCoroutines(bool bEndOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (!co.m_bDone && (bEndOfFrame ? co.m_wait is WaitForEndOfFrame : co.Ready()))
                {
                    co.Advance();
                }
            }
            s_coroutines.RemoveAll(co => co.m_bDone);
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in s_invokes.ToArray())
            {
                if (inv.m_fTime > Time.time || !s_invokes.Contains(inv))
                {
                    continue;
                }
                if (inv.m_fRepeat > 0f)
                {
                    inv.m_fTime += inv.m_fRepeat;
                }
                else
                {
                    s_invokes.Remove(inv);
                }
                if (Find(inv.m_owner.GetType(), inv.m_strMethod) == null)
                {
                    Debug.LogError("Trying to Invoke method: " + inv.m_owner.GetType().Name + "." + inv.m_strMethod + " couldn't be called.");
                    continue;
                }
                Send(inv.m_owner, inv.m_strMethod);
            }
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> kv in s_destroys.ToArray())
            {
                if (kv.Value <= Time.time)
                {
                    s_destroys.Remove(kv);
                    if (kv.Key)
                    {
                        kv.Key.DestroyNow();
                    }
                }
            }
        }

        internal static void Step(float dt)
        {
            s_bInFrame = true;
            try
            {
                Time.Advance(dt);
                Action onFrame = EngineHost.OnFrame;
                if (onFrame != null)
                {
                    onFrame();
                }
                RunStarts();
                float fDelta = Time.deltaTime;
                while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
                {
                    Time.fixedTime += Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Broadcast("FixedUpdate");
                    Time.deltaTime = fDelta;
                }
                Broadcast("Update");
                RunInvokes();
                ResumeCoroutines(false);
                Broadcast("LateUpdate");
                ResumeCoroutines(true);
                RunDestroys();
                Input.EndFrame();
            }
            finally
            {
                s_bInFrame = false;
            }
            if (s_strPendingScene != null)
            {
                string strName = s_strPendingScene;
                s_strPendingScene = null;
                LoadScene(strName);
            }
        }

        /// <summary>Drops the scene's objects except DontDestroyOnLoad ones and prefabs, has the host build the new one, then wakes it.</summary>
        internal static void LoadScene(string strName)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_bDestroyed && go.transform.m_parent == null && !go.m_bKeep && !go.m_bPrefab)
                {
                    go.DestroyNow();
                }
            }
            s_destroys.RemoveAll(kv => !kv.Key);
            Application.s_strLevel = strName;
            if (EngineHost.BuildScene == null)
            {
                Debug.LogError("Scene '" + strName + "' couldn't be loaded: no host builds scenes (EngineHost.BuildScene).");
                return;
            }
            s_iSuspend++;
            try
            {
                EngineHost.BuildScene(strName);
            }
            finally
            {
                s_iSuspend--;
            }
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.transform.m_parent == null)
                {
                    Refresh(go);
                }
            }
        }

        internal static void Reset()
        {
            s_iSuspend = 0;
            s_strPendingScene = null;
            // OnDestroy handlers may create objects again (a singleton asked for on the way out), so repeat until none is left.
            bool bAny = true;
            while (bAny)
            {
                bAny = false;
                foreach (GameObject go in s_objects.ToArray())
                {
                    if (!go.m_bDestroyed && go.transform.m_parent == null)
                    {
                        go.DestroyNow();
                        bAny = true;
                    }
                }
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroys.Clear();
            Time.Reset();
            Input.Reset();
            Application.s_strLevel = "";
        }
    }
}
