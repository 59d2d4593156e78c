// Stand-in for the Unity engine (UnityEngine): MonoBehaviour with coroutines and invokes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;

		public WaitForSeconds(float seconds)
		{
			m_fSeconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_fUntil;
		internal int m_iFrame;
		internal bool m_bDone;

		internal bool Ready()
		{
			if (Time.frameCount <= m_iFrame)
				return false;
			if (m_wait is WaitForSeconds)
				return Time.time >= m_fUntil;
			if (m_wait is WWW)
				return ((WWW)m_wait).isDone;
			if (m_wait is Coroutine)
				return ((Coroutine)m_wait).m_bDone;
			return true;
		}

		internal void Advance()
		{
			while (!m_bDone)
			{
				IEnumerator top = m_stack.Peek();
				bool bMore = false;
				try
				{
					bMore = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
					m_bDone = true;
					return;
				}
				if (!bMore)
				{
					m_stack.Pop();
					if (m_stack.Count == 0)
						m_bDone = true;
					continue;
				}
				m_wait = top.Current;
				if (m_wait is IEnumerator)
				{
					m_stack.Push((IEnumerator)m_wait);
					continue;
				}
				m_iFrame = Time.frameCount;
				if (m_wait is WaitForSeconds)
					m_fUntil = Time.time + ((WaitForSeconds)m_wait).m_fSeconds;
				return;
			}
		}
	}

	class InvokeEntry
	{
		public MonoBehaviour m_owner;
		public string m_strName;
		public float m_fNext;
		public float m_fRate;
		public bool m_bDead;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_bAwoken;
		[NonSerialized] internal bool m_bStarted;
		[NonSerialized] internal bool m_bStartQueued;
		[NonSerialized] internal bool m_bLive;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// Unity logs an error when asked to start a coroutine on an inactive game object; this
			// stub returns null without logging anything.
			if (routine == null || m_bDestroyed || !gameObject.activeInHierarchy)
				return null;
			Coroutine c = new Coroutine();
			c.m_owner = this;
			c.m_stack.Push(routine);
			c.Advance();
			if (!c.m_bDone)
				EngineHost.s_routines.Add(c);
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineHost.s_routines)
			{
				if (c.m_owner == this)
					c.m_bDone = true;
			}
		}

		public void Invoke(string methodName, float time)
		{
			InvokeRepeating(methodName, time, -1);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			if (m_bDestroyed)
				return;
			InvokeEntry e = new InvokeEntry();
			e.m_owner = this;
			e.m_strName = methodName;
			e.m_fNext = Time.time + time;
			e.m_fRate = repeatRate;
			EngineHost.s_invokes.Add(e);
		}

		public void CancelInvoke()
		{
			CancelInvoke(null);
		}

		public void CancelInvoke(string methodName)
		{
			foreach (InvokeEntry e in EngineHost.s_invokes)
			{
				if (e.m_owner == this && (methodName == null || e.m_strName == methodName))
					e.m_bDead = true;
			}
		}

		internal override void OnEnabledChanged()
		{
			if (m_bDestroyed || !m_bAwoken)
				return;
			if (enabled)
				EngineHost.Activate(this);
			else if (m_bLive)
			{
				m_bLive = false;
				EngineHost.Call(this, "OnDisable", null);
			}
		}
	}
}
