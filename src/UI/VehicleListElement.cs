/*
 * Shows one vehicle entry in a list. Init, called by the owning VehicleList, spawns the vehicle's
 * 3D view under the pivot's parent. It marks the entry active if any of the player's items has the
 * same vehicle id. Each LateUpdate then spins active views and eases the view toward one of two
 * scales and positions, chosen by the flag set through SetSelected. Until Init runs, m_view is
 * null and LateUpdate does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Reseption;
using MMO.Client.Unity.Operations;


namespace UI
{
    public class VehicleListElement : MonoBehaviour
    {

        public Transform m_viewPivot;
        public Button m_startBtn;
        public Transform m_firstElement;
        public Transform m_endElement;
        private LevelObjects.TankView m_view;
        private bool m_bIsActive = false;
        

        public bool IsActive
        {
            get { return m_bIsActive; }
            set { m_bIsActive = value; }
        }

        public Button StartBtn
        {
            get { return m_startBtn; }
        }

        public Vector3 ViewPos
        {
            get { return m_viewPivot.position; }
        }
        

        private VehicleList m_owner;

        public StaticData.vehicle Record
        {
            get;private set;
        }

        /// <summary>
        /// Must run before the element is shown. The view is parented to m_viewPivot.parent rather
        /// than the pivot itself, so LateUpdate positions it relative to that parent. IsActive
        /// stays false when no item matches.
        /// </summary>
        public void Init(StaticData.vehicle record, VehicleList owner)
        {
            m_owner = owner;
            Record = record;
            m_view = LevelObjects.Factory.Instance.InstanceTankView(Record.id.Value, m_viewPivot.parent);
            m_view.EnableParticles(false);
            foreach (var i in RcClient.Instance.Rc.Items)
            {
                if (i.vehicle_id.Value == record.id.Value)
                {
                    m_bIsActive = true;
                    break;
                }
            }

        }

        private bool m_bIsSelected = false;

        public void SetSelected(bool bSelected)
        {
            m_bIsSelected = bSelected;
        }


        private void Start()
        {
         
        }

        void LateUpdate()
        {
            if (m_view == null)
                return;
            if (m_bIsActive)
            {
                // Post-multiplying turns the view about its own local Y axis at 35 degrees per
                // second, so the spin speed does not depend on frame rate.
                m_view.transform.localRotation = m_view.transform.localRotation * Quaternion.Euler(0, 35 * Time.deltaTime, 0);
            }
            
            

            if (!m_bIsSelected)
            {
                // Lerp with t = deltaTime * 20 eases the scale toward 70. At 60 fps t is about
                // 0.33, so roughly a third of the remaining gap closes each frame. At very low
                // frame rates t passes 1, and Lerp clamps it, so the scale snaps straight to 70.
                m_view.transform.localScale = Vector3.Lerp(m_view.transform.localScale, new Vector3(70, 70, 70), Time.deltaTime * 20);
                m_view.transform.position = m_viewPivot.parent.position + new Vector3(0, -1, 0);
            }
            else
            {
                // The selected view grows more slowly (t = deltaTime * 6) toward 120. Each frame
                // it is placed at a fixed world offset from the main camera, 2 units down and 18
                // forward, so it follows camera moves.
                m_view.transform.localScale = Vector3.Lerp(m_view.transform.localScale, new Vector3(120,120,120), Time.deltaTime*6);
                m_view.transform.position = Camera.main.transform.position + new Vector3(0, -2, 18);
            }
        }

    }
}
