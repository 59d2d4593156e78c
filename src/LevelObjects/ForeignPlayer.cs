/*
 * Presents a remote tank on the client by following a networked item's events and smoothing the
 * model toward the server's reported position, velocity and aim. Item_SetProperty must run first,
 * because it creates m_view and sets m_bInited; until then DoUpdate returns early and the move,
 * look and HP handlers ignore input. Item_Moved and Item_LookingTo only store targets. DoUpdate,
 * called through the update queue joined in OnAttachItem, applies those targets using the time
 * since its previous call. It also refreshes radar markers, the name label, the HP bar, engine
 * sound and track scrolling from team, state and speed.
 */
using UnityEngine;
using System.Collections;
using MMO.Common;
using MMO.Client.Unity;

namespace LevelObjects
{
    /// <summary>
    /// Implements the next/prev links of Utils.IUpdatable so Utils.UpdateQueue can hold this object
    /// in a linked list and call DoUpdate; it is queued in OnAttachItem and removed in
    /// OnDetachItem.
    /// </summary>
    public class ForeignPlayer : ItemView, Utils.IUpdatable
    {
        public Transform m_explosionEffect = null;
        public Transform m_radarTeam1 = null;
        public Transform m_radarTeam2 = null;
        /// <summary>
        /// Instantiated in OnStart, placed under the game canvas and made to follow
        /// m_uiLableAnchore; it shows the name, the HP bar and the enemy flag.
        /// </summary>
        public UI.ObjectLable m_uiViewPrefab = null;
        public Transform m_uiLableAnchore = null;
        public CharacterController m_charController = null;
        public AudioClip m_audioIdle = null;
        public AudioClip m_audioMove = null;

        /// <summary>
        /// Tank model created by Factory in Item_SetProperty; it stays null until then, and
        /// DoUpdate does nothing while it is null.
        /// </summary>
        TankView m_view = null;
        /// <summary>
        /// The model's local position plus 0.1 up, captured once; Item_Moved restores the model to
        /// it on every network move.
        /// </summary>
        Vector3 m_viewOffset = new Vector3();
        /// <summary>
        /// Aim rotation set by Item_LookingTo; DoUpdate eases the cannon toward it.
        /// </summary>
        Quaternion m_vTargetLook = new Quaternion();
        bool m_bInited = false;
        /// <summary>
        /// Server velocity on the ground plane: the message's X goes to x and its Y goes to z, and
        /// y stays 0.
        /// </summary>
        Vector3 m_vSvVel = new Vector3();
        Vector3 m_vTargetPos = new Vector3();

        UI.ObjectLable m_uiView = null;
        bool m_bHideFromRadar = false;
        Vector3 m_vNewTargetRotation = new Vector3();

        Utils.IUpdatable m_next = null, m_prev = null;
        Utils.IUpdatable Utils.IUpdatable.next { get { return m_next; } set { m_next = value; } }
        Utils.IUpdatable Utils.IUpdatable.prev { get { return m_prev; } set { m_prev = value; } }

        AudioSource m_audio = null;
        /// <summary>
        /// Rest position of the cannon, captured from the model in Item_SetProperty; the recoil
        /// animation always ends back here.
        /// </summary>
        Vector3 m_vCannonStartLocalPos = Vector3.zero;

        public TankView View { get { return m_view; } }
        public float MoveSpeed { get; private set; }

        public float DamageMult
        {
            set
            {
                // Only the upper bound is clamped: 1.2 scales the cannon by 1.2, 2.0 scales it by
                // 1.5, and 0.8 shrinks it.
                float fMult = value;
                if (value >= 1.5f) //damage can't be bigger than 150%
                    fMult = 1.5f;
                // Before the model exists the value is dropped, not stored; Item_SetProperty
                // reapplies damage_mult after it creates the view.
                if(m_view != null)
                    m_view.m_cannon.localScale = new Vector3(fMult, fMult, fMult);
            }
        }

        public override void HideFromRadar(bool bHide)
        {
            m_bHideFromRadar = bHide;
            // Markers change only when a local player exists and is on another team; for teammates
            // only the flag is stored, and DoUpdate skips its radar block while the flag is set.
            if (Core.Game.Instance.Rules.LocalPlayer != null && Core.Game.Instance.Rules.LocalPlayer.Item.Team != Item.Team)
            {
                m_radarTeam1.gameObject.SetActive(!bHide);
                m_radarTeam2.gameObject.SetActive(!bHide);
            }
        }

        public void AnimateShoot(Bullet bullet)
        {
            // Unity cannot start a coroutine on an inactive object, so a hidden tank plays no
            // recoil.
            if (gameObject.activeInHierarchy)
                StartCoroutine(AnimateCannon());
        }

        IEnumerator AnimateCannon()
        {
            if (m_view != null && m_view.m_cannon != null)
            {
                float fStartTime = Time.time;
                // Resetting to rest first keeps overlapping shots from adding up their offsets;
                // the cannon is then pushed back 0.5 units along its own forward axis in world
                // space.
                m_view.m_cannon.localPosition = m_vCannonStartLocalPos;
                m_view.m_cannon.position = m_view.m_cannon.position - m_view.m_cannon.transform.forward * 0.5f;
                while (true)
                {
                    yield return null;
                    // Progress is normalized over 0.5 s, so 0.25 s elapsed gives 0.5. The lerp
                    // starts from the current position each frame, so the return eases out, and
                    // the assignment after the loop snaps it exactly to rest.
                    float fDt = (Time.time - fStartTime) / 0.5f;
                    m_view.m_cannon.transform.localPosition = Vector3.Lerp(m_view.m_cannon.transform.localPosition, m_vCannonStartLocalPos, fDt);
                    if (fDt > 1.0f)
                        break;
                }
                m_view.m_cannon.transform.localPosition = m_vCannonStartLocalPos;
            }
        }

        protected override void OnStart()
        {
            m_uiView = Instantiate(m_uiViewPrefab);
            m_uiView.Anchore = m_uiLableAnchore;
            m_uiView.transform.SetParent(Core.Game.Instance.Rules.m_canvas.transform, false);

            // The target starts at the spawn point so StopMoveInterpolation does not pull the tank
            // toward a zero vector before the first move message.
            m_vTargetPos = transform.position;

            // DoUpdate uses m_audio every frame without a check, so the object needs an
            // AudioSource component.
            m_audio = GetComponent<AudioSource>();
        }

        protected override void OnEnd()
        {
            base.OnEnd();
        }

        float m_fOldUpdateTime = 0;
        public void DoUpdate()
        {
            if (m_view == null)
                return;

            // Time since the previous DoUpdate; on the first call it is measured from
            // Item_SetProperty, which also sets m_fOldUpdateTime.
            float fDt = Time.time - m_fOldUpdateTime;

            // An AI controller exists only for AI users and runs only in the Normal state.
            if(m_aiControll != null && m_eState == EItemStates.Normal)
                m_aiControll.OnUpdate(fDt);

            if (!m_bHideFromRadar)
            {
                // Enemies show the team-1 marker and get an enemy label; teammates, or any tank
                // when there is no local player, show the team-2 marker.
                if (Core.Game.Instance.Rules.LocalPlayer != null && Core.Game.Instance.Rules.LocalPlayer.Item != null && Core.Game.Instance.Rules.LocalPlayer.Item.Team != Item.Team)
                {
                    m_uiView.IsEnemy = true;
                    if (!m_radarTeam1.gameObject.activeInHierarchy)
                        m_radarTeam1.gameObject.SetActive(true);
                    if (m_radarTeam1.gameObject.activeInHierarchy)
                        m_radarTeam2.gameObject.SetActive(false);
                }
                else
                {
                    m_uiView.IsEnemy = false;
                    if (m_radarTeam1.gameObject.activeInHierarchy)
                        m_radarTeam1.gameObject.SetActive(false);
                    if (!m_radarTeam1.gameObject.activeInHierarchy)
                        m_radarTeam2.gameObject.SetActive(true);
                }
            }
            // While the server reports motion, the tank dead-reckons with velocity plus a
            // correction; once stopped, it walks toward the last reported position.
            if (m_bNetMoved)
                StartMoveInterpolation(fDt);
            else
                StopMoveInterpolation(fDt);
            if (m_view.IsVisible)
            {
                // The cannon closes 10% of the remaining angle per call, so the turn speed depends
                // on the frame rate.
                m_view.m_cannon.transform.rotation = Quaternion.Lerp(m_view.m_cannon.transform.rotation, m_vTargetLook, 0.1f);
                // Below 0.3 speed the body keeps its heading; above it, the heading blends 20%
                // toward the velocity direction each call.
                if (m_vSvVel.magnitude > 0.3f) //if we stand - not need to rotate
                    m_view.transform.rotation = Quaternion.LookRotation(Vector3.Lerp(m_view.transform.forward, m_vSvVel.normalized, 0.2f));
            }
            if (m_vSvVel.magnitude > 0.2f)
            {
                // The vehicle's own move clip takes priority over the component's m_audioMove; it
                // starts only when nothing is playing.
                if (!m_audio.isPlaying)
                {
                    if (m_view.m_audioMove != null)
                        m_audio.clip = m_view.m_audioMove;
                    else
                        m_audio.clip = m_audioMove;
                    m_audio.Play();
                }
                if (m_view.IsVisible && m_view.m_bodyRenderer != null)
                {
                    foreach (Material m in m_view.m_bodyRenderer.materials)
                    {
                        Vector2 offset = m.GetTextureOffset("_MainTex");
                        // Track scrolling: the V offset grows by speed times time, so speed 4 over
                        // 0.02 s adds 0.08.
                        offset.y += m_vSvVel.magnitude * fDt;
                        m.SetTextureOffset("_MainTex", offset);
                    }
                }
            }
            else
            {
                if (m_audio.isPlaying)
                {
                    m_audio.Stop();
                }
            }

            m_fOldUpdateTime = Time.time;
        }

        protected override void OnAttachItem()
        {
            // OnDetachItem removes exactly this set of handlers, so any handler added here must
            // also be removed there.
            Item.Moved += Item_Moved;
            Item.LookingTo += Item_LookingTo;
            Item.StateChanged += Item_StateChanged;
            Item.Teleported += Item_Teleported;
            Item.SetProperty += Item_SetProperty;
            Item.VisibilityChanged += Item_VisibilityChanged;
            Item.PropertyChanged += Item_PropertyChanged;
            Utils.UpdateQueue.AddToUpdateQueue(this);
        }

        protected override void OnDetachItem()
        {
            Item.Moved -= Item_Moved;
            Item.LookingTo -= Item_LookingTo;
            Item.StateChanged -= Item_StateChanged;
            Item.Teleported -= Item_Teleported;
            Item.SetProperty -= Item_SetProperty;
            Item.VisibilityChanged -= Item_VisibilityChanged;
            Item.PropertyChanged -= Item_PropertyChanged;
            Utils.UpdateQueue.RemoveFromUpdateQueue(this);
        }

        void Item_PropertyChanged(Item item, string strName, object value)
        {
            if (strName == "hp")
            {
                UpdateHpView();
            }
            else if (strName == "move_speed")
            {
                // If the stored value is not a boxed int, the cast gives null and .Value throws
                // InvalidOperationException.
                int? iSpeed = Item.Property["move_speed"] as int?;
                MoveSpeed = iSpeed.Value;
            }
            else if (strName == "damage_mult")
            {
                int? iDamage = Item.Property["damage_mult"] as int?;
                // damage_mult is stored as a percentage: 120 becomes 1.2.
                DamageMult = iDamage.Value / 100.0f;
            }
        }

        void Item_VisibilityChanged(Item item, bool bIsVisible)
        {
            // Deactivating the GameObject also stops its running coroutines and pauses DoUpdate's
            // visible effects.
            gameObject.SetActive(bIsVisible);
        }

        /// <summary>
        /// Builds the view from the item's full property set: name label, optional AI, tank model,
        /// then speed, damage and HP.
        /// </summary>
        void Item_SetProperty(Item item)
        {
            m_uiView.m_name.text = Core.Game.Instance.LocalizeString(item.Property[ItemPropertiesName.Name] as string);
            if (Item.IsAiUser)
            {
                m_aiControll = new AiControll(this);
            }

            int? iTypeId = Item.Property["vehicleId"] as int?;
            // vehicleId picks the model, which is parented under this transform.
            m_view = Factory.Instance.InstanceTankView(iTypeId.Value, transform);
            m_viewOffset = m_view.transform.localPosition + new Vector3(0, 0.1f, 0);
            // From here on the move, look and HP handlers stop ignoring input.
            m_bInited = true;
            m_fOldUpdateTime = Time.time;

            // This must follow model creation, since it reads the new model's cannon.
            m_vCannonStartLocalPos = m_view.m_cannon.localPosition;

            if(item.Property.ContainsKey("move_speed"))
            {
                int? iSpeed = Item.Property["move_speed"] as int?;
                MoveSpeed = iSpeed.Value;
            }
            if(item.Property.ContainsKey("damage_mult"))
            {
                int? iFactor = Item.Property["damage_mult"] as int?;
                DamageMult = iFactor.Value / 100.0f;
            }

            UpdateHpView();
        }

        void Item_Teleported(Item item)
        {
            transform.position = item.Position;
            transform.rotation = Quaternion.Euler(0, item.Rotation, 0);
        }

        bool m_bNetMoved = false;
        Vector3 m_vPosMistake = new Vector3();
        AiControll m_aiControll = null;

        void Item_Moved(Item item, MMO.Common.NetData.ItemMoved moved)
        {
            if (!m_bInited)
                return;
            if (m_bNetMoved != moved.m_bMove)
                m_bNetMoved = moved.m_bMove;
            // Gap between the server position and the shown position. StartMoveInterpolation adds
            // it scaled by fDt each frame until the next message; with a 1-unit gap and 0.1 s
            // frames, it corrects 0.1 units per frame.
            m_vPosMistake = item.Position - transform.position;
            m_vSvVel = new Vector3(moved.m_fSvVelX, 0, moved.m_fSvVelY);
            m_vTargetPos = Item.Position;
            Vector3 vTargetRot = Item.Position - transform.position;
            vTargetRot.y = 0;
            vTargetRot.Normalize();
            m_vNewTargetRotation = vTargetRot;
            // Undoes any displacement of the model inside its parent.
            if (m_view != null)
                m_view.transform.localPosition = m_viewOffset;
        }

        void StartMoveInterpolation(float fDt)
        {
            Vector3 vDir = Vector3.forward;
            Vector3 vTmp = (m_vTargetPos - transform.position);
            if (vTmp.magnitude > 0.1f)
                vDir = vTmp;

            // Example: velocity (5,0,0), correction (1,0,0) and fDt 0.02 move the tank 0.12 along
            // x.
            transform.position = transform.position + m_vSvVel * fDt +
                m_vPosMistake * fDt;
            // Height is pinned to 0.25 no matter what the server reports.
            transform.position = new Vector3(transform.position.x, 0.25f, transform.position.z);
        }

        void StopMoveInterpolation(float fDt)
        {
            // Within 2 units the tank stays put; beyond that it closes in at MoveSpeed, so speed
            // 10 at fDt 0.02 covers 0.2 units per frame.
            if (Vector3.Distance(m_vTargetPos, transform.position) < 2)
                return;
            transform.position = transform.position +  (m_vTargetPos - transform.position).normalized * MoveSpeed * fDt;
            transform.position = new Vector3(transform.position.x, 0.25f, transform.position.z);
        }

        void Item_LookingTo(Item item, Vector3 point)
        {
            if (!m_bInited)
                return;
            // Aim is measured from the item's server position, not the shown position.
            m_vTargetLook = Quaternion.LookRotation((point - item.Position).normalized);
        }

        EItemStates m_eState = EItemStates.Normal;
        void Item_StateChanged(EItemStates newState, EItemStates oldState)
        {
            m_eState = newState;
            if (newState == EItemStates.Dead)
            {
                if (m_uiView != null)
                    m_uiView.gameObject.SetActive(false);
                this.gameObject.SetActive(false);
                // The explosion is placed at ground height 0.1 with the model's rotation and
                // destroyed after 10 s.
                Transform explode = Instantiate(m_view.m_deathEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), m_view.transform.rotation);
                EntryPoint.AppEntry.DestroyGameObject(explode.gameObject, 10.0f);
            }
            // On respawn the tank snaps to the server position, reappears with refreshed HP, and
            // carries a shield effect as a child for 5 s.
            if (newState == EItemStates.Normal && m_view != null)
            {
                transform.position = Item.Position;
                this.gameObject.SetActive(true);
                if (m_uiView != null)
                    m_uiView.gameObject.SetActive(true);
                UpdateHpView();
                Transform shield = Instantiate(Factory.Instance.m_respShieldEffect, transform.position, transform.rotation);
                shield.parent = transform;
                EntryPoint.AppEntry.DestroyGameObject(shield.gameObject, 5.0f);
            }
        }
        private void UpdateHpView()
        {
            if (!m_bInited)
                return;
            int? iMaxHp = Item.Property["hp.max"] as int?;
            int? iCurHp = Item.Property["hp"] as int?;
            // Example: hp 30 of hp.max 120 sets the bar to 0.25.
            m_uiView.SetHpProgress((float)(iCurHp.Value) / (float)(iMaxHp.Value));
        }
    }
}
