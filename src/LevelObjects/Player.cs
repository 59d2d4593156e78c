/*
 * Drives the local player's tank on the client. Each frame DoUpdate reads joystick input, aims the
 * cannon and sends move requests to the server through the attached Item, while FixedUpdate moves
 * and turns the rigidbody. FixedUpdate also measures the body's real velocity into m_vSpeed, which
 * DoUpdate uses both to decide whether to send a move request and what velocity to send. Property
 * events from the Item build the tank view, set speed, cannon scale, team camera and health ratio.
 * The camera follows a smoothed point built from the tank position, a team pivot offset and a lead
 * toward the cannon or the body heading.
 */
using UnityEngine;
using System.Collections;
using MMO.Client.Unity;
using MMO.Common;
using MMO.Common.NetData;
using Core;
using Utils;
using Utils.Joystick;
using StaticData;

namespace LevelObjects
{
	/// <summary>
	/// It is in the update queue only between OnAttachItem and OnDetachItem.
	/// </summary>
	public class Player : ItemView, IUpdatable
	{
		public Transform m_explosionEffect;
		public CharacterController m_charController;
		public Transform m_cameraPivotTeam1;
		public Transform m_cameraPivotTeam2;

		public Transform m_laserPrefab;
		public LayerMask m_playerLaserTraceMask;

		public AudioClip m_audioIdle;
		public AudioClip m_audioMove;


		private TankView m_view;
		private Vector3 m_viewOffset;
		private Vector3 m_vTargetPos;
		private bool m_bMove;
		private Vector3 m_vOldPos;		
		private Vector3 m_vPosMistake;
		private EItemStates m_eState;
		private Transform m_playerLaser;
		private AudioSource m_audio;

		/// <summary>
		/// Requested velocity in world units per second, set by DoUpdate from input and MoveSpeed
		/// and applied by FixedUpdate; zero while there is no stick input.
		/// </summary>
		private Vector3 m_vMoveSpeed;
		public float MoveSpeed { get; private set; }

		/// <summary>
		/// Values from the last move and look requests; a new request goes out only when current
		/// motion or cannon direction differs from these by enough.
		/// </summary>
		private Vector3 m_vOldRequestTarget;
		private float m_fOldRequestVel;
		private Vector3 m_vOldRequestView;
		IUpdatable IUpdatable.next { get; set; }
		IUpdatable IUpdatable.prev { get; set; }

		//rb move
		private Rigidbody m_rb;
		private Vector3 m_vCannonStartLocalPos;
		private Vector3 m_vNewTargetRotation;

		//animate move
		private float m_fOldUpdateTime;
		/// <summary>
		/// Moving flag as last sent in RequestMove.
		/// </summary>
		private bool m_bNetMove;
		/// <summary>
		/// Rigidbody position at the start of the current physics step and the velocity measured
		/// from it, so m_vSpeed is actual motion, not requested motion.
		/// </summary>
		private Vector3 m_vStartFrameRbPos;
		private Vector3 m_vSpeed;

		//camera
		private Vector3 m_vCameraPivotOffset;
		/// <summary>
		/// Smoothed camera position, written to the main camera on every physics step.
		/// </summary>
		private Vector3 m_vAnimCameraOffset = Vector3.zero;
		/// <summary>
		/// Lead added to the camera target, easing toward ten units along the cannon after a shot,
		/// or along the body three seconds after the last one.
		/// </summary>
		private Vector3 m_vAnimCameraCannonOffset = Vector3.zero;

		public EItemStates State { get { return m_eState; } }

		//params
		public float HpProgress { get; private set; }
		/// <summary>
		/// Write-only: scales the cannon uniformly by the multiplier, capped at 1.5, so damage_mult
		/// 200 gives 2.0 but is drawn as 1.5. Values below 1 shrink the cannon, and nothing happens
		/// before the view exists.
		/// </summary>
		public float DamageMult
		{
			set 
			{ 
				float fMult = value; 
				if(value >= 1.5f)
				{
					fMult = 1.5f;
				}
				if (m_view != null)
					m_view.m_cannon.localScale = new Vector3(fMult, fMult, fMult);
			}
		}

		private float m_fLastShootTime;
		/// <summary>
		/// m_iPhysFrameId counts FixedUpdate calls; m_iCurrPhysFrameId records the step whose speed
		/// UpdateMoveView last measured.
		/// </summary>
		private int m_iPhysFrameId, m_iCurrPhysFrameId;
		protected override void OnStart()
		{
			// Rigidbody and AudioSource on the same object are required; FixedUpdate and the audio
			// switching use them without null checks.
			m_rb = GetComponent<Rigidbody>();
			m_audio = GetComponent<AudioSource>();

			base.OnStart();
		}

		protected override void OnAttachItem()
		{
			// Every subscription here has a matching removal in OnDetachItem, so the two lists
			// must be changed together.
			Item.StateChanged += Item_StateChanged;
			Item.Teleported += Item_Teleported;
			Item.PropertyChanged += Item_PropertyChanged;
			Item.SetProperty += Item_SetProperty;

			// Starts the loop that reports cannon direction every 0.1 s.
			StartCoroutine(UpdateViewDir());

			Game.Instance.Rules.OnCreatePlayer(this);

			UpdateQueue.AddToUpdateQueue(this);
		}

		protected override void OnDetachItem()
		{
			Item.StateChanged -= Item_StateChanged;
			Item.Teleported -= Item_Teleported;
			Item.PropertyChanged -= Item_PropertyChanged;
			Item.SetProperty -= Item_SetProperty;

			UpdateQueue.RemoveFromUpdateQueue(this);
		}

		public void AnimateShoot(Bullet bullet)
		{
		}


		void Item_PropertyChanged(Item item, string name, object value)
		{
			// vehicleId creates the tank view on first use, derives speed from the vehicle's
			// static speed stat and rebuilds the laser under the cannon.
			if (name == "vehicleId")
			{
				int? iVehId = value as int?;
				ChangeView(iVehId.Value);

				// Maps a speed stat of 0 to 100 onto 7 to 14 and truncates: a stat of 50 gives 7 +
				// 7 * 0.5 = 10.5, stored as 10.
				MoveSpeed = (int)Lerp(7, 14, (((float)(StaticDb.Instance.vehicle[iVehId.Value].speed.Value)) / 100.0f));

				if(m_playerLaser != null) 
				{
					EntryPoint.AppEntry.DestroyGameObject(m_playerLaser.gameObject);
				}
				// With zero local offset and rotation under the cannon, the laser points wherever
				// the cannon points.
				m_playerLaser = Object.Instantiate(m_laserPrefab);
				m_playerLaser.parent = m_view.m_cannon;
				m_playerLaser.localPosition = Vector3.zero;	
				m_playerLaser.localRotation = Quaternion.identity;

				return;
			}
			if (name == "team")
			{
				int? iTeam = value as int?;
				if (iTeam != null)
				{
					OnChangeTeam(iTeam.Value);
				}
				else Debug.LogError("Invalid type");

				return;
			}
			// Only vehicleId and team return early; hp falls through to the later checks.
			if (name == "hp")
			{
				UpdateHpView();
			}

			if (name == "move_speed")
			{
				int? iMoveSpeed = Item.Property["move_speed"] as int?;
				this.MoveSpeed = iMoveSpeed.Value;
			}
			if (name == "damage_mult")
			{
				int? iDamageMult = Item.Property["damage_mult"] as int?;
				// damage_mult arrives as a percentage, so 150 becomes 1.5.
				this.DamageMult = iDamageMult.Value / 100.0f;
			}

		}

		/// <summary>
		/// Unclamped: a progress outside 0 to 1 extrapolates past the ends.
		/// </summary>
		private static float Lerp(float fMin, float fMax, float fProgress)
		{
			return fMin + (fMax - fMin)*fProgress;
		}

		/// <summary>
		/// Applies a full property set at once; unlike the single-property handler, move_speed and
		/// damage_mult are applied only when they hold an int. Health is recomputed at the end
		/// whether or not hp is present, and UpdateHpView returns early if hp or hp.max is missing.
		/// </summary>
		void Item_SetProperty(Item item)
		{
			if (item.Property.ContainsKey("vehicleId"))
			{
				int? iVehId = Item.Property["vehicleId"] as int?;
				ChangeView(iVehId.Value);

				StaticData.vehicle veh = StaticDb.Instance.vehicle[iVehId.Value];
				// Same 7 to 14 speed mapping as the single-property handler.
				MoveSpeed = (int)Lerp(7, 14, (((float)(veh.speed.Value)) / 100.0f));

				if (m_playerLaser != null)
				{
					EntryPoint.AppEntry.DestroyGameObject(m_playerLaser.gameObject);
				}
				m_playerLaser = Object.Instantiate(m_laserPrefab);
				m_playerLaser.parent = m_view.m_cannon;
				m_playerLaser.localPosition = Vector3.zero;
				m_playerLaser.localRotation = Quaternion.identity;
			}
			if (item.Property.ContainsKey("team"))
			{
				// Team goes through the single-property handler so the camera switch and the rules
				// notification live in one place.
				Item_PropertyChanged(item, "team", item.Property["team"]);
			}
			if (item.Property.ContainsKey("move_speed"))
			{
				int? iMoveSpeed = Item.Property["move_speed"] as int?;
				if (iMoveSpeed != null)
					this.MoveSpeed = iMoveSpeed.Value;
			}
			if (item.Property.ContainsKey("damage_mult"))
			{
				int? iDamageMult = Item.Property["damage_mult"] as int?;
				if (iDamageMult != null)
					this.DamageMult = iDamageMult.Value / 100.0f;
			}

			UpdateHpView();
		}

		/// <summary>
		/// Builds the view only once; later vehicle ids keep the existing view. The body's box
		/// collider is copied onto this object and the body's own copy disabled, so the root
		/// carries the only active box.
		/// </summary>
		private void ChangeView(int iId)
		{
			if (m_view == null)
			{
				m_view = Factory.Instance.InstanceTankView(iId, transform);
				m_viewOffset = m_view.transform.localPosition;
				m_vTargetPos = transform.position;

				// Rest position that AnimateCannon returns the cannon to after recoil.
				m_vCannonStartLocalPos = m_view.m_cannon.localPosition;

				BoxCollider boxColl = gameObject.AddComponent<BoxCollider>();
				BoxCollider bodyColl = m_view.GetComponent<BoxCollider>();
				boxColl.center = bodyColl.center;
				boxColl.size = bodyColl.size;
				bodyColl.enabled = false;
			}
		}

		void Item_Teleported(Item item)
		{
			// Snaps transform and camera to the server position and resets the smoothed camera
			// state, so the camera does not glide back from the old spot.
			transform.position = item.Position;
			transform.rotation = Quaternion.Euler(0, item.Rotation, 0);

			m_vAnimCameraCannonOffset = Vector3.zero;
			m_vAnimCameraOffset = transform.position + m_vCameraPivotOffset + m_vAnimCameraCannonOffset;
			 
			Camera.main.transform.position = this.transform.position + m_vCameraPivotOffset;
		}

		void Item_Moved(Item item, ItemMoved moved)
		{
			m_vOldPos = this.transform.position;
			// Difference between the server position and the client position.
			m_vPosMistake = item.Position - this.transform.position;

			if (m_vPosMistake.magnitude > 5)
			{
			}
		}

		/// <summary>
		/// Team 1 uses the first pivot and every other value the second. The offset from the tank
		/// to that pivot becomes the fixed camera offset, and both pivots are then destroyed, so
		/// only the first team change moves the camera; later calls keep the existing offset.
		/// </summary>
		void OnChangeTeam(int iTeam)
		{
			if (iTeam == 1)
			{
				if (m_cameraPivotTeam1 != null)
				{
					Camera.main.transform.position = m_cameraPivotTeam1.position;
					Camera.main.transform.rotation = m_cameraPivotTeam1.rotation;
					m_vCameraPivotOffset = m_cameraPivotTeam1.position - this.transform.position;
					
					Destroy(m_cameraPivotTeam1.gameObject);
					Destroy(m_cameraPivotTeam2.gameObject);
				}
			}
			else
			{
				if (m_cameraPivotTeam2 != null)
				{
					Camera.main.transform.position = m_cameraPivotTeam2.position;
					Camera.main.transform.rotation = m_cameraPivotTeam2.rotation;
					m_vCameraPivotOffset = m_cameraPivotTeam2.position - this.transform.position;

					Destroy(m_cameraPivotTeam1.gameObject);
					Destroy(m_cameraPivotTeam2.gameObject);
				}
			}

			// The smoothed camera restarts exactly at the new target.
			m_vAnimCameraCannonOffset = Vector3.zero;
			m_vAnimCameraOffset = transform.position + m_vCameraPivotOffset + m_vAnimCameraCannonOffset;

			Game.Instance.Rules.OnCangePlayerTeam(this, iTeam);
		}

		/// <summary>
		/// Every 0.1 s, sends a look request when the cannon's forward vector has moved more than
		/// 0.1 since the last request (about 5.7 degrees for unit vectors); the look point is 10
		/// units ahead along the cannon.
		/// </summary>
		IEnumerator UpdateViewDir()
		{
			while (true)
			{
				yield return new WaitForSeconds(0.1f);

				if (m_view == null)
					continue;

				if ((m_vOldRequestView - m_view.m_cannon.forward).magnitude > 0.1f)
				{
					m_vOldRequestView = m_view.m_cannon.forward;

					Item.RequestLookToPoint(transform.position + m_view.m_cannon.forward * 10.0f);
				}
			}
		}

		/// <summary>
		/// Dead hides the view, spawns the death effect for 10 s and disables every collider on
		/// this object; Alive reverses this, snaps to the server position, clears movement and
		/// camera lead, and attaches a respawn shield for 5 s.
		/// </summary>
		void Item_StateChanged(EItemStates newState, EItemStates oldState)
		{
			m_eState = newState;

			if (newState == EItemStates.Dead)
			{
				m_audio.Stop();

				m_view.gameObject.SetActive(false);

				// y is pinned to 0.1 so the effect sits on the ground whatever the tank's height.
				Transform explode = Instantiate(m_view.m_deathEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), m_view.transform.rotation);
				EntryPoint.AppEntry.DestroyGameObject(explode.gameObject, 10);

				Game.Instance.OnDeathLocalPlayer();

				// GetComponents finds only colliders on this object, including the box collider
				// added in ChangeView.
				Collider[] colliders = GetComponents<Collider>();
				foreach (Collider col in colliders)
				{
					col.enabled = false;
				}
			}

			if (newState == EItemStates.Alive)
			{
				m_view.gameObject.SetActive(true);
				transform.position = Item.Position;
				m_vTargetPos = transform.position;
				m_vOldRequestTarget = m_vTargetPos;
				m_vPosMistake = Vector3.zero;
				m_bMove = false;

				m_vAnimCameraCannonOffset = Vector3.zero;
				m_vAnimCameraOffset = transform.position + m_vCameraPivotOffset + m_vAnimCameraCannonOffset;

				Collider[] colliders = GetComponents<Collider>();
				foreach (Collider col in colliders)
				{
					col.enabled = true;
				}

				Transform shield = Instantiate(Factory.Instance.m_respShieldEffect, transform.position, transform.rotation);
				shield.parent = transform;
				EntryPoint.AppEntry.DestroyGameObject(shield.gameObject, 5);
			}
		}

		/// <summary>
		/// Ratio of hp to hp.max: 30 of 120 gives 0.25.
		/// </summary>
		void UpdateHpView()
		{
			if (!Item.Property.ContainsKey("hp.max") || !Item.Property.ContainsKey("hp"))
				return;
			int? iHpMax = Item.Property["hp.max"] as int?;
			int? iHp = Item.Property["hp"] as int?;
			HpProgress = (float)iHp.Value / (float)iHpMax.Value;
		}

		/// <summary>
		/// Recoil: jumps the cannon 0.5 units back along its forward, then pulls it toward the rest
		/// position with a lerp factor rising from 0 past 1 over 0.5 s, so the return speeds up and
		/// ends with a final snap.
		/// </summary>
		IEnumerator AnimateCannon()
		{
			float fStartTime = Time.time;

			m_view.m_cannon.localPosition = m_vCannonStartLocalPos;
			m_view.m_cannon.position = m_view.m_cannon.position - m_view.m_cannon.transform.forward * 0.5f;

			while (true)
			{
				yield return null;

				float fDt = ((Time.time - fStartTime) / 0.5f);

				m_view.m_cannon.transform.localPosition = Vector3.Lerp(m_view.m_cannon.transform.localPosition, m_vCannonStartLocalPos, fDt);

				if (fDt > 1)
					break;
			}
			m_view.m_cannon.transform.localPosition = m_vCannonStartLocalPos;
		}

		//alter attack
		public void TryAltAttack()
		{
			// Dead players cannot fire; the avatar gets the muzzle position and cannon direction.
			if (m_eState == EItemStates.Dead)
				return;

			Game.Instance.NetGame.Avatar.TryAltAttack(m_view.m_bulletSpawn.position, m_view.m_cannon.forward);
		}

		/// <summary>
		/// Physics step: moves only while alive and the requested speed exceeds 1, keeping y at
		/// 0.25. Turning blends 20 percent of the way from the current facing toward the last move
		/// direction on every step, moving or not.
		/// </summary>
		public void FixedUpdate()
		{
			++m_iPhysFrameId;

			if (m_vMoveSpeed.magnitude > 1 && m_eState == EItemStates.Alive)
			{
				Vector3 dxPos = m_vMoveSpeed * Time.fixedDeltaTime;
				Vector3 newPos = transform.position + dxPos;
				newPos.y = 0.25f;

				m_rb.MoveRotation(Quaternion.LookRotation(Vector3.Lerp(  transform.forward
																		, m_vNewTargetRotation, 0.2f)));
				m_rb.MovePosition(newPos);
			}
			else
			{
				m_rb.MoveRotation(Quaternion.LookRotation(Vector3.Lerp(  transform.forward
																		, m_vNewTargetRotation, 0.2f)));
			}

			UpdateMoveView();
		}

		private void UpdateMoveView()
		{
			Vector3 rbPos = m_rb.position;
			Vector3 dxPos = rbPos - m_vStartFrameRbPos;

			// Speed is measured once per physics step as the rigidbody's displacement since the
			// previous step divided by the step time; inside FixedUpdate Time.deltaTime equals the
			// fixed step, so 0.2 units over 0.02 s gives 10 units per second.
			if (m_iPhysFrameId != m_iCurrPhysFrameId)
			{
				m_vStartFrameRbPos = rbPos;

				m_vSpeed = dxPos * 1 / Time.deltaTime;
		
				m_iCurrPhysFrameId = m_iPhysFrameId;
			}

			float fSpeedMagnitude = m_vSpeed.magnitude;

			if (m_view != null)
			{
				// Scrolls the body texture by the distance covered this step, forward or backward
				// depending on whether motion points along the tank's facing, so the treads appear
				// to turn.
				if(m_view.m_bodyRenderer != null && fSpeedMagnitude > 0.1f)
				{
					foreach (Material mat  in m_view.m_bodyRenderer.materials)
					{
						Vector2 vTexOffset = mat.GetTextureOffset("_MainTex");

						if (Vector3.Dot(m_vSpeed.normalized, m_view.transform.forward) > 0)
						{
							vTexOffset.y += fSpeedMagnitude * Time.deltaTime;
						}
						else
						{
							vTexOffset.y -= fSpeedMagnitude * Time.deltaTime;
						}

						mat.SetTextureOffset("_MainTex", vTexOffset);
					}
				}

				// The view's own move sound overrides the default. Clips are swapped only when the
				// wanted clip differs, so playback is not restarted every step.
				AudioClip moveClip = m_view.m_audioMove != null ? m_view.m_audioMove : m_audioMove;
				if( fSpeedMagnitude > 0.1f && m_audio.clip != moveClip)
				{
					m_audio.Stop();
					m_audio.clip = moveClip;

					m_audio.Play();
				}

				if(fSpeedMagnitude < 0.1f && m_audio.clip != m_audioIdle)
				{
					m_audio.Stop();				
					if(m_audioIdle != null)
						m_audio.clip = m_audioIdle;
					else m_audio.clip = m_audioIdle;

					m_audio.Play();
				}
			}



			// The camera lead eases slowly toward the body heading three seconds after the last
			// shot and faster toward the cannon otherwise. The camera then closes on its target at
			// a rate of 5 per second.
			if (Time.time - m_fLastShootTime > 3)
			{
				m_vAnimCameraCannonOffset = Vector3.Lerp(m_vAnimCameraCannonOffset, transform.forward * 10, Time.deltaTime * 0.5f);
			}
			else if (m_view != null)
			{
				m_vAnimCameraCannonOffset = Vector3.Lerp(m_vAnimCameraCannonOffset, m_view.m_cannon.forward * 10, Time.deltaTime * 2f);
			}
			m_vAnimCameraOffset = Vector3.Lerp(m_vAnimCameraOffset, transform.position + m_vCameraPivotOffset + m_vAnimCameraCannonOffset, Time.deltaTime * 5f);

			Camera.main.transform.position = m_vAnimCameraOffset;
		}

		/// <summary>
		/// Per-frame input handling, skipped until the view exists and whenever the player is not
		/// alive.
		/// </summary>
		public void DoUpdate()
		{
			if (m_view == null)
				return;

			if (m_eState != EItemStates.Alive)
				return;

			float dt = Time.time - m_fOldUpdateTime;
			m_fOldUpdateTime = Time.time;

			if (m_playerLaser != null)
			{
				RaycastHit hit;
				// The laser is 18 units long at scale 1. A hit between 5 and 18 units shortens it
				// to distance / 18 (a hit at 9 gives 0.5); a hit closer than 5 keeps the previous
				// scale; no hit restores full length.
				if (Physics.Raycast(m_view.m_bulletSpawn.position, m_view.m_cannon.forward, out hit, 18, m_playerLaserTraceMask))
				{
					if (hit.distance > 5)
					{
						m_playerLaser.localScale = new Vector3(1, 1, (hit.distance) / 18);
					}
				}
				else m_playerLaser.localScale = new Vector3(1, 1, 1);
			}

			// A tank that falls below -2 is put back at height 3.
			if (transform.position.y < -2)
				transform.position = new Vector3(transform.position.x, 3f, transform.position.z);

			bool bTouchControl = false;
			// The attack stick's z holds press strength and w the press type; a negative type
			// means x and y are a screen position.
			float fHmove = Joystick.GetValue("move").x;
			float fVmove= Joystick.GetValue("move").y;
			float fHattack = Joystick.GetValue("attack").x;
			float fVattack = Joystick.GetValue("attack").y;
			float fPress = Joystick.GetValue("attack").z;
			float fPressType = Joystick.GetValue("attack").w;
			bTouchControl = true;

			Vector3 vMove = Vector3.zero;
			Vector3 vMoveTarget = Vector3.zero;
			// Dead zone of 0.02 on each axis.
			if (Mathf.Abs(fVmove) > 0.02f || Mathf.Abs(fHmove) > 0.02f)
			{
				Vector3 dir = Camera.main.transform.forward;
				dir.y = 0;
				dir.Normalize();

				// Stick y drives the camera-forward part and stick x the camera-right part on the
				// ground plane. The result is normalized, so speed does not depend on how far the
				// stick is pushed.
				vMove = new Vector3(fVmove, 0, fHmove);
				vMove.Normalize();

				vMoveTarget = dir * vMove.x * 3 + Camera.main.transform.right * vMove.z * 3;
				vMoveTarget.y = 0;
				vMoveTarget.Normalize();

				m_vTargetPos = transform.position + vMoveTarget;

				//modeled, dont use targeting
				m_vNewTargetRotation = vMoveTarget;

				m_bMove = true;
			}
			else
			{
				m_bMove = false;
			}


			vMove = Vector3.zero;
			if(m_bMove)
			{
				vMove = vMoveTarget * MoveSpeed;
				m_vMoveSpeed = vMoveTarget * MoveSpeed;
			}
			else
			{
				m_vMoveSpeed = Vector3.zero;
			}

			//stop move if physic target not arrive
			if (m_vSpeed.magnitude < 1)
			{
				m_bMove = false;
			}

			//send net command
			if (m_bNetMove != m_bMove 
				|| Vector3.Angle(m_vOldRequestTarget, m_vSpeed) > 1.0f 
				|| Mathf.Abs(m_fOldRequestVel - m_vSpeed.magnitude) > 0.5f)
			{
				//only update not stop and started
				bool isNeedUpdate = true;
				// A request is sent on a change of the moving flag, a direction change over 1
				// degree or a speed change over 0.5. It is skipped when no move was reported and
				// both the last sent and current velocities are near zero, so an idle tank sends
				// nothing.
				if (!m_bNetMove && m_vOldRequestTarget.magnitude < 0.1f && m_vSpeed.magnitude < 0.1f)
				{
					isNeedUpdate = false;
				}

				if (isNeedUpdate)
				{
					m_bNetMove = m_bMove;

					m_fOldRequestVel = m_vSpeed.magnitude;
					m_vOldRequestTarget = m_vSpeed;

					Vector3 sendVel = m_vSpeed;
					// The request carries ground velocity in x and y, with world z copied into y.
					sendVel.y = sendVel.z;

					Item.RequestMove(transform.position, sendVel, m_bNetMove);
				}
			}

			Vector3 dir2 = Camera.main.transform.forward;
			dir2.y = 0;
			dir2.Normalize();

			//rotation cannon
			if (fPressType < 0)
			{
				// Screen-point mode: the cursor ray hits the ground plane y = 0 and the cannon
				// turns flat toward that point.
				Vector3 vPos = new Vector3(fHattack, fVattack, 0);
				Plane plane = new Plane(Vector3.up, 0);
				Ray ray = Camera.main.ScreenPointToRay(vPos);
				float distance;
				if (plane.Raycast(ray, out distance))
				{
					Vector3 vLookDir = ray.GetPoint(distance) - m_view.m_cannon.position;
					vLookDir.y = 0;
					m_view.m_cannon.rotation = Quaternion.LookRotation(vLookDir.normalized);
				}
			}
			else
			{
				// Stick mode: the cannon turns toward the stick direction in camera space,
				// ignoring inputs under 0.1.
				Vector3 vPos = transform.position + dir2 * fVattack * 5 + Camera.main.transform.right * fHattack * 5;

				if(new Vector3(fHattack, 0, fVattack).magnitude > 0.1f)
					m_view.m_cannon.rotation = Quaternion.LookRotation((vPos - transform.position).normalized);
			}

			//try attack
			if (fPress > 0.9f || 
				Input.GetMouseButton(0) && !bTouchControl )
			{
				// The shot time is recorded on every attempt, even a refused one, which keeps the
				// camera leaning toward the cannon; recoil plays only on success.
				m_fLastShootTime = Time.time;
				if (Game.Instance.NetGame.Avatar.TryAttack(m_view.m_bulletSpawn.position, m_view.m_cannon.forward))
				{
					StartCoroutine(AnimateCannon());
				}
			}

			if (Input.GetMouseButton(1) && !bTouchControl)
			{
				TryAltAttack();
			}
		}
	}
}
