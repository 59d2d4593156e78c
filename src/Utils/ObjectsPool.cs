/*
 * Reuses ObjectInPool instances, grouped in Pool under their prefab name. Each Instantiate first
 * asks GetFree for an unused instance with that name and creates a new one only when none is free.
 * The chosen object is then positioned, and Take activates it and marks it used. Objects return to
 * the pool through their own ObjectInPool release, not through this class. Cleanup destroys every
 * pooled object and empties the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Utils
{
	public class ObjectsPool
	{
		private Transform m_parent;

		//prefab name -> objects made from it
		public Dictionary<string, List<ObjectInPool>> Pool { get; private set; }

		public ObjectsPool(Transform parent)
		{
			m_parent = parent;
			Pool = new Dictionary<string, List<ObjectInPool>>();
		}

		public int ObjectsUsed
		{
			get
			{
				int iCount = 0;
				foreach(List<ObjectInPool> list in Pool.Values)
				{
					foreach(ObjectInPool p in list)
					{
						if(p != null && p.IsUsed)
							++iCount;
					}
				}
				return iCount;
			}
		}

		public ObjectInPool Instantiate(ObjectInPool prefab, Vector3 vPos, Quaternion qRot)
		{
			ObjectInPool obj = GetFree(prefab.name);
			if(obj == null)
			{
				obj = Object.Instantiate(prefab, vPos, qRot);
				// GetFree has already added a list for this name, so the indexer finds it.
				Pool[prefab.name].Add(obj);
			}
			obj.transform.parent = m_parent;
			obj.transform.position = vPos;
			obj.transform.rotation = qRot;
			obj.Take();
			return obj;
		}

		public ObjectInPool Instantiate(ObjectInPool prefab, Transform where)
		{
			ObjectInPool obj = Instantiate(prefab, where.position, where.rotation);
			obj.transform.parent = where;
			return obj;
		}

		public ObjectInPool Instantiate(string strPrefabName, Transform where)
		{
			ObjectInPool obj = GetFree(strPrefabName);
			if(obj != null)
			{
				obj.transform.parent = where;
				obj.transform.position = where.position;
				obj.transform.rotation = where.rotation;
				obj.Take();
				return obj;
			}

			// The resource is loaded only when no pooled object is free; null is returned when no
			// resource has this name.
			GameObject prefab = Resources.Load(strPrefabName) as GameObject;
			if(prefab == null)
				return null;
			return Instantiate(prefab.GetComponent<ObjectInPool>(), where);
		}

		//destroy all pooled objects
		public void Cleanup()
		{
			foreach(List<ObjectInPool> list in Pool.Values)
			{
				foreach(ObjectInPool p in list)
				{
					if(p != null)
						Object.Destroy(p.gameObject);
				}
			}
			Pool.Clear();
		}

		private ObjectInPool GetFree(string strName)
		{
			List<ObjectInPool> list;
			if(!Pool.TryGetValue(strName, out list))
			{
				list = new List<ObjectInPool>();
				Pool.Add(strName, list);
			}

			ObjectInPool obj = null;
			// The scan runs backwards so destroyed entries can be removed in place. Because each
			// free entry overwrites obj, the one returned is the free object with the lowest
			// index.
			for(int i = list.Count - 1; i >= 0; --i)
			{
				if(list[i] == null)
					list.RemoveAt(i);
				else if(!list[i].IsUsed)
					obj = list[i];
			}
			return obj;
		}
	}
}
