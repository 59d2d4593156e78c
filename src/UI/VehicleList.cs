/*
 * Vehicle selection list. Start creates one element per vehicle record in the static database and
 * selects the first active one. Select keeps exactly one element highlighted and shows its vehicle
 * on the root screen. The start button saves the selected vehicle id and loads the game scene, but
 * only for an active selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using StaticData;
using Core;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;
using MMO.Common.Operations;

namespace UI
{
	public class VehicleList : MonoBehaviour 
	{
		public RectTransform			m_content;
		public VehicleListElement		m_elementPrefab;
		public SelectCharacterScreen	m_root;
		public Button					m_startBtn;
		public Button					m_buyBtn;
		public Text						m_tankPrice;
		public Transform				m_processingScreen;
		public Material					m_disableMat;
		public ScrollRect				m_rect;
		public Transform				m_buyMoneyDlgPref;
		public Button					m_readyBtn;
		public Button					m_notReadyBtn;
		public Button					m_startGroupBtn;
		public Transform				m_ready;
		public Image					m_rpHpFill;
		public Text						m_rpHpValue;
		
		public Image					m_rpSpeedFill;
		public Text						m_rpSpeedValue;
		
		public Image					m_rpAttackSpeedFill;
		public Text						m_rpAttackSpeedValue;

		public Image					m_rpDamageFill;
		public Text						m_rpDamageValue;
		
		public Transform				m_messagesView;

		VehicleListElement						m_currentSelected;

		private List<VehicleListElement>		m_arList = new List<VehicleListElement>();
		private AudioSource						m_audio;

		void Start()
		{
			foreach(vehicle record in StaticDb.Instance.vehicle.Values)
			{
				VehicleListElement elem = Instantiate(m_elementPrefab);
				elem.transform.SetParent(m_content, false);
				elem.Init(record, this);
				// Each listener selects the element created in its own iteration.
				elem.StartBtn.onClick.AddListener(() => Select(elem));
				m_arList.Add(elem);
				// Only the first active element is auto-selected; if none is active, nothing is
				// selected and start does nothing.
				if(m_currentSelected == null && elem.IsActive)
					Select(elem);
			}
			m_startBtn.onClick.AddListener(OnPressStart);
		}

		public void Select(VehicleListElement elem)
		{
			if(m_currentSelected != null)
				m_currentSelected.SetSelected(false);
			m_currentSelected = elem;
			elem.SetSelected(true);
			m_root.ShowVehicle(elem.Record);
		}

		public void OnPressStart()
		{
			if(m_currentSelected == null || !m_currentSelected.IsActive)
				return;
			// The game reads this id after the scene change, so it is set before loading.
			Core.Game.Instance.SelectedVehicleId = m_currentSelected.Record.id.Value;
			Application.LoadLevel("Game");
		}
	}
}
