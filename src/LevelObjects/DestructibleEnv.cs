/*
 * Scenery object that registers itself with the game's DestructibleEnvPool on Start and
 * deactivates at once, so it stays hidden until something re-enables it. Each enable starts
 * behaviour chosen by m_eMoveMode. Walkers wander at random. Trees and water towers run watchers
 * that destroy them with an effect once they are knocked too far, and stones get a sleeping
 * rigidbody. Touching a Player-tagged collider destroys the object, with separate handling for
 * trash.
 */
using UnityEngine;
using System.Collections;
using Utils;

namespace LevelObjects
{
	[RequireComponent(typeof(BoxCollider))]
	public class DestructibleEnv : MonoBehaviour 
	{
		/// <summary>
		/// Grid cell indices set through SetCellPos; DestructibleEnvPoolObj.Remove finds the
		/// object's list by them.
		/// </summary>
		public int CellPosX { get; private set; }
		public int CellPosY { get; private set; }
		
		public MoveMode m_eMoveMode;
		public float m_fSpeed;
		public float m_fMoveDist;
		public Transform m_deathEffect;
		public bool m_bRest;
		
		// Use this for initialization
		void Start () 
		{
			Core.Game.Instance.DestructibleEnvPool.Add(this);
			// OnEnable has already run once before Start; deactivating stops the coroutines it
			// began, and they restart on each later enable.
			gameObject.SetActive(false);
		}
		
		void OnDestroy()
		{
			// During teardown the pool may already be released, and removal is skipped then.
			if(!Core.Game.Instance.DestructibleEnvPoolObjReleased)
				Core.Game.Instance.DestructibleEnvPool.Remove(this);
		}
	
		public void SetCellPos (int x,int y) 
		{
			this.CellPosX = x;
			this.CellPosY = y;
		}
		
		/// <summary>
		/// The mode checks are independent ifs, and m_bRest can additionally put any mode's
		/// rigidbody to sleep.
		/// </summary>
		void OnEnable()
		{
			if(m_bRest)
			{
				GetComponent<Rigidbody>().Sleep();
			}
			
			if(m_eMoveMode == MoveMode.RANDOM_WALK)
			{
				StartCoroutine(AnimateRandomWalk());
			}
			
			if(m_eMoveMode == MoveMode.TREE)
			{
				StartCoroutine(AnimateRandomTree());
			}
			
			if(m_eMoveMode == MoveMode.STONE)
			{
				GetComponent<Rigidbody>().Sleep();
			}
			
			if(m_eMoveMode == MoveMode.WATER_TOWER)
			{
				StartCoroutine(AnimateWaterTower());
			}
		}
		
		/// <summary>
		/// Polls every 0.2 s and destroys the tower with an 8-second effect once its height drops
		/// below 4.5.
		/// </summary>
		IEnumerator AnimateWaterTower()
		{
			yield return null;
			
			while(true)
			{
				yield return new WaitForSeconds(0.2f);
				if(transform.position.y < 4.5f)
				{
					Factory.Instance.SpawnEffect(m_deathEffect,transform.position,transform.rotation,8f);
					EntryPoint.AppEntry.DestroyGameObject(this.gameObject);
				}
			}
		}
		
		/// <summary>
		/// Each tree waits a random interval of 0.3–0.5 s between checks. It is destroyed with a
		/// 5-second effect once it has slid more than 4 units on x or z, or tilted over 45 degrees
		/// from its starting up direction.
		/// </summary>
		IEnumerator AnimateRandomTree()
		{
			Vector3 vStartPos = transform.position;
			Vector3 vStartAngles = transform.up;
			
			GetComponent<Rigidbody>().Sleep();
	
			float fTimeDelay = Random.Range(0.3f,0.5f);
			
			yield return null;
			
			while(true)
			{
				yield return new WaitForSeconds(fTimeDelay);	
				
				float fAnglDif = Vector3.Angle(vStartAngles,transform.up);
				if(Mathf.Abs(vStartPos.x - transform.position.x) > 4f || Mathf.Abs(vStartPos.z - transform.position.z) > 4f || fAnglDif > 45f)
				{
					Factory.Instance.SpawnEffect(m_deathEffect,transform.position,transform.rotation,5f);
					EntryPoint.AppEntry.DestroyGameObject(this.gameObject);
					break;
				}
			}
		}
		
		/// <summary>
		/// Steps m_fSpeed units along a random horizontal heading every 0.07 s. Turns are
		/// considered only more than 0.5 s after the last one. Beyond m_fMoveDist from the start on
		/// x or z, it pauses and reverses. Separately, with a 3% chance it pauses 1–3 s and picks a
		/// new heading.
		/// </summary>
		IEnumerator AnimateRandomWalk()
		{
			Vector3 vStartPos = transform.position;
			Vector3 vDir = new Vector3(Random.Range(-1f,1f),0,Random.Range(-1f,1f));
			vDir.Normalize();
			
			transform.rotation = Quaternion.LookRotation(vDir);
			
			float fOldDirChangeTime = Time.time;
				
			yield return null;
			
			while(true)
			{
				yield return new WaitForSeconds(0.07f);
				transform.position = transform.position + vDir * m_fSpeed;				
				
				if(Time.time - fOldDirChangeTime > 0.5f)
				{
					if(Mathf.Abs(transform.position.x - vStartPos.x) > m_fMoveDist ||
					Mathf.Abs(transform.position.z - vStartPos.z) > m_fMoveDist)
					{
						// Integer Range excludes the upper bound, so this pause is 2, 3 or 4
						// seconds.
						yield return new WaitForSeconds(Random.Range(2,5));
						vDir = -vDir;
						transform.rotation = Quaternion.LookRotation(vDir);
						fOldDirChangeTime = Time.time;
					}
					
					if(Random.Range(0,100) < 3)
					{
						yield return new WaitForSeconds(Random.Range(1f,3f));
						vDir = new Vector3(Random.Range(-1f,1f),0,Random.Range(-1f,1f));
						vDir.Normalize();
						transform.rotation = Quaternion.LookRotation(vDir);
						fOldDirChangeTime = Time.time;							
					}
				}
			}
		}
		
		/// <summary>
		/// Only Player-tagged colliders count. Trash with a death effect spawns it for 10 s, halts
		/// that effect's rigidbody and is destroyed at once; trash without one is destroyed after
		/// 20 s. Other modes are destroyed, with a 5-second effect, only when they have a death
		/// effect.
		/// </summary>
		void OnTriggerEnter(Collider col)
		{
			if(col.gameObject.tag == "Player")
			{
				if(m_eMoveMode == MoveMode.TRASH)
				{
					if(m_deathEffect != null)
					{
						ObjectInPool p = Factory.Instance.SpawnEffect(m_deathEffect,transform.position,transform.rotation,10f);
						Rigidbody b = p.GetComponent<Rigidbody>();
						b.Sleep();
						b.velocity = Vector3.zero;	
						EntryPoint.AppEntry.DestroyGameObject(this.gameObject);
					}	
					else
					{
						EntryPoint.AppEntry.DestroyGameObject(this.gameObject, 20f);
					}
				}
				else if(m_deathEffect != null)
				{
					Factory.Instance.SpawnEffect(m_deathEffect,transform.position,transform.rotation,5f);
					EntryPoint.AppEntry.DestroyGameObject(this.gameObject);
				}
			}
		}
	}
}
