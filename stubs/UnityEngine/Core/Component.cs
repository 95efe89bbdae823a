// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Gives each component its owning object and name, forwards component lookups to that object,
    /// and runs coroutines: StartCoroutine adds a Coroutine to the engine's shared list and
    /// advances it to its first yield, after which the frame loop resumes it when Ready reports the
    /// wait over, with yielded enumerators run nested on its stack.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public Component() { m_gameObject = Engine.s_newOwner; }

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        internal override string GetName() { return m_gameObject != null ? m_gameObject.name : base.GetName(); }
        internal override void SetName(string strName) { if (m_gameObject != null) m_gameObject.name = strName; else base.SetName(strName); }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }

        internal override void DestroyNow() { Engine.DestroyComponent(this); }
    }

    public class Behaviour : Component
    {
        internal bool m_bEnabled = true;

        /// <summary>Setting it runs OnEnable/OnDisable when the object is active.</summary>
        public bool enabled
        {
            get { return m_bEnabled; }
            set
            {
                if (m_bEnabled != value)
                {
                    m_bEnabled = value;
                    if (m_gameObject != null)
                    {
                        Engine.Refresh(m_gameObject);
                    }
                }
            }
        }
        public bool isActiveAndEnabled { get { return m_bEnabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_bAwoken, m_bOnEnabled, m_bStarted;

        /// <summary>Runs the routine up to its first yield now; fails (null) on an inactive object, as Unity does.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (m_gameObject == null || !m_gameObject.activeInHierarchy || m_bDestroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine.s_coroutines.Add(co);
            co.Advance();
            return co;
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.s_coroutines)
            {
                if (co.m_owner == this)
                {
                    co.m_bDone = true;
                }
            }
        }

        public void Invoke(string methodName, float time) { Engine.s_invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, -1f)); }
        /// <summary>
        /// The repeat rate is passed on unchecked, so a rate of zero or below gives a single call
        /// in this stub, whereas Unity throws for a repeat rate not above 0.00001.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.s_invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, repeatRate)); }
    }

    /// <summary>
    /// Derives only from object here, unlike Unity, where WaitForSeconds and Coroutine are
    /// YieldInstruction subclasses.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal float m_fSeconds;
        public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    /// <summary>A running routine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits for.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour m_owner;
        internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal float m_fWakeTime;
        internal int m_iFrame;
        internal bool m_bDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        /// <summary>True when what it waits for (other than the end of the frame) has come.</summary>
        internal bool Ready()
        {
            if (m_wait is Coroutine)
            {
                return ((Coroutine)m_wait).m_bDone;
            }
            if (m_wait is WaitForSeconds)
            {
                return Time.frameCount > m_iFrame && Time.time >= m_fWakeTime;
            }
            return !(m_wait is WaitForEndOfFrame) && Time.frameCount > m_iFrame;
        }

        internal void Advance()
        {
            while (!m_bDone)
            {
                IEnumerator top = m_stack.Peek();
                bool bMore;
                try
                {
                    bMore = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_bDone = true;
                    return;
                }
                if (!bMore)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0)
                    {
                        m_bDone = true;
                    }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator)
                {
                    m_stack.Push((IEnumerator)cur);
                    continue;
                }
                m_wait = cur;
                m_iFrame = Time.frameCount;
                if (cur is WaitForSeconds)
                {
                    m_fWakeTime = Time.time + ((WaitForSeconds)cur).m_fSeconds;
                }
                return;
            }
        }
    }
}
