using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using LevelObjects;
using Reseption;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// the server stand-in on free ports, PlayerPrefs in a file of our own, the host's levels
	public static class G
	{
		public static readonly Server.ServerApp Srv;
		public static readonly string Rest, Msg, Dead;
		/// <summary>
		/// Both are set by Battle and stay stale after Reset until Battle runs again.
		/// </summary>
		public static Player P;
		public static ForeignPlayer Bot;

		static G()
		{
			string dir = Directory.CreateTempSubdirectory("gametests").FullName;
			Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(dir, "prefs.txt"));
			PlayerPrefs.Reload();
			// Port 0 lets the OS pick a free port. The listener is stopped at once so the server
			// can bind that port for REST.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			Msg = Path.Combine(dir, "message.txt");
			Srv = Server.ServerApp.Start(0, port, Msg);
			Rest = "http://127.0.0.1:" + port;
			Dead = "127.0.0.1:" + port;	// no UDP server there
			Host.Scenes.Register();
		}

		/// <summary>
		/// Null arguments give the defaults: the server's own UDP port, and Rest. Passing Dead
		/// points the client at an address with no server.
		/// </summary>
		public static void Reset(string region = null, string rest = null)
		{
			if (Core.Game.Instance.NetGame != null)
				Core.Game.Instance.NetGame.Disconnect();
			EngineHost.Reset();
			RcClient.Instance.Disconnect();
			// The instance is cleared after disconnecting, so no connection carries over into the
			// next test.
			RcClient.Instance = null;
			File.Delete(Msg);
			RenderSettings.ambientGroundColor = Color.white;
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetString("region", region ?? "127.0.0.1:" + Srv.UdpPort);
			PlayerPrefs.SetString("rest", rest ?? Rest);
		}

		/// <summary>
		/// The condition is checked before each step, so a condition that already holds returns
		/// true without stepping. Otherwise the engine is stepped with 3 ms pauses until the
		/// deadline passes, and then false is returned.
		/// </summary>
		public static bool Until(Func<bool> cond, float seconds = 5)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!cond())
			{
				if (DateTime.Now > end)
					return false;
				EngineHost.Step();
				Thread.Sleep(3);
			}
			return true;
		}

		public static void Soon(Func<bool> cond, float seconds = 5)
		{
			Assert.True(Until(cond, seconds));
		}

		public static void Wait(float seconds)
		{
			Until(() => false, seconds);
		}

		public static T C<T>(string name) where T : Component
		{
			GameObject go = EngineHost.Find(name);
			return go ? go.GetComponent<T>() : null;
		}

		public static bool On(Component c)
		{
			return c.gameObject.activeSelf;
		}

		/// <summary>
		/// Captures everything written to Console.Out while the action runs, which includes Debug
		/// output. The old writer is restored even if the action throws.
		/// </summary>
		public static string Log(Action a)
		{
			StringWriter w = new StringWriter();
			TextWriter old = Console.Out;
			Console.SetOut(TextWriter.Synchronized(w));
			try
			{
				a();
			}
			finally
			{
				Console.SetOut(old);
			}
			return w.ToString();
		}

		public static UI.StartScreen Start()
		{
			EngineHost.LoadLevelNow("Start");
			return C<UI.StartScreen>("StartScreen");
		}

		public static void In(string level)
		{
			Soon(() => Application.loadedLevelName == level);
		}

		// the start screen once the device login was refused (no device id)
		public static UI.StartScreen Refused()
		{
			// With an empty uid the device login is refused. The helper waits until the client is
			// connected and the start panel is shown.
			PlayerPrefs.SetString("uid", "");
			UI.StartScreen s = Start();
			Soon(() => RcClient.Instance.ConnectState == MMO.Client.Unity.Reseption.ERcConnectState.CONNECTED && On(s.m_startState));
			return s;
		}

		public static UI.StartScreen Register(string login, string pass)
		{
			UI.StartScreen s = Refused();
			s.m_regLogin.text = login;
			s.m_regPassword.text = pass;
			s.m_regPasswordCopy.text = pass;
			// Returns without waiting for the server's answer.
			s.OnPressTryRegistration();
			return s;
		}

		public static UI.VehicleList Select()
		{
			Start();
			In("SelectCharacter");
			EngineHost.Step();
			return C<UI.VehicleList>("VehicleList");
		}

		// device login, the selected tank into the Game level; waits for the local Player and the bot
		public static void Battle()
		{
			Select().m_startBtn.onClick.Invoke();
			// The assignments inside the condition fill P and Bot. The wait ends only once P can
			// move and the bot has its view.
			Soon(() => (P = C<Player>("Player(Clone)")) != null && P.MoveSpeed > 0
				&& (Bot = C<ForeignPlayer>("ForeignPlayer(Clone)")) != null && Bot.View != null);
		}

		public static void Pointer(string name, Vector2 at, bool down)
		{
			PointerEventData e = new PointerEventData(null);
			e.position = at;
			// Id -1 is the left mouse button in Unity's event system; the faked mouse button 0
			// matches it.
			e.pointerId = -1;
			Input.SetMouse(at, down, false);
			UnityEngine.UI.Selectable s = C<UnityEngine.UI.Selectable>(name);
			if (down)
				s.OnPointerDown(e);
			else
				s.OnPointerUp(e);
		}

		// holds a stick of the local tank towards a point, as seen by the camera
		public static bool Stick(string name, Func<Vector3> to, Func<bool> done, float seconds)
		{
			// The control's position is taken as the stick's centre in screen pixels.
			Vector2 c = C<Component>(name).transform.position;
			Pointer(name, c, true);
			bool ok = Until(() =>
			{
				Transform cam = Camera.main.transform;
				Vector3 d = to() - P.transform.position, f = cam.forward;
				f.y = 0;
				// The offset to the target is projected onto the camera's right and flattened
				// forward directions. For example, a target straight ahead gives (0, d), so the
				// pointer is held 110 px above the centre.
				Vector2 v = new Vector2(Vector3.Dot(d, cam.right), Vector3.Dot(d, f.normalized));
				Input.SetMouse(c + v.normalized * 110, true, false);
				return done();
			}, seconds);
			// The pointer is released even when the wait timed out.
			Pointer(name, c, false);
			return ok;
		}

		static bool Near(float d)
		{
			return Vector3.Distance(Bot.transform.position, P.transform.position) < d;
		}

		/// <summary>
		/// Returns true only if done() holds after an attack stick ends. A stick that stopped
		/// because the tanks came within 4 units loops again, backing off first.
		/// </summary>
		public static bool FireAtBot(Func<bool> done, float seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (DateTime.Now < end)
			{
				// shells of a tank that stands on the bot start past it: back off first
				if (Near(4))
					Stick("move", () => 2 * P.transform.position - Bot.transform.position, () => !Near(6), 2);
				if (Stick("attack", () => Bot.transform.position, () => done() || Near(4), (float)(end - DateTime.Now).TotalSeconds) && done())
					return true;
			}
			return false;
		}

		static object F(object o, string field)
		{
			return o.GetType().GetField(field).GetValue(o);
		}

		// the server stand-in's own position of my avatar
		public static Vector3 ServerAvatar()
		{
			// Reads the server's non-public Sessions property by reflection and returns the first
			// avatar's m_x and m_z. These must be public float fields. Returns zero when no
			// session has an avatar.
			foreach (object s in (System.Collections.IEnumerable)Srv.GetType().GetProperty("Sessions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Srv))
				if (F(s, "m_avatar") != null)
					return new Vector3((float)F(F(s, "m_avatar"), "m_x"), 0, (float)F(F(s, "m_avatar"), "m_z"));
			return Vector3.zero;
		}
	}
}
