/*
 * Observable value: assigning Value stores it and then calls every registered listener with it,
 * even when it equals the old value.
 */
using System;

namespace Utils
{
    public class PropValue<T>
    {
        T m_value;
        Action<T> m_listeners;

        public T Value
        {
            set
            {
                m_value = value;
                if (m_listeners != null)
                    m_listeners(m_value);
            }

            get
            {
                return m_value;
            }
        }

        public void AddListener(Action<T> action)
        {
            m_listeners += action;
        }

        /// <summary>
        /// With bInitCall set, only the newly added action is called at once with the current
        /// value.
        /// </summary>
        public void AddListener(Action<T> action, bool bInitCall)
        {
            AddListener(action);
            if (bInitCall)
                action(Value);
        }
        public void RemoveListener(Action<T> action)
        {
            m_listeners -= action;
        }
    }

}
