/*
 * Holds the client's game-wide state behind a lazily created singleton: the current rules, the
 * network session, the chosen vehicle, a scenery pool and localized strings. When the world
 * finishes loading, OnLoadingWorldComplite replaces any previous session with a new one, hooks its
 * item events and connects. From then on, created bullets and avatars get a view instanced from
 * Factory, bound to the item through ItemUserData. A destroyed item's view is detached and handed
 * to AppEntry.DestroyGameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;
using LevelObjects;

namespace Core
{
	public class Game
	{
		private static Game s_game;
		public static Game Instance
		{
			get
			{
				if(s_game == null)
				{
					// Created on first access; the same instance then serves the whole run.
					s_game = new Game();
				}
				return s_game;
			}
		}

		public Rules.GameRules Rules { get; set; }
		public NetGame NetGame { get; private set; }
		public int SelectedVehicleId { get; set; }

		private DestructibleEnvPoolObj m_envPool;
		private Dictionary<string, string> m_strings;

		public Vector3 LocalPlayerPos
		{
			get
			{
				if(Rules != null && Rules.LocalPlayer != null)
				{
					return Rules.LocalPlayer.transform.position;
				}
				// Zero until rules with a local player exist.
				return Vector3.zero;
			}
		}

		public DestructibleEnvPoolObj DestructibleEnvPool
		{
			get
			{
				if(m_envPool == null)
				{
					// Built on demand. Once the object is destroyed, Unity's null check makes
					// m_envPool compare null and the next access builds a new one.
					m_envPool = new GameObject("DestructibleEnvPool").AddComponent<DestructibleEnvPoolObj>();
				}
				return m_envPool;
			}
		}

		//true when the pool object is gone (destroyed with its level)
		public bool DestructibleEnvPoolObjReleased
		{
			get { return m_envPool == null; }
		}

		public void OnLoadingWorldComplite()
		{
			if(NetGame != null)
			{
				// The previous session is disconnected before a new one is created and connected.
				NetGame.Disconnect();
			}
			NetGame = new NetGame();
			NetGame.ItemCreated += OnItemCreated;
			NetGame.ItemDestroyed += OnItemDestroyed;

			Reseption.RcClient rc = Reseption.RcClient.Instance;
			NetGame.Connect(rc.Settings.ServerAddress, rc.Rc.Token, SelectedVehicleId);
		}

		void OnItemCreated(Item item)
		{
			Transform view = null;
			// Item rotation arrives in radians about Y.
			Quaternion qRot = Quaternion.Euler(0, item.Rotation * Mathf.Rad2Deg, 0);
			MMO.Client.Unity.Items.Bullet bullet = item as MMO.Client.Unity.Items.Bullet;
			if(bullet != null)
			{
				view = Factory.Instance.InstanceBullet(bullet.DbRecord.id.Value, item.Position, qRot);
			}
			else if(item is AvatarItem)
			{
				// The own avatar uses the "Player" prefab and everyone else "ForeignPlayer"; only
				// avatars are reported to the team list.
				view = Factory.Instance.InstanceObject(item.IsMine ? "Player" : "ForeignPlayer", item.Position, qRot);
				if(Rules != null && Rules.m_teamList != null)
				{
					Rules.m_teamList.OnConnectPlayer(item);
				}
			}

			// Items of other kinds get no view.
			if(view == null)
				return;

			item.UserData = new ItemUserData { m_unityObject = view };
			view.GetComponent<LevelObjects.ItemView>().AttachTo(item);
		}

		void OnItemDestroyed(Item item)
		{
			ItemUserData data = item.UserData as ItemUserData;
			if(data == null || data.m_unityObject == null)
				return;

			LevelObjects.ItemView view = data.m_unityObject.GetComponent<LevelObjects.ItemView>();
			// The view is detached first, then destroyed or returned to its pool after its own
			// delay.
			view.AttachTo(null);
			EntryPoint.AppEntry.DestroyGameObject(view.gameObject, view.DestroyDelay);
		}

		public void OnDeathLocalPlayer()
		{
			UM_AdManager.ShowInterstitialAd();
		}

		public string LocalizeString(string strKey)
		{
			if(strKey == null)
				return "";

			// The Strings asset is read on the first call only. Lines are split at the first '=',
			// lines with no '=' or starting with it are skipped, and a later duplicate key
			// overwrites an earlier one.
			if(m_strings == null)
			{
				m_strings = new Dictionary<string, string>();
				TextAsset asset = Resources.Load<TextAsset>("Strings");
				if(asset != null)
				{
					foreach(string strLine in asset.text.Split('\n'))
					{
						int i = strLine.IndexOf('=');
						if(i > 0)
						{
							m_strings[strLine.Substring(0, i).Trim()] = strLine.Substring(i + 1).Trim();
						}
					}
				}
			}

			string strValue;
			if(m_strings.TryGetValue(strKey, out strValue))
				return strValue;
			// Unknown keys come back unchanged, so an untranslated key still shows as text.
			return strKey;
		}

		/// <summary>
		/// Returns the name of the last level, in table order, whose xp threshold is at or below
		/// iXp. With thresholds 0, 100 and 300, iXp 150 gives the 100 level; if none qualifies, the
		/// result is "".
		/// </summary>
		public string Xp2LevelName(int iXp)
		{
			string strName = "";
			foreach(StaticData.level l in StaticData.StaticDb.Instance.level)
			{
				if(l.xp.Value <= iXp)
				{
					strName = l.name;
				}
			}
			return strName;
		}
	}
}
