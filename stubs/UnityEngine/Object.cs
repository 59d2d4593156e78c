// Stand-in for the Unity engine (UnityEngine): Object (null rule, Destroy, Instantiate), ScriptableObject, assets, Resources, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int s_lastId;
		internal int m_id = ++s_lastId;
		internal bool m_bDestroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_bDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o) || (o == null && m_bDestroyed);
		}

		public override int GetHashCode()
		{
			return m_id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
				EngineHost.s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		/// <summary>
		/// Unity honours this only for root objects and warns for a nested one; this stub marks the
		/// root of the object's hierarchy instead and gives no warning.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject;
			if (obj is Component)
				go = ((Component)obj).gameObject;
			if (go != null)
				go.transform.root.gameObject.m_bKeep = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, false, Vector3.zero, Quaternion.identity);
		}

		static Object Clone(Object original, Transform parent, bool bPose, Vector3 pos, Quaternion rot)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject src = original as GameObject;
			if (original is Component)
				src = ((Component)original).gameObject;
			if (src == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				copy.m_name = original.m_name + "(Clone)";
				CopyFields(original, copy, map);
				return copy;
			}
			GameObject dst = CloneTree(src, map);
			foreach (KeyValuePair<Object, Object> kv in map)
			{
				if (kv.Key is Component)
					CopyFields(kv.Key, kv.Value, map);
			}
			dst.name = src.name + "(Clone)";
			Transform t = dst.transform;
			if (parent != null)
				t.SetParent(parent, false);
			if (bPose)
			{
				t.position = pos;
				t.rotation = rot;
			}
			int iFrom = EngineHost.s_pending.Count;
			foreach (MonoBehaviour mb in dst.GetComponentsInChildren<MonoBehaviour>(true))
				EngineHost.s_pending.Add(mb);
			EngineHost.FlushPending(iFrom);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			Transform st = src.transform;
			GameObject go = new GameObject(src.name, st.GetType());
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_bActive = src.m_bActive;
			Transform t = go.transform;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			map[src] = go;
			map[st] = t;
			foreach (Component c in src.m_components)
			{
				if (c is Transform)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in st.m_children)
			{
				Transform ct = CloneTree(child.gameObject, map).transform;
				ct.m_parent = t;
				t.m_children.Add(ct);
			}
			return go;
		}

		static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				if (t == typeof(Transform))
					continue;
				bool bEngine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (!bEngine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerialized(f.FieldType)))
						continue;
					f.SetValue(dst, CloneValue(f.GetValue(src), map));
				}
			}
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
				&& !typeof(Delegate).IsAssignableFrom(t);
		}

		static bool IsSerialized(Type t)
		{
			if (t.IsArray)
				return IsSerialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerialized(t.GetGenericArguments()[0]);
			return (t.IsValueType && !t.IsGenericType) || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t);
		}

		static object CloneValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType)
				return v;
			Object o = v as Object;
			Object mapped;
			if (o != null)
				return map.TryGetValue(o, out mapped) ? mapped : o;
			Delegate d = v as Delegate;
			if (d != null)
			{
				Object target = d.Target as Object;
				if (target != null && map.TryGetValue(target, out mapped) && d.GetInvocationList().Length == 1)
					return Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
				return d;
			}
			Type t = v.GetType();
			Array a = v as Array;
			if (a != null)
			{
				Array n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++)
					n.SetValue(CloneValue(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
					n.Add(CloneValue(e, map));
				return n;
			}
			if (!IsSerializableClass(t))
				return v;
			object copy = RuntimeHelpers.GetUninitializedObject(t);
			for (; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, CloneValue(f.GetValue(v), map));
			}
			return copy;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			// Unity calls Awake and OnEnable on a newly created ScriptableObject; this stub only
			// constructs the instance, so neither runs.
			return (ScriptableObject)Activator.CreateInstance(type, true);
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; private set; }

		public override string ToString()
		{
			return text;
		}
	}

	public class Sprite : Object
	{
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			Object o;
			if (EngineHost.s_resources.TryGetValue(path, out o))
				return o;
			Func<Object> load;
			if (EngineHost.s_loaders.TryGetValue(path, out load))
			{
				o = load();
				EngineHost.s_resources[path] = o;
				return o;
			}
			string strFile = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			// A text file found here is read again on every call and never cached, so repeated
			// loads give separate objects, whereas Unity returns the same loaded asset.
			if (File.Exists(strFile))
				return new TextAsset(File.ReadAllText(strFile)) { name = Path.GetFileName(path) };
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		internal Type[] m_types;

		public RequireComponent(Type type)
		{
			m_types = new Type[] { type };
		}

		public RequireComponent(Type type, Type type2)
		{
			m_types = new Type[] { type, type2 };
		}
	}
}
