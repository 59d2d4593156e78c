/*
 * An observable value. Assigning Value stores it and then calls every listener with the new value,
 * even when it equals the old one.
 */
using UnityEngine;
using System;


namespace Utils
{
    public class PropValue<T>
    {
        private T m_value;
        private System.Action<T> m_listeners;

        public T Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                if (m_listeners != null)
                {
                    m_listeners(m_value);
                }
            }
        }

        public void AddListener(System.Action<T> action)
        {
            m_listeners += action;
        }

        /// <summary>
        /// With bInitCall true, the new listener is also called once right away with the current
        /// value.
        /// </summary>
        public void AddListener(System.Action<T> action, bool bInitCall)
        {
            AddListener(action);
            if (bInitCall)
                action(this.Value);
        }

        public void RemoveListener(System.Action<T> action)
        {
            m_listeners -= action;
        }
    }
}
