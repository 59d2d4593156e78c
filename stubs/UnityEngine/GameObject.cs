// Stand-in for the Unity engine (UnityEngine): GameObject, Component and Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal bool m_bActive = true;
		internal bool m_bPrefab;
		internal bool m_bKeep;
		internal List<Component> m_components = new List<Component>();
		Transform m_transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			tag = "Untagged";
			Type transformType = typeof(Transform);
			foreach (Type t in components)
			{
				if (typeof(Transform).IsAssignableFrom(t))
					transformType = t;
			}
			m_transform = (Transform)Activator.CreateInstance(transformType, true);
			Attach(m_transform);
			EngineHost.s_objects.Add(this);
			foreach (Type t in components)
				AddComponent(t);
		}

		/// <summary>
		/// Any string is stored as a tag here, whereas Unity raises an error for a tag that is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get; set; }
		/// <summary>
		/// Any int is kept as the layer here, whereas Unity rejects values outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_bActive; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_bActive || m_bDestroyed)
					return false;
				Transform p = m_transform.m_parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_bActive == value || m_bDestroyed)
				return;
			bool bWas = activeInHierarchy;
			m_bActive = value;
			if (activeInHierarchy != bWas)
				EngineHost.Propagate(this, !bWas);
		}

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour && !m_bPrefab)
				EngineHost.s_behaviours.Add((MonoBehaviour)c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (!type.IsInstanceOfType(m_transform))
				{
					Transform t = (Transform)Activator.CreateInstance(type, true);
					t.TakeOver(m_transform);
					m_components[m_components.IndexOf(m_transform)] = t;
					m_transform.m_bDestroyed = true;
					m_transform = t;
				}
				return m_transform;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type req in rc.m_types)
				{
					if (GetComponent(req) == null)
						AddComponent(req);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour && !m_bPrefab)
				EngineHost.s_pending.Add((MonoBehaviour)c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
			{
				if (c is T)
					return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
			{
				if (c is T)
					list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			list.AddRange(GetComponents<T>());
			foreach (Transform child in m_transform.m_children)
				child.gameObject.Collect(list, includeInactive);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}

		/// <summary>
		/// Matches the whole name only, whereas Unity also accepts a path of parent and child names
		/// joined by slashes.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.s_objects)
			{
				if (go.name == name && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null);
		}

		/// <summary>
		/// A method that no component has is skipped silently here, while Unity's default
		/// RequireReceiver option logs an error.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in m_components.ToArray())
			{
				if (c is MonoBehaviour)
					EngineHost.Call((MonoBehaviour)c, methodName, value);
			}
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return m_gameObject.GetComponentInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		bool m_bEnabled = true;

		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value)
					return;
				m_bEnabled = value;
				OnEnabledChanged();
			}
		}

		internal virtual void OnEnabledChanged()
		{
		}
	}
}
