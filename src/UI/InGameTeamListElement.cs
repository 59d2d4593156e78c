/*
 * Shows one player's name, kills, deaths and level as a row in the in-game team list, and keeps
 * the row under the correct team panel. Init binds the row to an item and listens for three
 * events: the item's property changes, the item's destruction, and the local player's team change.
 * Each property change rewrites the texts and compares the item's team with the local player's
 * team. A match moves the row under the own-team list; any other team moves it under the enemy
 * list. When the item is destroyed, the row destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using MMO.Client.Unity.Items;
using StaticData;
using MMO.Client.Unity;

namespace UI 
{
	public class InGameTeamListElement : MonoBehaviour 
	{
		public Text                 m_name;
		public Text                 m_kills;
		public Text                 m_death;
		public Text                 m_level;

		/// <summary>
		/// Bound item; it stays null until Init runs and is cleared again by OnItemDestroy.
		/// </summary>
		private MMO.Client.Unity.Item	               m_item;

		private RectTransform       m_myTeamList;
		private RectTransform       m_enamyTeamList;

		void OnEnable()
		{
			// Unity calls OnEnable on instantiation, before Init has set the item, so that first
			// call does nothing.
			if (m_item == null)
			{
				return;
			}
			AvatarItem item = m_item as AvatarItem;
			if (item != null)
			{
				m_name.text = Core.Game.Instance.LocalizeString(m_item.Name);
				m_kills.text = item.KillsStats.ToString();
				m_death.text = item.DeathStats.ToString();
				m_level.text = Core.Game.Instance.Xp2LevelName(item.Xp);
			}
		}

		void OnDestroy()
		{
			// Unsubscribing from the item is nested here, so it only happens when the rules object
			// still exists.
			if (Core.Game.Instance.Rules != null)
			{
				Core.Game.Instance.Rules.onChangeLocalPlayerTeam -= OnLocalPlayerChangeTeam;

				// OnItemDestroy nulls the item first, so a row that dies with its item skips these
				// removals.
				if(m_item != null)
				{
					m_item.OnDestroy -= OnItemDestroy;
					m_item.PropertyChanged -= OnPropChanged;
				}
			}
		}

		public void Init(MMO.Client.Unity.Item item, RectTransform myTeam, RectTransform enamyTeam)
		{
			m_item = item;
			m_item.OnDestroy += OnItemDestroy;
			m_item.PropertyChanged += OnPropChanged;
			m_myTeamList = myTeam;
			m_enamyTeamList = enamyTeam;

			// Fills the texts right away, because the automatic OnEnable call came before the item
			// was known.
			OnEnable ();

			Core.Game.Instance.Rules.onChangeLocalPlayerTeam += OnLocalPlayerChangeTeam;
		}

		void OnPropChanged(MMO.Client.Unity.Item item, string name, object val)
		{
			AvatarItem avatar = m_item as AvatarItem;
			
			m_name.text = Core.Game.Instance.LocalizeString(m_item.Name);
			m_kills.text = avatar.KillsStats.ToString();
			m_death.text = avatar.DeathStats.ToString();
			m_level.text = Core.Game.Instance.Xp2LevelName(avatar.Xp);

			if (Core.Game.Instance.Rules.LocalPlayer != null && Core.Game.Instance.Rules.LocalPlayer.Item != null)
			{
				if (m_item.Team == Core.Game.Instance.Rules.LocalPlayer.Item.Team)
				{
					// Passing false keeps the row's local layout values rather than its world
					// position, so it fits the new list's layout.
					transform.SetParent(m_myTeamList, false);
				}
				else
				{
					transform.SetParent(m_enamyTeamList, false);
				}
			}
		}

		private void OnLocalPlayerChangeTeam()
		{
			// Compares against the local player's current team, so a switch moves every row to the
			// other side.
			if (m_item.Team == Core.Game.Instance.Rules.LocalPlayer.Item.Team)
			{
				transform.SetParent(m_myTeamList, false);
			}
			else
			{
				transform.SetParent(m_enamyTeamList, false);
			}
		}

		void OnItemDestroy(MMO.Client.Unity.Item item)
		{
			// Cleared before destruction so OnDestroy does not touch the item's events.
			m_item = null;
			EntryPoint.AppEntry.DestroyGameObject(gameObject, 0f);
		}
	}
}
