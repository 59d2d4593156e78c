/*
 * Spawner loaded lazily from the ObjectsFactory resource, or created empty when that asset is
 * absent. It instantiates named prefabs, interactors and tank views, hands out pooled bullets and
 * plays pooled particle effects. Effects more than 80 units from the local player are skipped.
 * Instance runs Init before returning the factory, which builds the pools and the name-to-prefab
 * map. Cleanup empties both pools and replaces them with new ones.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LevelObjects
{
	public class Factory : ScriptableObject,MMO.Client.Unity.World.IPoolObjectsFactory
	{
		public ObjectInfo[] m_arObjects;
		public Sprite[] m_weaponSprites;
		public Transform[] m_bullets;
		public InteractorView[] m_interactors;
		public TankView[] m_tanks;
		
		public AudioClip m_audioButton;
		
		public Transform m_respShieldEffect;
		
		
		private static Factory s_factory = null;
		public static Factory Instance
		{
			get
			{
				if(s_factory == null)
				{
					s_factory = Resources.Load("ObjectsFactory") as Factory;
					if(s_factory == null)
					{
						s_factory = ScriptableObject.CreateInstance<Factory>();
					}
					// Init runs once per cached instance, before the first caller receives it.
					s_factory.Init();
				}
				
				return s_factory;
			}
		}
		
		private Utils.ObjectsPool m_effectsPool;
		private Utils.ObjectsPool m_bulletsPool;
		
		protected void Init()
		{
			m_effectsPool = new Utils.ObjectsPool(null);
			m_bulletsPool = new Utils.ObjectsPool(null);
			
			foreach(ObjectInfo info in m_arObjects)
			{
				// For duplicate names the first entry is kept, and an error is logged for each
				// later one.
				if(m_arName2Obj.ContainsKey(info.m_strName))
				{
					Debug.LogError("Dublicate object name! - " + info.m_strName);
					continue;
				}

				m_arName2Obj.Add(info.m_strName,info);
			}
		}
		
		//destroy all pooled objects
		public void Cleanup()
		{
			if(m_effectsPool != null)
			{
				m_effectsPool.Cleanup();
			}
			
			if(m_bulletsPool != null)
			{
				m_bulletsPool.Cleanup();
			}
			
			// Fresh pools keep the factory usable right after cleanup.
			m_effectsPool = new Utils.ObjectsPool(null);
			m_bulletsPool = new Utils.ObjectsPool(null);
		}
		
		public Sprite GetWeaponSprite(int iWeaponId)
		{
			return m_weaponSprites[iWeaponId];
		}
		
		/// <summary>
		/// Debug helper: logs the bullet pool's used count and flags entries that are null or lack
		/// an ItemView; it changes nothing.
		/// </summary>
		public void DumpPoolInfo()
		{
			Debug.Log("Count:"+m_bulletsPool.ObjectsUsed.ToString());
			
			foreach(string str in m_bulletsPool.Pool.Keys)
			{
				foreach(Utils.ObjectInPool p in  m_bulletsPool.Pool[str] )
				{
					if(p == null)
					{
						Debug.Log("NULLABLE OBJECT FOUND!");
						continue;
					}
					else
					{
						LevelObjects.ItemView item = p.GetComponent<LevelObjects.ItemView>();
						if(item == null)
						{
							Debug.Log("LevelObjects.ItemView = null OBJECT FOUND!");
							continue;
						}
					}
				}
			}
		}
		
		public InteractorView InstanceInteractor(int iInteratorId, int iInstanceId,Transform parent)
		{
			// Returns null when the id is past the array or its slot is empty. Otherwise the view
			// is created at the parent's world pose, parented to it, and tagged with both ids.
			if(m_interactors.Length <= iInteratorId || m_interactors[iInteratorId] == null)
			{
				return null;
			}
			
			InteractorView view = Instantiate(m_interactors[iInteratorId],parent.position,parent.rotation);
			view.transform.parent = parent;

			
			view.InstanceId = iInstanceId;
			view.InteractorId = iInteratorId;
			return view;
		}
		
		public Transform InstanceBullet(int iBulletId,Vector3 vPos)
		{
			return InstanceBullet(iBulletId,vPos,Quaternion.identity);
			
		}
		
		public Transform InstanceBullet(int iBulletId,Vector3 vPos,Quaternion qRol)
		{
			// The pool is keyed by the prefab's ObjectInPool component, so every bullet prefab
			// needs one.
			return m_bulletsPool.Instantiate(m_bullets[iBulletId].GetComponent<Utils.ObjectInPool>(),vPos,qRol).transform;
		}
		
		private Dictionary<string,ObjectInfo> m_arName2Obj = new Dictionary<string, ObjectInfo>();
		
		public Transform InstanceObject(string strName,Vector3 vPos)
		{
			return InstanceObject(strName,vPos,Quaternion.identity);
		}
		
		public Transform InstanceObject(string strName,Vector3 vPos,Quaternion qRol)
		{
			// The dictionary indexer throws KeyNotFoundException for an unknown name.
			ObjectInfo info = m_arName2Obj[strName];
			
			Transform tr = Instantiate(info.m_prefab,vPos,qRol);
			
			if(Core.Game.Instance.Rules != null)
			{
				// Parented under the rules object when one exists; otherwise the object is left at
				// the scene root.
				tr.parent = Core.Game.Instance.Rules.transform;
			}				
			
			return tr;
		}
		
		public Utils.ObjectInPool SpawnEffect(string strPrefabName,Transform where)
		{
			// 6400 is 80 squared, so effects farther than 80 units from the local player return
			// null instead of spawning.
			if(Vector3.SqrMagnitude(where.position - Core.Game.Instance.LocalPlayerPos) > 6400f)
			{//if overlod from player 80
				return null;
			}

			Utils.ObjectInPool poolObj = m_effectsPool.Instantiate(strPrefabName,where);
			
			// Pooled effects are reused, so their particle systems are started on every spawn, not
			// only on first creation.
			ParticleSystem[] ps = poolObj.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem p in ps ) 
			{
				p.Play();
			}
					
			return poolObj;
		}
		
		public Utils.ObjectInPool SpawnEffect(Transform prefab,Transform where)
		{
			if(Vector3.SqrMagnitude(where.position - Core.Game.Instance.LocalPlayerPos) > 6400f)
			{//if overlod from player 80
				return null;
			}
			
			Utils.ObjectInPool poolObj = m_effectsPool.Instantiate(prefab.GetComponent<Utils.ObjectInPool>(),where);
		
			ParticleSystem[] ps = poolObj.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem p in ps ) 
			{
				p.Play();
			}
					
			return poolObj;
		}
		
		public Utils.ObjectInPool SpawnEffect(Transform prefab,Vector3 vPos,Quaternion qRol,float fNotUseTime)
		{
			if(Vector3.SqrMagnitude(vPos - Core.Game.Instance.LocalPlayerPos) > 6400f)
			{//if overlod from player 80
				return null;
			}
			
			Utils.ObjectInPool poolObj = m_effectsPool.Instantiate(prefab.GetComponent<Utils.ObjectInPool>(),vPos,qRol);
		
			ParticleSystem[] ps = poolObj.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem p in ps ) 
			{
				p.Play();
			}
			
			// Only a positive time is passed to SetNoUse.
			if(fNotUseTime > 0)
			{
				poolObj.SetNoUse(fNotUseTime);
			}
			
			return poolObj;
		}
		
		/// <summary>
		/// Falls back to the first prefab when iId is past the array or its slot is empty; e.g. id
		/// 9 with 4 tanks uses m_tanks[0]. The view is then parented and reset to the parent's
		/// local origin and rotation.
		/// </summary>
		public TankView InstanceTankView(int iId, Transform parent)
		{
			TankView v = null;
			
			if(m_tanks.Length <= iId)
			{
				v = m_tanks[0];
			}
			else if(m_tanks[iId] == null)
			{
				v = m_tanks[0];
			}
			else
			{
				v = m_tanks[iId];
			}

			
			TankView view = Instantiate(v,parent.position,parent.rotation);
			view.transform.parent = parent;
			view.transform.localPosition = Vector3.zero;
			view.transform.localRotation = Quaternion.identity;
			return view;
		}
	}
}
