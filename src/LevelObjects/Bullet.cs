/*
 * Moves a networked projectile forward on each update-queue tick until its life time runs out. A
 * repeating sweep casts a ray from the last checked position to the current one, so hits between
 * ticks are not missed. Hits, timeouts and detaching all lead to Explosion, which spawns the
 * visual effect once. Explosion also asks the server to explode the local owner's bullet, or sends
 * an AI kill request for an AI caster's bullet. Waking from the pool resets the per-flight state,
 * so a recycled instance starts fresh.
 */
using UnityEngine;

using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Items;

using MMO.Common;
using MMO.Common.Operations;
using MMO.Common.NetData;

using Utils;

namespace LevelObjects
{
	public class Bullet : ItemView,Utils.IUpdatable
	{
		public Transform m_explosionEffect;
		public Transform m_hitExplosionEffect;
		public LayerMask m_mask;
		
		private Vector3 m_vOldPos;
		private bool m_bExplosion;
		private float m_fStartTime;
		private Vector3 m_vStartPos;
		private AudioSource m_audio;
		
        /// <summary>
        /// Explicit interface links holding this bullet's neighbours for the IUpdatable contract;
        /// they are reachable only through an IUpdatable reference.
        /// </summary>
        Utils.IUpdatable Utils.IUpdatable.next
		{ 
			get;
			set;
		}
        Utils.IUpdatable Utils.IUpdatable.prev
		{ 
			get;
			set;
		}
		
		
        /// <summary>
        /// Null when no item is attached or the item is not an items Bullet, which is why the
        /// methods below check it first.
        /// </summary>
        public MMO.Client.Unity.Items.Bullet ItemBullet { get { return Item as MMO.Client.Unity.Items.Bullet; } }
		public override float DestroyDelay { get { return 1.0f; } }
		
		/// <summary>
		/// Time of the previous DoUpdate; the gap to now scales each forward step, so travel
		/// depends on elapsed time rather than tick rate.
		/// </summary>
		private float m_fOldUpdateTime = 0;
		/// <summary>
		/// Start of the next collision ray. It advances after every sweep, so consecutive rays
		/// cover the whole path without gaps.
		/// </summary>
		private Vector3 m_oldCheckPos;

		protected override void OnStart()
		{			
			base.OnStart();
			// Subscribed here and removed in OnEnd, so pool wake and sleep callbacks reach this
			// instance only while it is started.
			GetComponent<Utils.ObjectInPool>().onAwake += OnAwakeFromPool;
			
			m_bExplosion = false;
			m_fStartTime = Time.time;
			m_vStartPos = transform.position;
			
			m_oldCheckPos = transform.position;
            m_fOldUpdateTime = Time.time;
			// First use sweeps every 0.1 s, while instances woken from the pool sweep every 0.03
			// s.
			InvokeRepeating("CheckBulletCollision",0.1f, 0.1f);
		}
		
		protected override void OnEnd()
		{
			GetComponent<Utils.ObjectInPool>().onAwake -= OnAwakeFromPool;
			
			base.OnEnd();
			
			Utils.UpdateQueue.RemoveFromUpdateQueue(this);
		}
		
		protected void OnAwakeFromPool(bool bAwake)
		{
			if(bAwake == true)
			{
				// Every per-flight field must be reset on reuse; a leftover m_bExplosion of true
				// would make DoUpdate return at once.
				m_bExplosion = false;
				m_fStartTime = Time.time;
				m_vStartPos = transform.position;
				m_oldCheckPos = transform.position;
				
				
				// Clears leftover spin and speed from the previous flight.
				Rigidbody body = GetComponent<Rigidbody>();
				if(body != null)
				{
					body.angularVelocity = Vector3.zero;
					body.velocity = Vector3.zero;
				}
									
				m_fOldUpdateTime = Time.time;
				InvokeRepeating("CheckBulletCollision",0.03f,0.03f);
			}
			else
			{
				// Stops sweeping while the instance sits unused in the pool.
				CancelInvoke("CheckBulletCollision");
			}
		
		}
		
		
		/// <summary>
		/// The ray runs along forward, as long as the distance moved since the last check, against
		/// m_mask; e.g. last check at z=0 and now at z=3 gives a 3-unit ray. The local owner's
		/// bullet ignores colliders carrying a Player component. Any other hit goes to OnHit and
		/// stops further sweeps.
		/// </summary>
		private void CheckBulletCollision()
		{            
			if(ItemBullet == null)
				return;
			
			RaycastHit hit;
			
			Ray ray = new Ray(m_oldCheckPos,transform.forward);
			
			float len = (transform.position - m_oldCheckPos).magnitude; 			
			
			if(Physics.Raycast(ray,out hit,len , m_mask.value))
			{
				bool bCollision = true;
				if(ItemBullet.IsMine && hit.collider.GetComponent<Player>() != null)
				{
					bCollision = false;
				}
				
				if(bCollision)
				{
					OnHit(hit.collider,hit.point);
					CancelInvoke("CheckBulletCollision");
				}	
			}
			
			// Advanced even when no hit was accepted, so the next sweep starts where this one
			// ended.
			m_oldCheckPos = transform.position;
		}
		
		/// <summary>
		/// Returns early after an explosion, or while the item, its record or the local player is
		/// missing. Within life_time, each tick moves forward by speed times seconds since the last
		/// tick; e.g. speed 20 over 0.05 s gives a 1-unit step. Past life_time it explodes where it
		/// is.
		/// </summary>
		public void DoUpdate()
		{
			if(m_bExplosion)
				return;
			
			if(ItemBullet == null)
				return;
			
			if(ItemBullet.DbRecord == null)
				return;
			
			if(Core.Game.Instance.Rules.LocalPlayer == null)
				return;
			
			float fUpdateTime = Time.time - m_fOldUpdateTime; 
			
			
			if(Time.time - m_fStartTime < ItemBullet.DbRecord.life_time.Value)
			{
				if(!m_bExplosion)
				{					
					transform.position = transform.position + transform.forward * ItemBullet.DbRecord.speed.Value * fUpdateTime;	
				}
			}
			else
			{
				Explosion(transform.position);
			}
			
			// A knife moves first and is then snapped back to its start position every tick; it is
			// deactivated when the local player's team differs from the item's team.
			if(ItemBullet != null && ItemBullet.DbRecord.bullet_type_id == (int)BulletTypeEnum.eBTE_Knife)
			{
				

				if(Core.Game.Instance.Rules.LocalPlayer.Item.Team != Item.Team)
				{
					this.gameObject.SetActive(false);
				}

				transform.position = m_vStartPos;
			}
			
			// The early returns skip this line, so after such a pause the next step covers the
			// whole gap.
			m_fOldUpdateTime = Time.time;
		}

		/// <summary>
		/// Turns the item's rotation from radians into a yaw angle in degrees and starts the
		/// bullet's sound. When the caster has a Unity object, a ForeignPlayer plays its shoot
		/// animation, and the first ray starts from the caster's position. The bullet joins the
		/// update queue last, once the state DoUpdate reads is set.
		/// </summary>
		protected override void OnAttachItem()
		{
			Item.Moved += Item_Moved;
            Item.LookingTo += Item_LookingTo;
			
			transform.rotation = Quaternion.Euler(0f,Item.Rotation*Mathf.Rad2Deg, 0f);
			
			m_audio = GetComponent<AudioSource>();
			m_audio.Play();
			
			if(ItemBullet.Caster != null)
			{
				Core.ItemUserData data = ItemBullet.Caster.UserData as Core.ItemUserData;
				
				if(data.m_unityObject != null)
				{
					ForeignPlayer player = data.m_unityObject.GetComponent<ForeignPlayer>();
					if(player != null)
					{
						player.AnimateShoot(this);
					}
	
					m_oldCheckPos = data.m_unityObject.position;
				}	
			}
		
			Utils.UpdateQueue.AddToUpdateQueue(this);
		}
		
		/// <summary>
		/// Explosion does nothing further if the bullet already exploded, so detaching after a hit
		/// sends no second request.
		/// </summary>
		protected override void OnDetachItem()
		{
			base.OnDetachItem();
			Item.Moved -= Item_Moved;
            Item.LookingTo -= Item_LookingTo;
            
			Explosion(transform.position);
			Utils.UpdateQueue.RemoveFromUpdateQueue(this);
		}	
		
		
		protected override void OnCollision(Collision col)
		{
			// Only the first contact point is used as the hit position.
			OnHit(col.collider,col.contacts[0].point);
		}
			
		/// <summary>
		/// Only grenade and knife types react. A grenade ignores the caster's own ItemView, found
		/// on the collider or its parent, and spawns the hit effect when it struck any other
		/// ItemView. It then explodes at the hit point. A knife explodes at its own position only
		/// against an ItemView of another team.
		/// </summary>
		protected void OnHit(Collider col,Vector3 vPos)
		{
			if(Item == null)
				return;
			
			if(ItemBullet.DbRecord.bullet_type_id == (int)BulletTypeEnum.eBTE_Grenade)
			{
				ItemView victim = col.GetComponent<ItemView>();
				if(victim == null && col.gameObject.transform.parent != null)
				{
					victim = col.gameObject.transform.parent.GetComponent<ItemView>();
				}
				
				if(victim != null && victim.Item != null && ItemBullet.Caster != null && victim.Item.Id == ItemBullet.Caster.Id)
				{
					return;
				}
				
				if(victim != null)
				{
					// Horizontal reverse of the flight direction; e.g. forward (0.6,0.8,0) becomes
					// (-1,0,0), placing the effect one unit back along the approach.
					Vector3 vDir = -transform.forward;
					vDir.y = 0;
					vDir.Normalize();
					
					if(m_hitExplosionEffect != null)
					{
						Factory.Instance.SpawnEffect(m_hitExplosionEffect,vPos + vDir, Quaternion.LookRotation(vDir),5f);
					}
				}
				
				Explosion(vPos);
			}
			else if(ItemBullet.DbRecord.bullet_type_id == (int)BulletTypeEnum.eBTE_Knife)
			{
				ItemView victim = col.GetComponent<ItemView>();
				if(victim == null && col.transform.parent != null)
				{
					victim = col.transform.parent.GetComponent<ItemView>();
				}
				
				if(victim != null && victim.Item != null && victim.Item.Team != ItemBullet.Team)
				{
					Explosion(transform.position);
				}
			}
		}
		
		/// <summary>
		/// Effects run only on the first call per flight. The visual is placed at the bullet's own
		/// x/z, at height 0.1 and rotated 90 degrees about X, rather than at vPos. Setting
		/// m_bExplosion last makes later calls, and DoUpdate, do nothing.
		/// </summary>
		private void Explosion(Vector3 vPos)
		{
			
			if(!m_bExplosion)
			{
        		Factory.Instance.SpawnEffect(m_explosionEffect, new Vector3(transform.position.x,0.1f,transform.position.z),Quaternion.Euler(90,0,0),7f);
			}
			
			//try explosion on server only from my rocket
			if(!m_bExplosion && Item != null && Item.IsMine)
			{
				Core.Game.Instance.NetGame.Avatar.TryCreateExplosion(vPos,Item.Id);
			}
			else if(Item != null) //ai grenade explosion
			{
				MMO.Client.Unity.Item caster = ItemBullet.Caster;
				if(caster != null && m_bExplosion == false && caster.IsAiUser)
				{
					MMO.Client.Unity.Operations.Cl2Sv_AiRequest.SendRequest(Core.Game.Instance.NetGame,Item.Id,MMO.Common.Operations.Cl2Sv_AiRequest.EAiReqType.ART_Kill,vPos,vPos,null);
				}
			}
			
			m_bExplosion = true;
		}
		
		private void Item_Moved(MMO.Client.Unity.Item item, ItemMoved moved)
		{
			m_vOldPos = transform.position;
		}
		
        private void Item_LookingTo(MMO.Client.Unity.Item item, Vector3 point)
        {
        }
	}
}
