/*
 * Wraps one multicast Action that starts as an empty delegate, so Invoke can be called with no
 * listeners and no null check.
 */
using UnityEngine;
using System;

namespace Utils
{
    public class Event<TProc> 
    {
        private Action<TProc> m_action = delegate { };

        public Action<TProc> Invoke
        {
            get { return m_action; }
        }

        public void AddListener(Action<TProc> proc)
        {
            m_action += proc;
        }

        public void RemoveListener(Action<TProc> proc)
        {
            m_action -= proc;
        }
    }


}
