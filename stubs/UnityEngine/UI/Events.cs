// Stand-in for UnityEngine.Events (UnityEvent and UnityAction): listeners added in code, invoked in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        protected readonly List<System.Delegate> m_listeners = new List<System.Delegate>();

        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }

        /// <summary>
        /// Listeners are called on a copy, so one added or removed during the call takes effect from the next call.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction call in m_listeners.ToArray())
            {
                call();
            }
        }
    }
}
