using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using StaticData;
using Sfs2X.Entities.Data;
using Core;
using PlayerInfo;
using MMO.Client.Unity;
using MMO.Client.Unity.Frame;
using MMO.Client.Unity.Core;
using Mcs.Gs;
using MMO.Client.Unity.Items;
using MMO.Common.Operations;
using Pressibles;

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
	}
}
