/*
 * Client side of the reception connection: wraps a Peer, tracks connection state, sends operations
 * and matches each response to the request that caused it. Init connects with the settings' server
 * address and the name "Reception". Update must then be called repeatedly so the peer is serviced.
 * SendOperation queues one PendingOperation per request that was sent. OnOperationResponse
 * completes the earliest queued entry with the same operation code: its handler reads the response
 * and its callback runs. OnStatusChanged fails every queued entry when the connection is lost. A
 * successful login fills the account properties and notifies the IRcListener. Instance returns the
 * most recently constructed Rc.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.Operations;
using MMO.Client.Unity.Operations;

namespace MMO.Client.Unity.Reseption
{
	public enum ERcConnectState
	{
		DISCONNECT,
		CONNECTING,
		CONNECTED
	}

	public interface IRcListener
	{
		void OnConnect();
		void OnDisconnect(StatusCode returnCode);
		void OnLogining(int iAccountId, string strToken);
	}

	public class Rc : IPhotonPeerListener
	{
		private class PendingOperation
		{
			public byte m_code;
			public IOperationHandler m_handler;
			public Action<IOperationHandler, EOpRet> m_callback;
		}

		/// <summary>
		/// Each constructor call overwrites this field, so Instance is null until the first Rc is
		/// created and is then the newest one.
		/// </summary>
		private static Rc s_instance;
		public static Rc Instance { get { return s_instance; } }

		private IRcListener m_listener;
		private Core.GameSettings m_settings;
		private Peer m_peer;
		/// <summary>
		/// Requests still waiting for a response, in the order they were sent; responses are
		/// matched to the earliest entry with the same code.
		/// </summary>
		private List<PendingOperation> m_pending = new List<PendingOperation>();

		public ERcConnectState ConnectState { get; private set; }

		public string UserName { get; private set; }
		public int Xp { get; private set; }
		public int AccountCreateSecondsTime { get; private set; }
		public string Token { get; private set; }
		public int AccountId { get; private set; }
		public int Golds { get; private set; }
		public List<StaticData.user_vehicle> Items { get; private set; }

		public Rc(IRcListener listener, Core.GameSettings settings)
		{
			m_listener = listener;
			m_settings = settings;
			Items = new List<StaticData.user_vehicle>();
			ConnectState = ERcConnectState.DISCONNECT;
			s_instance = this;
		}

		/// <summary>
		/// Leftover pending entries are cleared before connecting, without running their callbacks.
		/// A true return only means CONNECTING; CONNECTED is set later by OnStatusChanged.
		/// </summary>
		public bool Init(Peer peer)
		{
			m_peer = peer;
			m_pending.Clear();
			if (!m_peer.Connect(m_settings.ServerAddress, "Reception"))
			{
				Debug.LogError("Invalid server address: " + m_settings.ServerAddress);
				ConnectState = ERcConnectState.DISCONNECT;
				return false;
			}
			ConnectState = ERcConnectState.CONNECTING;
			return true;
		}

		public void Update()
		{
			if (m_peer != null)
				m_peer.Service();
		}

		/// <summary>
		/// Golds is updated from a successful response in OnOperationResponse before the callback
		/// runs, so the callback already sees the new balance.
		/// </summary>
		public void TryBuyMoney(int amount, string orderId, string signature, Action<IOperationHandler, EOpRet> callback)
		{
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			parameters[ParameterCode.Amount] = amount;
			parameters[ParameterCode.OrderId] = orderId;
			parameters[ParameterCode.Signature] = signature;
			SendOperation(OperationCode.BuyGolds, parameters, new Cl2Sv_BuyGolds.Handler(), callback);
		}

		/// <summary>
		/// With no peer, or when OpCustom returns false, the callback runs at once with FAILED and
		/// nothing is queued. Otherwise the entry waits in m_pending until a response with the same
		/// code or a disconnect arrives.
		/// </summary>
		internal void SendOperation(byte code, Dictionary<byte, object> parameters, IOperationHandler handler, Action<IOperationHandler, EOpRet> callback)
		{
			if (m_peer == null || !m_peer.OpCustom(code, parameters))
			{
				if (callback != null)
					callback(handler, EOpRet.FAILED);
				return;
			}
			PendingOperation op = new PendingOperation();
			op.m_code = code;
			op.m_handler = handler;
			op.m_callback = callback;
			m_pending.Add(op);
		}

		public void DebugReturn(DebugLevel level, string message)
		{
			Params.Log(level, message);
		}

		public void OnStatusChanged(StatusCode statusCode)
		{
			if (statusCode == StatusCode.Connect)
			{
				ConnectState = ERcConnectState.CONNECTED;
				m_listener.OnConnect();
				return;
			}
			// Any other status code is ignored; only these three count as a lost connection.
			if (statusCode != StatusCode.Disconnect && statusCode != StatusCode.TimeoutDisconnect && statusCode != StatusCode.ExceptionOnConnect)
				return;
			ConnectState = ERcConnectState.DISCONNECT;
			// The list is copied and cleared before the callbacks run, so a callback that sends a
			// new operation adds it to the emptied list instead of changing the copy being
			// iterated.
			List<PendingOperation> dropped = new List<PendingOperation>(m_pending);
			m_pending.Clear();
			foreach (PendingOperation op in dropped)
			{
				if (op.m_callback != null)
					op.m_callback(op.m_handler, EOpRet.FAILED);
			}
			m_listener.OnDisconnect(statusCode);
		}

		public void OnOperationResponse(OperationResponse response)
		{
			// Account state changes only on return code 0; a BuyGolds reply whose Golds value is
			// not an int leaves Golds as it was.
			if (response.ReturnCode == 0)
			{
				if (response.OperationCode == OperationCode.Login)
					OnLogin(response);
				else if (response.OperationCode == OperationCode.BuyGolds && response[ParameterCode.Golds] is int)
					Golds = (int)response[ParameterCode.Golds];
			}

			// Only the first entry with a matching code is completed. For example, with two
			// BuyGolds requests queued, the first response completes the first request. A response
			// that matches no entry is ignored.
			for (int i = 0; i < m_pending.Count; ++i)
			{
				PendingOperation op = m_pending[i];
				if (op.m_code != response.OperationCode)
					continue;
				m_pending.RemoveAt(i);
				// A handler that also implements IResponseReader reads the response before the
				// callback runs, whatever the return code is.
				IResponseReader reader = op.m_handler as IResponseReader;
				if (reader != null)
					reader.Read(response);
				if (op.m_callback != null)
					op.m_callback(op.m_handler, response.ReturnCode == 0 ? EOpRet.SUCCESS : EOpRet.FAILED);
				break;
			}
		}

		public void OnEvent(EventData eventData)
		{
		}

		private void OnLogin(OperationResponse response)
		{
			// When LoginType is not OK, every account field stays unchanged and the listener is
			// not notified.
			if (Params.ToInt(response[ParameterCode.LoginType]) != (int)ELoginType.OK)
				return;
			UserName = response[ParameterCode.UserName] as string;
			Xp = Params.ToInt(response[ParameterCode.Xp]);
			AccountCreateSecondsTime = Params.ToInt(response[ParameterCode.CreateTime]);
			Token = response[ParameterCode.Token] as string;
			AccountId = Params.ToInt(response[ParameterCode.AccountId]);
			Golds = Params.ToInt(response[ParameterCode.Golds]);
			// Items gets a new list, so a reference taken before this login keeps the old
			// vehicles. Each id in the Vehicles array becomes one user_vehicle with only
			// vehicle_id set.
			Items = new List<StaticData.user_vehicle>();
			int[] vehicles = response[ParameterCode.Vehicles] as int[];
			if (vehicles != null)
			{
				foreach (int iVehicleId in vehicles)
				{
					StaticData.user_vehicle vehicle = new StaticData.user_vehicle();
					vehicle.vehicle_id = iVehicleId;
					Items.Add(vehicle);
				}
			}
			m_listener.OnLogining(AccountId, Token);
		}
	}
}
