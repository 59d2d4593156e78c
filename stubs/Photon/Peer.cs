// Stand-in for the Photon client library (ExitGames.Client.Photon): the peer, a non-blocking UDP socket polled in Service().
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace ExitGames.Client.Photon
{
	public class Peer
	{
		const double ConnectTimeout = 3.0;
		const double ConnectResend = 0.5;
		const double KeepAlive = 1.0;
		const double DisconnectTimeout = 10.0;

		IPhotonPeerListener m_listener;
		bool m_bLog;
		Socket m_socket;
		EndPoint m_server;
		string m_appName;
		bool m_bConnected;
		bool m_bDisconnectPending;
		Stopwatch m_connectTimer = new Stopwatch();
		double m_lastSent;
		double m_lastHeard;
		byte[] m_buffer = new byte[65536];

		public Peer(IPhotonPeerListener listener, ConnectionProtocol protocol, bool bLog)
		{
			m_listener = listener;
			m_bLog = bLog;
		}

		public bool IsConnected { get { return m_bConnected; } }

		public bool Connect(string address, string appName)
		{
			IPEndPoint server = ParseAddress(address);
			if (server == null)
				return false;
			Close();
			m_bDisconnectPending = false;
			m_server = server;
			m_appName = appName;
			m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			m_socket.Blocking = false;
			// Binding to loopback means only a server on this machine can be reached, unlike
			// Photon, which connects to remote servers.
			m_socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
			m_connectTimer.Restart();
			Send(new Message { Kind = MessageKind.Connect, Text = appName });
			return true;
		}

		/// <summary>
		/// Sends at once, unlike Photon, which queues operations until Service or
		/// SendOutgoingCommands sends them.
		/// </summary>
		public bool OpCustom(byte opCode, Dictionary<byte, object> parameters)
		{
			if (!m_bConnected)
				return false;
			return Send(new Message { Kind = MessageKind.Operation, Code = opCode, Parameters = parameters });
		}

		public void Disconnect()
		{
			if (m_socket == null)
				return;
			Send(new Message { Kind = MessageKind.Disconnect });
			Close();
			m_bDisconnectPending = true;
		}

		public void Service()
		{
			if (m_bDisconnectPending)
			{
				m_bDisconnectPending = false;
				m_listener.OnStatusChanged(StatusCode.Disconnect);
			}
			Socket socket = m_socket;
			while (socket != null && socket == m_socket)
			{
				Message m = Receive();
				if (m == null)
					break;
				m_lastHeard = m_connectTimer.Elapsed.TotalSeconds;
				if (m_bLog && !(m_bConnected && m.Kind == MessageKind.ConnectAck))
					m_listener.DebugReturn(DebugLevel.INFO, "recv " + m_appName + ": " + m);
				Dispatch(m);
			}
			// not yet connected: resend the connect until the timeout; connected: the same connect keeps the link alive
			if (m_socket != null)
			{
				double elapsed = m_connectTimer.Elapsed.TotalSeconds;
				if (!m_bConnected && elapsed > ConnectTimeout)
				{
					Close();
					m_listener.OnStatusChanged(StatusCode.ExceptionOnConnect);
				}
				else if (m_bConnected && elapsed - m_lastHeard > DisconnectTimeout)
				{
					Close();
					m_listener.OnStatusChanged(StatusCode.TimeoutDisconnect);
				}
				else if (elapsed - m_lastSent > (m_bConnected ? KeepAlive : ConnectResend))
					Send(new Message { Kind = MessageKind.Connect, Text = m_appName });
			}
		}

		void Dispatch(Message m)
		{
			switch (m.Kind)
			{
				case MessageKind.ConnectAck:
					if (!m_bConnected)
					{
						m_bConnected = true;
						m_listener.OnStatusChanged(StatusCode.Connect);
					}
					break;
				case MessageKind.Disconnect:
					Close();
					m_listener.OnStatusChanged(StatusCode.Disconnect);
					break;
				case MessageKind.Response:
					if (m_bConnected)
					{
						OperationResponse response = new OperationResponse();
						response.OperationCode = m.Code;
						response.ReturnCode = m.ReturnCode;
						response.DebugMessage = m.Text;
						response.Parameters = m.Parameters ?? new Dictionary<byte, object>();
						m_listener.OnOperationResponse(response);
					}
					break;
				case MessageKind.Event:
					if (m_bConnected)
					{
						EventData data = new EventData();
						data.Code = m.Code;
						data.Parameters = m.Parameters ?? new Dictionary<byte, object>();
						m_listener.OnEvent(data);
					}
					break;
			}
		}

		Message Receive()
		{
			while (true)
			{
				int size;
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				try
				{
					if (m_socket.Available == 0)
						return null;
					size = m_socket.ReceiveFrom(m_buffer, ref from);
				}
				catch (SocketException)
				{
					return null;
				}
				if (!from.Equals(m_server))
					continue;
				try
				{
					byte[] data = new byte[size];
					Array.Copy(m_buffer, data, size);
					return Protocol.Read(data);
				}
				catch (Exception e)
				{
					m_listener.DebugReturn(DebugLevel.ERROR, "Bad message: " + e.Message);
				}
			}
		}

		/// <summary>
		/// Sends a plain datagram with no acknowledgement or resend, unlike Photon's UDP, which
		/// sequences and resends reliable commands.
		/// </summary>
		bool Send(Message m)
		{
			if (m_bLog && !(m_bConnected && m.Kind == MessageKind.Connect))
				m_listener.DebugReturn(DebugLevel.INFO, "send " + m_appName + ": " + m);
			m_lastSent = m_connectTimer.Elapsed.TotalSeconds;
			try
			{
				m_socket.SendTo(Protocol.Write(m), m_server);
				return true;
			}
			catch (SocketException e)
			{
				m_listener.DebugReturn(DebugLevel.ERROR, "Send failed: " + e.Message);
				return false;
			}
		}

		void Close()
		{
			if (m_socket != null)
				m_socket.Close();
			m_socket = null;
			m_bConnected = false;
		}

		/// <summary>
		/// Accepts only an IPv4 literal or localhost with a port, whereas Photon also resolves host
		/// names.
		/// </summary>
		static IPEndPoint ParseAddress(string address)
		{
			if (string.IsNullOrEmpty(address))
				return null;
			int colon = address.LastIndexOf(':');
			int port;
			if (colon <= 0 || !int.TryParse(address.Substring(colon + 1), out port) || port <= 0 || port > 65535)
				return null;
			string host = address.Substring(0, colon);
			IPAddress ip;
			if (host == "localhost")
				ip = IPAddress.Loopback;
			else if (!IPAddress.TryParse(host, out ip) || ip.AddressFamily != AddressFamily.InterNetwork)
				return null;
			return new IPEndPoint(ip, port);
		}
	}
}
