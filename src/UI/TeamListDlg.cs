/*
 * Team list dialog. It creates one row per connected player and fades its canvas group in or out
 * in steps of 0.1 every 0.05 seconds. A fade-in stops at 0.9 or above and snaps to full alpha; a
 * fade-out stops at 0.1 or below and deactivates the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using MMO.Client.Unity.Items;
using StaticData;
using Core;

namespace UI
{
	public class TeamListDlg : MonoBehaviour
	{
		public CanvasGroup					m_group;
		public RectTransform				m_myTeamList;
		public RectTransform				m_enamyTeamList;
		public InGameTeamListElement		m_elementPref;

		void Start()
		{
		}

		void OnDestroy()
		{
		}

		public void OnConnectPlayer(MMO.Client.Unity.Item item)
		{
			InGameTeamListElement elem = Instantiate(m_elementPref);
			// The row places itself under one of the two lists; this call does not parent it.
			elem.Init(item, m_myTeamList, m_enamyTeamList);
		}

		public void Show(bool bShow)
		{
			// Activated first because a coroutine cannot start on an inactive object. Stopping
			// earlier fades keeps two fades from changing alpha at once.
			if(bShow)
				gameObject.SetActive(true);
			StopAllCoroutines();
			StartCoroutine(AnimateShow(bShow));
		}

		IEnumerator AnimateShow(bool bShow)
		{
			while(true)
			{
				yield return new WaitForSeconds(0.05f);

				if(bShow)
				{
					m_group.alpha += 0.1f;
					if(m_group.alpha >= 0.9f)
					   break;
				}
				else
				{
					m_group.alpha -= 0.1f;
					if(m_group.alpha <= 0.1f)
						break;
				}
			}

			if(bShow)
				m_group.alpha = 1f;
			else
				gameObject.SetActive(false);
		}
		// Update is called once per frame
		void Update()
		{

		}
	}
}
