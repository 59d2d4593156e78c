// Stand-in for the game's servers (reception, game world, REST): UDP sessions, the world tick and the REST service.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ExitGames.Client.Photon;

namespace Server
{
	class Session
	{
		public EndPoint m_endPoint;
		public string m_app;
		public Account m_account;
		public Item m_avatar;
		public Item m_bot;
		public Dictionary<int, bool> m_known = new Dictionary<int, bool>();	// item id -> visible
		public float m_lastHeard;
	}

	public class ServerApp
	{
		const float SessionTimeout = 10;

		// The stand-in cannot verify an order with the store: BuyGolds answers unpaid. Only a test sets this.
		public static bool AcceptsPurchases { get; set; }

		Socket m_socket;
		HttpListener m_http;
		Thread m_udpThread;
		Thread m_httpThread;
		volatile bool m_bRunning = true;
		string m_messageFile;
		Stopwatch m_clock = Stopwatch.StartNew();
		Dictionary<EndPoint, Session> m_sessions = new Dictionary<EndPoint, Session>();
		Reception m_reception = new Reception();
		World m_world;

		public int UdpPort { get; private set; }
		public float Now { get { return (float)m_clock.Elapsed.TotalSeconds; } }
		internal IEnumerable<Session> Sessions { get { return m_sessions.Values; } }
		internal Reception Reception { get { return m_reception; } }

		// udpPort 0: any free port (see UdpPort); httpPort 0: no REST service
		public static ServerApp Start(int udpPort, int httpPort, string messageFile)
		{
			return new ServerApp(new IPEndPoint(IPAddress.Loopback, udpPort), httpPort > 0 ? "http://127.0.0.1:" + httpPort : null, messageFile);
		}

		public ServerApp(IPEndPoint udp, string httpPrefix, string messageFile)
		{
			m_messageFile = messageFile;
			m_world = new World(this);
			m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			m_socket.Bind(udp);
			UdpPort = ((IPEndPoint)m_socket.LocalEndPoint).Port;
			if (httpPrefix != null)
			{
				m_http = new HttpListener();
				m_http.Prefixes.Add(httpPrefix.TrimEnd('/') + "/");
				m_http.Start();
				m_httpThread = new Thread(HttpLoop);
				m_httpThread.IsBackground = true;
				m_httpThread.Start();
			}
			m_udpThread = new Thread(UdpLoop);
			m_udpThread.IsBackground = true;
			m_udpThread.Start();
		}

		public void Stop()
		{
			m_bRunning = false;
			m_udpThread.Join();
			m_socket.Close();
			if (m_http != null)
			{
				m_http.Close();
				m_httpThread.Join();
			}
		}

		void UdpLoop()
		{
			byte[] buffer = new byte[65536];
			float fLastTick = Now;
			while (m_bRunning)
			{
				try
				{
					if (m_socket.Poll(10000, SelectMode.SelectRead))
					{
						EndPoint from = new IPEndPoint(IPAddress.Any, 0);
						int size = m_socket.ReceiveFrom(buffer, ref from);
						byte[] data = new byte[size];
						Array.Copy(buffer, data, size);
						OnMessage(from, Protocol.Read(data));
					}
					if (Now - fLastTick >= 0.05f)
					{
						foreach (Session s in new List<Session>(m_sessions.Values))
							if (Now - s.m_lastHeard > SessionTimeout)
								Drop(s);
						m_world.Tick(Now, Now - fLastTick);
						fLastTick = Now;
					}
				}
				catch (SocketException)
				{
				}
				catch (Exception e)
				{
					Console.WriteLine("Server error: " + e);
				}
			}
		}

		void OnMessage(EndPoint from, Message m)
		{
			Session s;
			m_sessions.TryGetValue(from, out s);
			if (m.Kind == MessageKind.Connect)
			{
				if (s == null || s.m_app != m.Text)
				{
					if (s != null)
						Drop(s);
					s = new Session();
					s.m_endPoint = from;
					s.m_app = m.Text;
					m_sessions[from] = s;
				}
				Send(s, new Message { Kind = MessageKind.ConnectAck });
			}
			else if (m.Kind == MessageKind.Disconnect && s != null)
			{
				Drop(s);
			}
			else if (m.Kind == MessageKind.Operation && s != null)
			{
				Dictionary<byte, object> p = m.Parameters ?? new Dictionary<byte, object>();
				if (s.m_app == "Reception")
					m_reception.Handle(this, s, m.Code, p);
				else if (s.m_app == "Game")
					m_world.Handle(s, m.Code, p);
				else
					Answer(s, m.Code, 1, null);
			}
			if (s != null)
				s.m_lastHeard = Now;
		}

		void Drop(Session s)
		{
			m_world.Leave(s);
			m_sessions.Remove(s.m_endPoint);
		}

		internal void Answer(Session s, byte code, short ret, Dictionary<byte, object> p)
		{
			Send(s, new Message { Kind = MessageKind.Response, Code = code, ReturnCode = ret, Parameters = p ?? new Dictionary<byte, object>() });
		}

		internal void SendEvent(Session s, byte code, Dictionary<byte, object> p)
		{
			Send(s, new Message { Kind = MessageKind.Event, Code = code, Parameters = p });
		}

		void Send(Session s, Message m)
		{
			try
			{
				m_socket.SendTo(Protocol.Write(m), s.m_endPoint);
			}
			catch (SocketException)
			{
			}
		}

		void HttpLoop()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = m_http.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				string path = context.Request.Url.AbsolutePath;
				string text = null;
				if (path == "/rest/11/versionex.php")
					text = "11.0";
				else if (path == "/rest/11/message")
					text = m_messageFile != null && File.Exists(m_messageFile) ? File.ReadAllText(m_messageFile) : "";
				if (text == null)
					context.Response.StatusCode = 404;
				byte[] body = Encoding.UTF8.GetBytes(text ?? "");
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.ContentLength64 = body.Length;
				try
				{
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
