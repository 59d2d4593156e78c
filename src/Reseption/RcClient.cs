/*
 * Wraps a lazily created reception connection. The first read of Instance builds the settings,
 * taking the server address saved in PlayerPrefs with the default as fallback, then creates the Rc
 * object and a UDP peer. Connect starts the link, OnUpdate must be called regularly to pump it,
 * and each connection change is passed on to OnChangeConnectState. A disconnect returns to the
 * Start scene.
 */
using System;
using ExitGames.Client.Photon;
using MMO.Client.Unity;
using MMO.Client.Unity.Reseption;
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Reseption
{
	public class RcClient : IRcListener
	{
		#region Singleton
		static RcClient s_rc;
		public static RcClient Instance
		{
			get
			{
				if (s_rc == null)
				{
					s_rc = new RcClient();
					s_rc.Init();
				}
				return s_rc;
			}
			// Assigning any value clears the instance, so the next read builds a fresh one.
			set
			{
				s_rc = null;
			}
		}
		#endregion

		private MMO.Client.Unity.Reseption.Rc m_rc;
		private Peer m_peer;
		public ERcConnectState ConnectState { get { return m_rc.ConnectState; } }
		public MMO.Client.Unity.Reseption.Rc Rc { get { return m_rc; } }
		public GameSettings Settings { get { return m_settings; } }
		private GameSettings m_settings = new GameSettings();

		public Action<ERcConnectState> OnChangeConnectState = null;

		public void Init()
		{
			m_settings.ServerAddress = PlayerPrefs.GetString(GameSettings.PlayerPrefs_Region, m_settings.ServerAddress);

			m_rc = new MMO.Client.Unity.Reseption.Rc(this, m_settings);
			m_peer = new Peer(m_rc, ConnectionProtocol.Udp, true);
		}

		public void OnUpdate()
		{
			m_rc.Update();
		}

		public bool Connect()
		{
			Debug.Log(string.Format("Start connecting to <{0}>", m_settings.ServerAddress));
			bool result = m_rc.Init(m_peer);  
			if (OnChangeConnectState != null)
			{
				OnChangeConnectState(ConnectState);
			}
			return result;
		}

		#region Listener
		public void OnConnect()
		{
			Debug.Log("Connected to reseption.");
			if (OnChangeConnectState != null)
			{
				OnChangeConnectState(ConnectState);
			}
		}

		public void Disconnect()
		{
			m_peer.Disconnect();
		}

		public void OnDisconnect(StatusCode returnCode)
		{
			Debug.Log("Disconnect from reseption. Code:" + returnCode);
			if (OnChangeConnectState != null)
			{
				OnChangeConnectState(ConnectState);
			}
			Application.LoadLevel("Start");
		}

		public void OnLogining(int iAccountId, string strToken)
		{			
		}

		#endregion
	}
}
