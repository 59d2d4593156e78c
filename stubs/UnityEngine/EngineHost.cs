// Stand-in for the Unity engine (UnityEngine): the player's frame loop (EngineHost, not Unity API), Time, Application, Screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<MonoBehaviour> s_pending = new List<MonoBehaviour>();
		internal static List<MonoBehaviour> s_starts = new List<MonoBehaviour>();
		internal static List<Coroutine> s_routines = new List<Coroutine>();
		internal static List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		internal static List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		internal static Dictionary<string, Func<Object>> s_loaders = new Dictionary<string, Func<Object>>();
		internal static Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
		internal static string s_strLoadLevel;
		internal static bool s_bQuit;
		static Dictionary<string, Action> s_levels = new Dictionary<string, Action>();
		static Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static float s_fLastStep = -1;
		static float s_fFixedTime;

		public static bool QuitRequested { get { return s_bQuit; } }

		public static IEnumerable<GameObject> SceneObjects { get { return s_objects.ToArray(); } }

		public static void RegisterLevel(string name, Action build)
		{
			s_levels[name] = build;
		}

		public static void RegisterResource(string path, Func<Object> load)
		{
			s_loaders[path] = load;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in s_objects)
			{
				if (go.name == name)
					return go;
			}
			return null;
		}

		public static void MarkPrefab(GameObject root)
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
			{
				GameObject go = t.gameObject;
				go.m_bPrefab = true;
				s_objects.Remove(go);
				foreach (Component c in go.m_components)
				{
					s_behaviours.Remove(c as MonoBehaviour);
					s_pending.Remove(c as MonoBehaviour);
				}
			}
		}

		public static void LoadLevelNow(string name)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.transform.parent == null && !go.m_bKeep)
					DestroyNow(go);
			}
			Application.loadedLevelName = name;
			Action build;
			if (s_levels.TryGetValue(name, out build))
				build();
			else
				Debug.LogError("Level '" + name + "' is not registered");
			FlushPending(0);
		}

		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.transform.parent == null)
					DestroyNow(go);
			}
			s_pending.Clear();
			s_starts.Clear();
			s_routines.Clear();
			s_invokes.Clear();
			s_destroys.Clear();
			Physics.s_contacts.Clear();
			s_strLoadLevel = null;
			s_bQuit = false;
			Application.loadedLevelName = "";
			Input.Clear();
		}

		public static void Step()
		{
			float fNow = Time.time;
			// The gap since the last step is capped at 0.1 s, and the first step uses
			// fixedDeltaTime, so after a long pause about five 0.02 s FixedUpdate calls run;
			// Unity's default cap on deltaTime is about a third of a second.
			float fDelta = s_fLastStep < 0 ? Time.fixedDeltaTime : Math.Min(Math.Max(fNow - s_fLastStep, 0.0001f), 0.1f);
			s_fLastStep = fNow;
			Time.frameCount++;
			FlushPending(0);
			for (int i = 0; i < 100 && s_starts.Count > 0; i++)
			{
				MonoBehaviour[] starts = s_starts.ToArray();
				s_starts.Clear();
				foreach (MonoBehaviour mb in starts)
				{
					mb.m_bStartQueued = false;
					if (mb.m_bDestroyed || mb.m_bStarted || !mb.m_bLive)
						continue;
					mb.m_bStarted = true;
					IEnumerator e = Call(mb, "Start", null) as IEnumerator;
					if (e != null)
						mb.StartCoroutine(e);
				}
			}
			s_fFixedTime += fDelta;
			Time.deltaTime = Time.fixedDeltaTime;
			while (s_fFixedTime >= Time.fixedDeltaTime)
			{
				s_fFixedTime -= Time.fixedDeltaTime;
				CallAll("FixedUpdate");
			}
			Time.deltaTime = fDelta;
			CallAll("Update");
			foreach (Coroutine c in s_routines.ToArray())
			{
				if (!c.m_bDone && (c.m_owner.m_bDestroyed || !c.m_owner.gameObject.activeInHierarchy))
					c.m_bDone = true;
				if (!c.m_bDone && c.Ready())
					c.Advance();
			}
			s_routines.RemoveAll(delegate(Coroutine c) { return c.m_bDone; });
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (e.m_owner.m_bDestroyed)
					e.m_bDead = true;
				if (e.m_bDead || !e.m_owner.m_bLive || Time.time < e.m_fNext)
					continue;
				e.m_bDead = e.m_fRate < 0;
				e.m_fNext = Math.Max(e.m_fNext + e.m_fRate, Time.time);
				Call(e.m_owner, e.m_strName, null);
			}
			s_invokes.RemoveAll(delegate(InvokeEntry e) { return e.m_bDead; });
			CallAll("LateUpdate");
			Physics.Contacts();
			for (int i = 0; i < 100; i++)
			{
				float fTime = Time.time;
				List<KeyValuePair<Object, float>> due = s_destroys.FindAll(delegate(KeyValuePair<Object, float> kv) { return kv.Value <= fTime; });
				if (due.Count == 0)
					break;
				s_destroys.RemoveAll(delegate(KeyValuePair<Object, float> kv) { return kv.Value <= fTime; });
				foreach (KeyValuePair<Object, float> kv in due)
					DestroyNow(kv.Key);
			}
			s_behaviours.RemoveAll(delegate(MonoBehaviour mb) { return mb.m_bDestroyed; });
			Input.EndFrame();
			if (s_strLoadLevel != null)
			{
				string strLevel = s_strLoadLevel;
				s_strLoadLevel = null;
				LoadLevelNow(strLevel);
			}
		}

		static void CallAll(string strMessage)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_bStarted && mb.m_bLive && !mb.m_bDestroyed)
					Call(mb, strMessage, null);
			}
		}

		internal static object Call(MonoBehaviour mb, string strMessage, object arg)
		{
			Type type = mb.GetType();
			Dictionary<string, MethodInfo> methods;
			if (!s_methods.TryGetValue(type, out methods))
			{
				methods = new Dictionary<string, MethodInfo>();
				s_methods[type] = methods;
			}
			MethodInfo m;
			if (!methods.TryGetValue(strMessage, out m))
			{
				for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (mi.Name == strMessage && mi.GetParameters().Length <= 1)
						{
							m = mi;
							break;
						}
					}
				}
				methods[strMessage] = m;
			}
			if (m == null)
				return null;
			try
			{
				return m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			}
			catch (Exception e)
			{
				Debug.LogError((e is TargetInvocationException ? e.InnerException : e).ToString());
			}
			return null;
		}

		internal static void FlushPending(int iFrom)
		{
			for (int i = iFrom; i < s_pending.Count; i++)
				Activate(s_pending[i]);
			if (s_pending.Count > iFrom)
				s_pending.RemoveRange(iFrom, s_pending.Count - iFrom);
		}

		internal static void Activate(MonoBehaviour mb)
		{
			if (mb.m_bDestroyed || mb.gameObject.m_bPrefab || !mb.gameObject.activeInHierarchy)
				return;
			if (!mb.m_bAwoken)
			{
				mb.m_bAwoken = true;
				Call(mb, "Awake", null);
			}
			if (mb.enabled && !mb.m_bLive && !mb.m_bDestroyed && mb.gameObject.activeInHierarchy)
			{
				mb.m_bLive = true;
				Call(mb, "OnEnable", null);
				if (!mb.m_bStarted && !mb.m_bStartQueued)
				{
					mb.m_bStartQueued = true;
					s_starts.Add(mb);
				}
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.m_bLive)
			{
				mb.m_bLive = false;
				Call(mb, "OnDisable", null);
			}
			mb.StopAllCoroutines();
			mb.CancelInvoke();
		}

		internal static void Propagate(GameObject go, bool bOn)
		{
			if (go.m_bPrefab)
				return;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_bDestroyed)
					continue;
				if (bOn)
					Activate(mb);
				else
					Deactivate(mb);
			}
			foreach (Transform t in go.transform.m_children.ToArray())
			{
				if (t.gameObject.m_bActive)
					Propagate(t.gameObject, bOn);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				Transform t = go.transform;
				DestroyTree(go);
				if (t.m_parent != null)
					t.m_parent.m_children.Remove(t);
				return;
			}
			MonoBehaviour mb = obj as MonoBehaviour;
			if (mb != null)
			{
				Deactivate(mb);
				if (mb.m_bAwoken)
					Call(mb, "OnDestroy", null);
			}
			if (obj is Component)
			{
				if (obj is Transform)
					return;
				((Component)obj).gameObject.m_components.Remove((Component)obj);
			}
			obj.m_bDestroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (c is MonoBehaviour)
					Deactivate((MonoBehaviour)c);
			}
			foreach (Component c in go.m_components.ToArray())
			{
				if (c is MonoBehaviour && ((MonoBehaviour)c).m_bAwoken)
					Call((MonoBehaviour)c, "OnDestroy", null);
			}
			foreach (Transform child in go.transform.m_children.ToArray())
				DestroyTree(child.gameObject);
			foreach (Component c in go.m_components)
				c.m_bDestroyed = true;
			go.m_bDestroyed = true;
			s_objects.Remove(go);
		}
	}

	public static class Time
	{
		static Stopwatch s_watch = Stopwatch.StartNew();

		/// <summary>
		/// Read from a stopwatch on every access, so unlike Unity the value keeps moving within a
		/// frame and between the stages of Step, and it counts from when the Time class is
		/// initialised rather than from the start of the game.
		/// </summary>
		public static float time { get { return (float)s_watch.Elapsed.TotalSeconds; } }
		public static float deltaTime { get; internal set; } = 0.02f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum SystemLanguage
	{
		English = 10,
		Russian = 30,
		Unknown = 42
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// These four values are fixed here, while Unity reports whether it runs in the editor, the
		/// device's current network, the system language and the build's identifier.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string bundleIdentifier { get { return "com.example.game"; } }

		public static void LoadLevel(string name)
		{
			EngineHost.s_strLoadLevel = name;
		}

		public static void OpenURL(string url)
		{
			// Only logs the address, whereas Unity hands it to the system to open.
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			// Only sets the flag that the host reads through QuitRequested, whereas Unity closes
			// the player.
			EngineHost.s_bQuit = true;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 here, while Unity gives the current size of the screen or window.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}
}
