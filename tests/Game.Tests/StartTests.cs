/*
 * Drives the start screen through login, registration, panel switching, the version check and the
 * reception connection. Every test begins with Reset and then calls StartScreen handlers directly.
 * Results are checked by waiting on scenes, panels, logs, PlayerPrefs or RcClient states.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game.Tests.G;
using Reseption;
using UI;
using MMO.Client.Unity.Reseption;

namespace Game.Tests
{
	public class StartTests
	{
		public StartTests()
		{
			Reset();
		}

		[Fact]
		public void DeviceLoginReachesSelect()
		{
			// The log captured while starting must carry the device id, and the same id is stored
			// under the "uid" pref.
			string uid = SystemInfo.deviceUniqueIdentifier, log = Log(() =>
			{
				Start();
				In("SelectCharacter");
			});
			Assert.Contains("Login " + uid + " from 0: 0", log);
			Assert.True(UM_GameServiceManager.Instance.IsConnected && PlayerPrefs.GetString("uid", "") == uid);
		}

		[Fact]
		public void PasswordLogin()
		{
			Register("pilot", "secret");
			In("SelectCharacter");
			// The same account logs in twice, without and then with saving the password. Each pass
			// first tries a wrong password, which must show the invalid-login mark while the input
			// panel stays open.
			foreach (bool save in new bool[] { false, true })
			{
				Reset();
				StartScreen s = Refused();
				s.m_login.text = "pilot";
				s.m_password.text = "wrong";
				s.OnPressLoginFromPassword();
				Soon(() => On(s.m_invalidLogin));
				Assert.True(On(s.m_input));
				s.m_password.text = "secret";
				s.m_savePassword.isOn = save;
				s.OnPressLoginFromPassword();
				In("SelectCharacter");
				// Without saving, the password pref is empty and the flag is 0, giving "pilot  0"
				// with two spaces. With saving it gives "pilot secret 1".
				Assert.Equal("pilot " + (save ? "secret 1" : " 0"), PlayerPrefs.GetString("login_v2", "") + " " + PlayerPrefs.GetString("password_v2", "-") + " " + PlayerPrefs.GetInt("savepassw", -1));
			}
		}

		[Fact]
		public void RegistrationNewThenTaken()
		{
			Register("newbie", "pass1");
			In("SelectCharacter");
			Reset();
			// A second registration of a taken login shows the email error, keeps the form open
			// and stays in Start.
			StartScreen s = Register("newbie", "pass2");
			Soon(() => On(s.m_errorEmail));
			Assert.True(On(s.m_registrationForm));
			Assert.Equal("Start", Application.loadedLevelName);
		}

		/// <summary>
		/// The password error shows only in the third case, where the login and password are long
		/// enough and the copy differs. Every case leaves the connection at DISCONNECT, so nothing
		/// is sent.
		/// </summary>
		[Theory]
		[InlineData("abc", "abcd", "abce", false)]
		[InlineData("abcd", "abc", "abx", false)]
		[InlineData("abcd", "abcd", "abce", true)]
		public void RegistrationRefusesShortOrMismatched(string login, string pass, string copy, bool error)
		{
			StartScreen s = Start();
			s.m_regLogin.text = login;
			s.m_regPassword.text = pass;
			s.m_regPasswordCopy.text = copy;
			s.OnPressTryRegistration();
			Assert.Equal(error, On(s.m_errorPassword));
			Assert.Equal(ERcConnectState.DISCONNECT, RcClient.Instance.ConnectState);
		}

		[Fact]
		public void Panels()
		{
			Reset(Dead);
			StartScreen s = Start();
			s.OnPressShowLoginFromPassword();
			// Each handler switches exactly one panel pair, and closing returns to the previous
			// panel.
			Assert.True(On(s.m_input) && !On(s.m_enterForm) && !On(s.m_registrationForm));
			s.OnPressOpenRegistration();
			Assert.True(!On(s.m_input) && On(s.m_registrationForm));
			s.OnPressCloseRegistration();
			Assert.True(On(s.m_input) && !On(s.m_registrationForm));
			s.OnPressCloseLoginFromPassword();
			Assert.True(!On(s.m_input) && On(s.m_enterForm));
			s.m_message.gameObject.SetActive(true);
			s.OnPressCloseMessage();
			s.ShowOptionsDlg();
			Assert.True(!On(s.m_message) && s.transform.Find("optionsDlg(Clone)"));
			// Each of the five link handlers logs one https OpenURL.
			string log = Log(() => { s.OnPressUpdate(); s.OnOpenFB(); s.OnOpenVK(); s.OnOpenTW(); s.OnOpenInstagram(); });
			Assert.Equal(5, Regex.Matches(log, "OpenURL: https://").Count);
			// Tab hides the enter form and Escape asks the engine to quit, and each takes effect
			// only after a step.
			Input.SetKeyDown(KeyCode.Tab);
			EngineHost.Step();
			Assert.False(On(s.m_enterForm));
			Input.SetKeyDown(KeyCode.Escape);
			EngineHost.Step();
			Assert.True(EngineHost.QuitRequested);

			s.OnPressRefrash();
			EngineHost.Step();
			// Refresh destroys the screen, and Unity's overloaded equality then reports the old
			// reference as null. The new screen is found by name.
			Assert.True(s == null);
			s = C<StartScreen>("StartScreen");
			Soon(() => RcClient.Instance.ConnectState == ERcConnectState.CONNECTING);
			// Cancelling while CONNECTING destroys the screen and returns to DISCONNECT.
			s.OnPressCancelLogin();
			Soon(() => s == null);
			Assert.Equal(ERcConnectState.DISCONNECT, RcClient.Instance.ConnectState);
		}

		[Fact]
		public void VersionAndMessageCheck()
		{
			// this REST address answers the version query with the message text: a protocol mismatch
			Reset(Dead, Rest + "/rest/11/message?");
			File.WriteAllText(Msg, "Maintenance at 9");
			StartScreen s = Start();
			// The message text comes from the file, and the connection-failed dialog stays hidden.
			Soon(() => On(s.m_loginFauled) && On(s.m_message), 3);
			Assert.Equal("Maintenance at 9", s.m_messageText.text);
			Assert.False(On(s.m_connectFauledDlg));
			// With an unreachable address only the connection-failed dialog appears.
			Reset(Dead, "http://127.0.0.1:1");
			s = Start();
			Soon(() => On(s.m_connectFauledDlg), 3);
			Assert.False(On(s.m_loginFauled) || On(s.m_message));
		}

		[Fact]
		public void ReceptionConnection()
		{
			StartScreen s = Start();
			EngineHost.Step();
			string states = "";
			// Each state change appends its name, plus a "+" if the start-state panel is shown.
			// The expected string has no "+" in it.
			RcClient.Instance.OnChangeConnectState += st => states += st + (s && On(s.m_startState) ? "+ " : " ");
			In("SelectCharacter");
			RcClient.Instance.Disconnect();
			In("Start");
			Assert.Equal("CONNECTING CONNECTED DISCONNECT ", states);
			// a lost server: its peer times out
			Server.ServerApp own = Server.ServerApp.Start(0, 0, null);
			Reset("127.0.0.1:" + own.UdpPort);
			Start();
			In("SelectCharacter");
			own.Stop();
			Assert.Contains("Code:TimeoutDisconnect", Log(() => Soon(() => Application.loadedLevelName == "Start", 15)));
		}
	}
}
