/*
 * Runs the client side of a game-server session. Connect opens a peer; the Connect status sends
 * EnterWorld with the stored token and vehicle id, and its response creates Avatar and raises
 * WorldEntered. Update must be called every frame: it pumps the peer, whose callbacks route events
 * through OnEvent into Items. A newly created item first collects its later events in
 * m_heldEvents. On the next Update its property handler is raised and those events are replayed in
 * order, so a listener attached during ItemCreated still receives them. Disconnect drops the peer,
 * the avatar and every item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Client.Unity.Items;

namespace MMO.Client.Unity
{
	public class NetGame : IPhotonPeerListener
	{
		/// <summary>
		/// Null whenever no connection is open; Send, Update and Disconnect each check it before
		/// use.
		/// </summary>
		private Peer m_peer;
		/// <summary>
		/// Kept from Connect until the Connect status arrives, then sent with EnterWorld; the
		/// vehicle id is also given to the Avatar.
		/// </summary>
		private string m_strToken;
		private int m_iVehicleId;
		/// <summary>
		/// Items created since the last Update swapped this list out; each keeps its events in
		/// m_heldEvents until that swap comes round.
		/// </summary>
		private List<Item> m_newItems = new List<Item>();

		public Avatar Avatar { get; private set; }
		/// <summary>
		/// Keyed by item id; an ItemCreated for an id already present destroys the old item first,
		/// so an id never maps to two items.
		/// </summary>
		public Dictionary<int, Item> Items { get; private set; }

		public event Action<Item> ItemCreated;
		public event Action<Item> ItemDestroyed;
		public event Action<bool> WorldEntered;

		public NetGame()
		{
			Items = new Dictionary<int, Item>();
		}

		/// <summary>
		/// Drops any previous session first. A false from Peer.Connect leaves m_peer null, so the
		/// game stays disconnected. A true only starts the handshake, whose outcome arrives later
		/// through OnStatusChanged.
		/// </summary>
		public void Connect(string address, string token, int vehicleId)
		{
			Disconnect();
			m_strToken = token;
			m_iVehicleId = vehicleId;
			m_peer = new Peer(this, ConnectionProtocol.Udp, false);
			if (!m_peer.Connect(address, "Game"))
			{
				Debug.LogError("Invalid game server address: " + address);
				m_peer = null;
			}
		}

		public void Update()
		{
			if (m_peer == null)
				return;
			// The swap happens before Service, so items created by events in this call wait until
			// the next Update before their held events are replayed.
			List<Item> ready = m_newItems;
			m_newItems = new List<Item>();
			m_peer.Service();
			// A callback raised during Service can call Disconnect and null the peer, so it is
			// checked again before the replay.
			if (m_peer == null)
				return;
			foreach (Item item in ready)
			{
				List<EventData> held = item.m_heldEvents;
				// DestroyItem nulls the list, so an item destroyed since its creation is skipped
				// here.
				if (held == null)
					continue;
				// With the list detached first, OnEvent now dispatches this item's events at once
				// instead of holding them again.
				item.m_heldEvents = null;
				try
				{
					item.RaiseSetProperty();
				}
				catch (Exception e)
				{
					// A failing property handler is only logged, so the held events still replay.
					Debug.LogError(e.ToString());
				}
				foreach (EventData eventData in held)
				{
					OnEvent(eventData);
				}
			}
		}

		/// <summary>
		/// Works with no peer open. Items are cleared without raising ItemDestroyed or any item's
		/// destroy handler.
		/// </summary>
		public void Disconnect()
		{
			if (m_peer != null)
				m_peer.Disconnect();
			m_peer = null;
			Avatar = null;
			Items.Clear();
			m_newItems.Clear();
		}

		internal bool Send(byte code, Dictionary<byte, object> parameters)
		{
			// False with no peer; otherwise whatever the peer's OpCustom reports.
			return m_peer != null && m_peer.OpCustom(code, parameters);
		}

		public void DebugReturn(DebugLevel level, string message)
		{
			Params.Log(level, message);
		}

		public void OnStatusChanged(StatusCode statusCode)
		{
			Debug.Log("Game server status: " + statusCode);
			// Only Connect and ExceptionOnConnect are acted on; every other status, a later
			// disconnect included, is only logged and leaves Items untouched.
			if (statusCode == StatusCode.Connect)
			{
				Dictionary<byte, object> parameters = new Dictionary<byte, object>();
				parameters[ParameterCode.Token] = m_strToken;
				parameters[ParameterCode.VehicleId] = m_iVehicleId;
				Send(OperationCode.EnterWorld, parameters);
			}
			else if (statusCode == StatusCode.ExceptionOnConnect && WorldEntered != null)
			{
				WorldEntered(false);
			}
		}

		public void OnOperationResponse(OperationResponse response)
		{
			// Only the EnterWorld response is handled. Any nonzero return code counts as failure,
			// and WorldEntered fires with the result either way.
			if (response.OperationCode != OperationCode.EnterWorld)
				return;
			bool bOk = response.ReturnCode == 0;
			if (bOk)
				Avatar = new Avatar(this, Params.ToInt(response[ParameterCode.ItemId]), m_iVehicleId);
			else
				Debug.LogError("Enter world failed: " + response.DebugMessage);
			if (WorldEntered != null)
				WorldEntered(bOk);
		}

		/// <summary>
		/// Every event is looked up by its ItemId. Any event other than ItemCreated is dropped when
		/// its item is unknown, and queued while that item still holds events. ItemCreated always
		/// reaches HandleEvent together with any existing item, so that item can be replaced.
		/// Handler exceptions are logged here, so one bad event does not escape into the peer's
		/// Service loop.
		/// </summary>
		public void OnEvent(EventData eventData)
		{
			Item item;
			Items.TryGetValue(Params.ToInt(eventData[ParameterCode.ItemId]), out item);
			if (eventData.Code != EventCode.ItemCreated)
			{
				if (item == null)
					return;
				if (item.m_heldEvents != null)
				{
					item.m_heldEvents.Add(eventData);
					return;
				}
			}
			try
			{
				HandleEvent(eventData, item);
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}

		private void HandleEvent(EventData e, Item item)
		{
			// Unlisted codes fall through and are ignored. Every case but ItemCreated relies on
			// OnEvent having passed a non-null item.
			switch (e.Code)
			{
				case EventCode.ItemCreated:
					if (item != null)
						DestroyItem(item);
					CreateItem(e);
					break;
				case EventCode.ItemDestroyed:
					DestroyItem(item);
					break;
				case EventCode.ItemMoved:
					// Velocity stays 0,0 unless the event carries at least two floats, x then y.
					ItemMoved moved = new ItemMoved();
					float[] velocity = e[ParameterCode.Velocity] as float[];
					if (velocity != null && velocity.Length >= 2)
					{
						moved.m_fSvVelX = velocity[0];
						moved.m_fSvVelY = velocity[1];
					}
					moved.m_bMove = Params.ToBool(e[ParameterCode.Move]);
					// Position is set before RaiseMoved, so handlers read the new position.
					item.Position = Params.ToVector(e[ParameterCode.Position]);
					item.RaiseMoved(moved);
					break;
				case EventCode.ItemLookTo:
					item.RaiseLookingTo(Params.ToVector(e[ParameterCode.Point]));
					break;
				case EventCode.ItemState:
					// The int is cast straight to the enum: 0 gives Normal (also named Alive) and
					// 1 gives Dead.
					item.RaiseStateChanged((EItemStates)Params.ToInt(e[ParameterCode.State]));
					break;
				case EventCode.ItemTeleported:
					item.Position = Params.ToVector(e[ParameterCode.Position]);
					item.Rotation = Params.ToFloat(e[ParameterCode.Rotation]);
					item.RaiseTeleported();
					break;
				case EventCode.ItemProperty:
					// A name that is not a string arrives as null.
					item.RaisePropertyChanged(e[ParameterCode.Name] as string, e[ParameterCode.Value]);
					break;
				case EventCode.ItemVisibility:
					item.RaiseVisibilityChanged(Params.ToBool(e[ParameterCode.Visible]));
					break;
				case EventCode.InteractorAdded:
					item.RaiseAddInteractor(Params.ToInt(e[ParameterCode.InteractorId]), Params.ToInt(e[ParameterCode.InstanceId]));
					break;
				case EventCode.InteractorRemoved:
					item.RaiseRemoveInteractor(Params.ToInt(e[ParameterCode.InstanceId]));
					break;
			}
		}

		/// <summary>
		/// Item type 1 makes a Bullet; any other value makes an AvatarItem. Event holding starts
		/// here, and the item is registered and queued before ItemCreated fires. Events that arrive
		/// before the next Update are therefore kept for replay.
		/// </summary>
		private void CreateItem(EventData e)
		{
			int iId = Params.ToInt(e[ParameterCode.ItemId]);
			Item item;
			if (Params.ToInt(e[ParameterCode.ItemType]) == 1)
			{
				Bullet bullet = new Bullet(this, iId);
				Item caster;
				// Caster stays null when the caster id is not in Items.
				Items.TryGetValue(Params.ToInt(e[ParameterCode.CasterId]), out caster);
				bullet.Caster = caster;
				StaticData.bullet record;
				// First access to Instance loads the static tables. DbRecord stays null for an
				// unknown bullet id.
				StaticData.StaticDb.Instance.bullet.TryGetValue(Params.ToInt(e[ParameterCode.BulletDbId]), out record);
				bullet.DbRecord = record;
				item = bullet;
			}
			else
			{
				item = new AvatarItem(this, iId);
			}
			item.Position = Params.ToVector(e[ParameterCode.Position]);
			item.Rotation = Params.ToFloat(e[ParameterCode.Rotation]);
			item.Team = Params.ToInt(e[ParameterCode.Team]);
			item.IsMine = Params.ToBool(e[ParameterCode.IsMine]);
			item.IsAiUser = Params.ToBool(e[ParameterCode.IsAi]);
			Dictionary<string, object> properties = e[ParameterCode.Properties] as Dictionary<string, object>;
			// Without a properties dictionary, the Property setter is not called.
			if (properties != null)
				item.Property = properties;
			item.m_heldEvents = new List<EventData>();
			Items[iId] = item;
			m_newItems.Add(item);
			if (ItemCreated != null)
				ItemCreated(item);
		}

		/// <summary>
		/// Nulling held events first makes Update skip the item if it was still pending. The
		/// finally block removes the entry even when a destroy handler throws. It only removes it
		/// while the id still maps to this same item, so a different item under that id is kept.
		/// </summary>
		private void DestroyItem(Item item)
		{
			item.m_heldEvents = null;
			try
			{
				item.RaiseOnDestroy();
				if (ItemDestroyed != null)
					ItemDestroyed(item);
			}
			finally
			{
				Item current;
				if (Items.TryGetValue(item.Id, out current) && current == item)
					Items.Remove(item.Id);
			}
		}
	}
}
