/*
 * Runs the login screen. It offers three ways in: a device-identifier login through the native
 * game service, a password login, and a registration form. Each path fills the login mode, login
 * string and password fields, then connects the reception client. The connected event sends a
 * single login request built from those fields. The response either moves to the
 * character-selection scene or reopens the right form with an error. Start also checks the
 * protocol version and a server message over HTTP, sets up billing and ads, and reschedules the
 * reminder notifications. It then starts the native login automatically.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using MMO.Client.Unity;
using StaticData;
using Core;
using SA.Common.Pattern;
using MMO.Common.Operations;

namespace UI
{
	public class StartScreen : MonoBehaviour
	{
		public InputField				m_login;
		public InputField				m_password;

		public Transform				m_startState;
		public Transform				m_connectingState;
		public Transform				m_loginFauled;

		public Transform				m_optionsDlgPref;
		public Transform	            m_input;
		public Transform				m_errorGc;
		public Transform				m_errorPg;
		public Transform				m_login2Pg;
		public Transform				m_login2Gc;
		public Transform				m_login2Reseption;
		public Transform				m_invalidLogin;
		public Transform				m_enterForm;
		public Transform				m_registrationForm;
		public InputField				m_regLogin;
		public InputField				m_regPassword;
		public InputField				m_regPasswordCopy;
		public Transform				m_errorEmail;
		public Transform				m_errorPassword;
		public Transform				m_message;
				
		public Text						m_messageText;
		public Toggle					m_savePassword;
		public Transform				m_connectFauledDlg;

		private string					m_email;

		/// <summary>
		/// Login mode chosen by the last action; it sets the request mode and decides which fields
		/// are saved on success.
		/// </summary>
		private MMO.Common.Operations.Login.ELoginFrom m_eLoginFrom;
		private string					m_strLogin;
		/// <summary>
		/// Holds the hash of the typed password for password and registration logins, but the raw
		/// device identifier for native login.
		/// </summary>
		private string					m_strPassword;

		/// <summary>
		/// Set when login succeeded before billing finished starting, so the billing-ready callback
		/// knows to change scene.
		/// </summary>
		private bool					m_bWaitBiling = false;

		/// <summary>
		/// Static, so it keeps its value across reloads of this scene; Start reads it to show a
		/// disconnect error panel.
		/// </summary>
		static EError					s_error = EError.OK;

		private Utils.IAP				m_inapp;

#region NATIVE Login
		public void OnPressLoginFromNative() {
			StartCoroutine(OnUMConnect());
		}

		/// <summary>
		/// Waits one frame before the first check. If the game service is not connected, it starts
		/// the connection between two short waits; the sequence continues whether or not that
		/// succeeds.
		/// </summary>
		private IEnumerator OnUMConnect()
		{
			yield return null;
			if (!UM_GameServiceManager.Instance.IsConnected) 
			{
				yield return new WaitForSeconds(0.3f);
				UM_GameServiceManager.Instance.Connect();
				yield return new WaitForSeconds(1f);
			}
			else {
				UM_OnPlayerConnected();
			}

			string uid = SystemInfo.deviceUniqueIdentifier.ToString();
			// A stored identifier takes precedence over the current device identifier, so the
			// account stays the same once the first value is saved.
			uid = PlayerPrefs.GetString("uid", uid);
			m_strLogin = uid;
			// The same identifier serves as both login and password for this mode.
			m_strPassword = uid;
			PlayerPrefs.SetString("uid", uid);
			PlayerPrefs.Save();
			
			ConnectToServerFromNative(); // go to reseption
			
		}
#endregion
#region LOGIN FROM PASSWORD
		public void OnPressShowLoginFromPassword()
		{
			m_input.gameObject.SetActive(true);

			m_enterForm.gameObject.SetActive(false);
			m_registrationForm.gameObject.SetActive(false);
		}

		public void OnPressCloseLoginFromPassword()
		{
			m_input.gameObject.SetActive(false);

			m_enterForm.gameObject.SetActive(true);
			m_registrationForm.gameObject.SetActive(false);
		}
#endregion
#region REGISTRATION
		public void OnPressOpenRegistration()
		{
			m_input.gameObject.SetActive(false);

			m_enterForm.gameObject.SetActive(false);
			m_registrationForm.gameObject.SetActive(true);
		}

		public void OnPressCloseRegistration()
		{
			m_input.gameObject.SetActive(true);

			m_enterForm.gameObject.SetActive(false);
			m_registrationForm.gameObject.SetActive(false);
		}
#endregion
#region MESSAGE
		public void OnPressCloseMessage()
		{
			m_message.gameObject.SetActive(false);
		}
#endregion
#region FACEBOOK
		public void OnOpenFB()
		{
			Application.OpenURL("https://www.facebook.com/examplegame/");
		}

		public void OnOpenVK()
		{
			Application.OpenURL("https://vk.com/examplegame");
		}

		public void OnOpenTW()
		{
			Application.OpenURL("https://twitter.com/ExampleGame");
		}

		public void OnOpenInstagram()
		{
			Application.OpenURL("https://www.instagram.com/examplegame/");
		}

		public void OnOpenEveryPlay()
		{
		}
#endregion

#region LOGIN STATE
		/// <summary>
		/// Hides the three progress panels and the password input, whatever state is passed.
		/// </summary>
		void ChangeState(ELoginState state)
		{
			m_login2Gc.gameObject.SetActive(false);
			m_login2Pg.gameObject.SetActive(false);
			m_login2Reseption.gameObject.SetActive(false);
		
			m_input.gameObject.SetActive(false);
		}
#endregion

		public void OnPressLoginFromPassword()
		{
			m_eLoginFrom = MMO.Common.Operations.Login.ELoginFrom.PASSWORD;
			m_strLogin = m_login.text;
			// Only the hash is sent to the server; the plain text is kept in the field for saving
			// after success.
			m_strPassword = MMO.Common.Utils.String.Hash(m_password.text);
			
			ChangeState(ELoginState.TO_RC );

			// When the client is already connected no change event will fire, so the handler is
			// called directly to send the request.
			if (Reseption.RcClient.Instance.ConnectState != MMO.Client.Unity.Reseption.ERcConnectState.CONNECTED)
			{
				Reseption.RcClient.Instance.Connect();
			}
			else
			{
				RcClient_OnChangeConnectState(MMO.Client.Unity.Reseption.ERcConnectState.CONNECTED);
			}
		}

		public void OnPressTryRegistration()
		{
			// Logins or passwords shorter than four characters return with no message shown.
			if (m_regLogin.text.Length < 4)
			{ 
				return;
			}
			if (m_regPassword.text.Length < 4)
			{ 
				return;
			}
			if (m_regPassword.text != m_regPasswordCopy.text)
			{
				m_errorPassword.gameObject.SetActive(true);
				return;			
			}
			m_errorPassword.gameObject.SetActive(false);

			m_eLoginFrom = MMO.Common.Operations.Login.ELoginFrom.REGISTRATION;			
			m_strLogin = m_regLogin.text;
			m_strPassword = MMO.Common.Utils.String.Hash(m_regPassword.text);
			// Registration uses the login string as the email too.
			m_email = m_strLogin;

			ChangeState(ELoginState.TO_RC);
			if (Reseption.RcClient.Instance.ConnectState != MMO.Client.Unity.Reseption.ERcConnectState.CONNECTED)
			{
				Reseption.RcClient.Instance.Connect();
			}
			else
			{
				RcClient_OnChangeConnectState(MMO.Client.Unity.Reseption.ERcConnectState.CONNECTED);
			}
		}

		public void OnPressRefrash()
		{
			Application.LoadLevel(Application.loadedLevelName);
		}

		public void OnPressUpdate()
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
		}

		public void OnPressCancelLogin()
		{
			// If the game service never connected, the whole scene is reloaded; the reception
			// client is disconnected in either case.
			if (SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
			{
				Application.LoadLevel(Application.loadedLevelName);
			}
			Reseption.RcClient.Instance.Disconnect();
		}
#region
		public void ShowOptionsDlg()
		{
			Transform pDlg = Instantiate(m_optionsDlgPref);
			pDlg.transform.SetParent(transform, false);
		}
#endregion

		/// <summary>
		/// Connecting hides both disconnect error panels and the start panel. Leaving the
		/// connecting state shows the start panel again but leaves the error panels as they are.
		/// </summary>
		void SetConnectingState(bool bConnecting)
		{
			if (bConnecting) 
			{
				m_errorGc.gameObject.SetActive(false);
				m_errorPg.gameObject.SetActive(false);
			}

			m_startState.gameObject.SetActive (!bConnecting);
		}

		void Start () 
		{
			// Any exception in setup is caught and reported as a custom analytics event. The steps
			// after the failing one are skipped.
			try 
			{
				// Creates a persistent install identifier once; later starts keep the stored
				// value.
				if (!PlayerPrefs.HasKey("GUID")) 
				{
					PlayerPrefs.SetString("GUID", System.Guid.NewGuid().ToString());
					PlayerPrefs.Save();
				}

				m_savePassword.isOn = PlayerPrefs.GetInt("savepassw", 0) == 1;

				Application.targetFrameRate = 25;

				m_inapp = Utils.IAP.Instance;
				// The callback is attached only when billing is not yet ready; Login_Response
				// checks Inited directly for the ready case.
				if(!m_inapp.Inited)
				{
					m_inapp.onInitComplite += OnBilingInited;
					m_inapp.Init();
				}

				if(s_error == EError.GC_DISCONNECT)
				{
					m_errorGc.gameObject.SetActive(true);
				}
				else
					if(s_error == EError.PG_DISCONNECT)
						{
							m_errorPg.gameObject.SetActive(true);
						}

				m_loginFauled.gameObject.SetActive(false);
				m_connectFauledDlg.gameObject.SetActive(false);

				// Subscribed before the native login starts below, so the connected event reaches
				// the handler that sends the login request.
				Reseption.RcClient.Instance.OnChangeConnectState += RcClient_OnChangeConnectState;

				m_invalidLogin.gameObject.SetActive(false);

				m_errorEmail.gameObject.SetActive(false);
			
				UM_GameServiceManager.OnPlayerConnected += UM_OnPlayerConnected;
				UM_GameServiceManager.OnPlayerDisconnected += UM_OnPlayerDisconnected;

				StartCoroutine(CheckVersion());
				StartCoroutine(CheckMessage());
				GameSettings.ApplySound();
				GameSettings.ApplyRenderQuality();

				UM_AdManager.Init();
				UM_AdManager.LoadInterstitialAd();
				// Starts the device-identifier login on every screen start, with no user action.
				OnPressLoginFromNative();
			
				// Cancels the reminders scheduled on the previous start using their stored ids.
				// The two new ids are stored for the next start, so only one pair stays pending;
				// the second delay is twice the first.
				if (PlayerPrefs.HasKey("push.start"))
				{
					SA.Common.Pattern.Singleton<UM_NotificationController>.Instance.CancelLocalNotification(PlayerPrefs.GetInt("push.start", 0));
				}
				if (PlayerPrefs.HasKey("push.start1"))
				{
					SA.Common.Pattern.Singleton<UM_NotificationController>.Instance.CancelLocalNotification(PlayerPrefs.GetInt("push.start1", 0));
				}
				int id = SA.Common.Pattern.Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("How are you?", "Lets play!", 86400);
				PlayerPrefs.SetInt("push.start", id);
				PlayerPrefs.Save();
				id = SA.Common.Pattern.Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("How are you?", "Lets play!", 172800);
				PlayerPrefs.SetInt("push.start1", id);
				PlayerPrefs.Save();
			}
			catch (System.Exception ex) 
			{
				string eventName = "StartExeption";
				var par = new System.Collections.Generic.Dictionary<string, object>();					
				par.Add("exeption", ex.ToString()); 
				par.Add("internet", Application.internetReachability.ToString()); 
				par.Add("lang", Application.systemLanguage.ToString()); 
				Fabric.Answers.Answers.LogCustom(eventName, par);
			}

		}

		IEnumerator CheckVersion()
		{
			// Sends the client's protocol id as a query value; the reply text is compared with
			// that same id.
			WWW www = new WWW(Reseption.RcClient.Instance.Settings.RestAddress + "/rest/11/versionex.php?v=" + MMO.Common.Operations.Login.PROTOCOL_ID);

			while(www.isDone == false)
			{
				yield return www;
			}

			// A network error shows the connection-failed dialog; a reply that differs from the
			// protocol id shows the login-failed panel instead.
			if(www.error != null)
			{
				m_connectFauledDlg.gameObject.SetActive(true);
			}
			else
			if(MMO.Common.Operations.Login.PROTOCOL_ID != www.text)
				m_loginFauled.gameObject.SetActive(true);

			www.Dispose();
		}

		IEnumerator CheckMessage()
		{
			WWW www = new WWW(Reseption.RcClient.Instance.Settings.RestAddress + "/rest/11/message");

			while(www.isDone == false)
			{
				yield return www;
			}

			// Only replies longer than one character are shown, so an empty reply leaves the
			// message panel hidden.
			if(www.text.Length > 1)
			{
				m_message.gameObject.SetActive(true);
				m_messageText.text = www.text;
			}

			www.Dispose();				

		}

		void UM_OnPlayerConnected()
		{
			Debug.Log("UM-Player Connected");
		}
			
		void ConnectToServerFromNative()
		{
			// The email comes from the platform account when that manager exists; otherwise the
			// field keeps its previous value.
			if (GooglePlayManager.Instance != null) 
			{
				m_email = GooglePlayManager.Instance.currentAccount;
			} 
			if (Reseption.RcClient.Instance.ConnectState != MMO.Client.Unity.Reseption.ERcConnectState.CONNECTED)
			{
				Reseption.RcClient.Instance.Connect();
			}
			else
			{
				RcClient_OnChangeConnectState(MMO.Client.Unity.Reseption.ERcConnectState.CONNECTED);
			}
		}

		void UM_OnPlayerDisconnected()
		{
			Debug.Log("UM-Player Disconnected");
		}	

		void OnDestroy() 
		{
			UM_GameServiceManager.OnPlayerConnected -= UM_OnPlayerConnected;
			UM_GameServiceManager.OnPlayerDisconnected -= UM_OnPlayerDisconnected;

			// Unsubscribes from billing even if Start subscribed nothing; removing an absent
			// handler is harmless in C#.
			m_inapp.onInitComplite -= OnBilingInited;
			Reseption.RcClient.Instance.OnChangeConnectState -= RcClient_OnChangeConnectState;
		}

		void RcClient_OnChangeConnectState(MMO.Client.Unity.Reseption.ERcConnectState state)
		{
			switch (state)
			{
				// Handles only these three states; any other state leaves the screen unchanged.
				case MMO.Client.Unity.Reseption.ERcConnectState.CONNECTED:
				{
					SetConnectingState(true);
					// The device description is built as model, memory size and OS joined by '|'.
					// The flag before the callback is true for every mode except password.
					MMO.Client.Unity.Operations.Login.SendRequest(Reseption.RcClient.Instance.Rc , m_strLogin, m_strPassword, m_email, SystemInfo.deviceUniqueIdentifier, SystemInfo.deviceModel + "|" + SystemInfo.systemMemorySize + "|" + SystemInfo.operatingSystem, m_eLoginFrom, m_eLoginFrom != MMO.Common.Operations.Login.ELoginFrom.PASSWORD, Login_Response);
					break;
				}
				case MMO.Client.Unity.Reseption.ERcConnectState.CONNECTING:
				{
					SetConnectingState(true);
					break;
				}
				case MMO.Client.Unity.Reseption.ERcConnectState.DISCONNECT:
				{
					SetConnectingState(false);
					break;
				}
			}
		}
			
		void OnBilingInited(bool bInited)
		{
			// Only acts if a successful login is already waiting on billing.
			if(m_bWaitBiling)
			{
				Application.LoadLevel("SelectCharacter");
				gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Three-second fallback: the scene changes even if billing never reports ready. It races
		/// OnBilingInited, and either one may load the scene first.
		/// </summary>
		IEnumerator WaitingBilingDelay()
		{
			yield return new WaitForSeconds(3f);

			Application.LoadLevel("SelectCharacter");
			gameObject.SetActive(false);
		}
		
		void Login_Response(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet retCode)
		{
			MMO.Client.Unity.Operations.Login.Handler response = handler as MMO.Client.Unity.Operations.Login.Handler;
			// Success needs both a successful operation code and an OK login type.
			if(retCode == MMO.Common.EOpRet.SUCCESS && response.Response.m_eLoginType == MMO.Common.Operations.ELoginType.OK)
			{
				Debug.Log("Login SUCCESS");
				m_loginFauled.gameObject.SetActive(false);
				// Only password and registration logins save their credentials; the
				// device-identifier login saves nothing here.
				if(m_eLoginFrom == MMO.Common.Operations.Login.ELoginFrom.PASSWORD || m_eLoginFrom == MMO.Common.Operations.Login.ELoginFrom.REGISTRATION)
				{
					bool bReg = m_eLoginFrom == MMO.Common.Operations.Login.ELoginFrom.REGISTRATION;
					PlayerPrefs.SetString("login_v2", bReg ? m_regLogin.text : m_login.text);
					// With the toggle on, the plain password text is stored; with it off, the
					// stored password is blanked.
					if(m_savePassword.isOn)
						PlayerPrefs.SetString("password_v2", bReg ? m_regPassword.text : m_password.text);
					else
						PlayerPrefs.SetString("password_v2", string.Empty);

					PlayerPrefs.SetInt("savepassw", m_savePassword.isOn ? 1 : 0);
					PlayerPrefs.Save();
				}

				if(m_inapp.Inited)
				{				
					Application.LoadLevel("SelectCharacter");
					gameObject.SetActive(false);
				}
				else
				{
					Debug.Log("Login SUCCESS - wait billing");
					StartCoroutine(WaitingBilingDelay());
					m_bWaitBiling = true;
				}
				return;
			}
			else
			{
				Debug.Log("Login FAULED, code:" + retCode.ToString());
				// Reopens the form the user came from with its error; device-identifier logins
				// only return to the start panel.
				if(response.Response.m_eLoginType == MMO.Common.Operations.ELoginType.INVALID_LOGIN_OR_PASSWORD)
				{
					if(m_eLoginFrom == MMO.Common.Operations.Login.ELoginFrom.PASSWORD)
					{
						m_input.gameObject.SetActive(true);
						m_invalidLogin.gameObject.SetActive(true);
					}
					else
					if(m_eLoginFrom == MMO.Common.Operations.Login.ELoginFrom.REGISTRATION)
					{
						m_registrationForm.gameObject.SetActive(true);
						m_errorEmail.gameObject.SetActive(true);
					}
					SetConnectingState(false);
				}
				else
				if(response.Response.m_eLoginType == MMO.Common.Operations.ELoginType.PROTOCOL_VERSION)
				{   SetConnectingState(false);
					m_loginFauled.gameObject.SetActive(true);					
				}
			}
		}

		void Update()
		{
			// Escape quits the application; Tab shows or hides the login-choice form.
			if( Input.GetKeyDown( KeyCode.Escape ) ) 
			{
				Application.Quit();
			}
			if( Input.GetKeyDown( KeyCode.Tab ) ) 
			{
				m_enterForm.gameObject.SetActive(!m_enterForm.gameObject.activeInHierarchy);
			}
		}	
	}
}
