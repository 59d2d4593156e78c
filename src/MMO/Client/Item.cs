/*
 * Client-side mirror of one server item: id, team, position, rotation, ownership flags and a
 * property bag, plus events fired through the internal Raise methods. RequestMove and
 * RequestLookToPoint send operations back through the owning NetGame. Params converts between
 * Unity vectors and the float arrays, ints, floats and bools carried in operation parameters. When
 * a value has the wrong type it falls back to zero or false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.NetData;

namespace MMO.Client.Unity
{
	public class Item
	{
		private NetGame m_game;

		public int Id { get; private set; }
		public int Team { get; internal set; }
		public Vector3 Position { get; internal set; }
		public float Rotation { get; internal set; }
		public bool IsMine { get; internal set; }
		public bool IsAiUser { get; internal set; }
		public Dictionary<string, object> Property { get; internal set; }
		public object UserData { get; set; }

		public string Name
		{
			get
			{
				object name;
				// A missing or non-string name gives null.
				Property.TryGetValue(ItemPropertiesName.Name, out name);
				return name as string;
			}
		}

		/// <summary>
		/// Current state; it changes only through RaiseStateChanged.
		/// </summary>
		internal EItemStates m_eState = EItemStates.Normal;
		internal List<EventData> m_heldEvents;

		public event Action<Item, ItemMoved> Moved;
		public event Action<Item, Vector3> LookingTo;
		public event Action<EItemStates, EItemStates> StateChanged;
		public event Action<Item> Teleported;
		public event Action<Item, string, object> PropertyChanged;
		public event Action<Item> SetProperty;
		public event Action<Item, bool> VisibilityChanged;
		public event Action<Item, int, int> AddInteractor;
		public event Action<Item, int> RemoveInteractor;
		public event Action<Item> OnDestroy;

		internal Item(NetGame game, int iId)
		{
			m_game = game;
			Id = iId;
			Property = new Dictionary<string, object>();
		}

		public void RequestMove(Vector3 position, Vector3 velocity, bool bMove)
		{
			// Position is updated locally before the request is sent, whether or not the send
			// succeeds.
			Position = position;
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			parameters[ParameterCode.Position] = Params.FromVector(position);
			// Only x and y of the velocity are sent.
			parameters[ParameterCode.Velocity] = new float[] { velocity.x, velocity.y };
			parameters[ParameterCode.Move] = bMove;
			m_game.Send(OperationCode.Move, parameters);
		}

		public void RequestLookToPoint(Vector3 point)
		{
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			parameters[ParameterCode.Point] = Params.FromVector(point);
			m_game.Send(OperationCode.LookTo, parameters);
		}

		protected int GetIntProperty(string strName)
		{
			object value;
			Property.TryGetValue(strName, out value);
			// A missing or non-int property reads as 0.
			return Params.ToInt(value);
		}

		internal void RaiseMoved(ItemMoved moved)
		{
			if (Moved != null)
				Moved(this, moved);
		}

		internal void RaiseLookingTo(Vector3 point)
		{
			if (LookingTo != null)
				LookingTo(this, point);
		}

		internal void RaiseStateChanged(EItemStates eNewState)
		{
			EItemStates eOldState = m_eState;
			m_eState = eNewState;
			// Handlers receive the new state first, then the old one.
			if (StateChanged != null)
				StateChanged(eNewState, eOldState);
		}

		internal void RaiseTeleported()
		{
			if (Teleported != null)
				Teleported(this);
		}

		internal void RaisePropertyChanged(string strName, object value)
		{
			// The value is stored before handlers run, so they can read it from Property. A "team"
			// value that is an int also updates Team.
			Property[strName] = value;
			if (strName == "team" && value is int)
				Team = (int)value;
			if (PropertyChanged != null)
				PropertyChanged(this, strName, value);
		}

		internal void RaiseSetProperty()
		{
			if (SetProperty != null)
				SetProperty(this);
		}

		internal void RaiseVisibilityChanged(bool bVisible)
		{
			if (VisibilityChanged != null)
				VisibilityChanged(this, bVisible);
		}

		internal void RaiseAddInteractor(int iInteractorId, int iInstanceId)
		{
			if (AddInteractor != null)
				AddInteractor(this, iInteractorId, iInstanceId);
		}

		internal void RaiseRemoveInteractor(int iInstanceId)
		{
			if (RemoveInteractor != null)
				RemoveInteractor(this, iInstanceId);
		}

		internal void RaiseOnDestroy()
		{
			if (OnDestroy != null)
				OnDestroy(this);
		}
	}

	internal static class Params
	{
		public static void Log(DebugLevel level, string message)
		{
			// ERROR goes to LogError; every other level goes to Log.
			if (level == DebugLevel.ERROR)
				Debug.LogError(message);
			else
				Debug.Log(message);
		}

		public static float[] FromVector(Vector3 v)
		{
			return new float[] { v.x, v.y, v.z };
		}

		public static Vector3 ToVector(object value)
		{
			float[] a = value as float[];
			// Null, a non-float[] value or fewer than three elements give Vector3.zero; extra
			// elements are ignored.
			if (a == null || a.Length < 3)
				return Vector3.zero;
			return new Vector3(a[0], a[1], a[2]);
		}

		public static int ToInt(object value)
		{
			// Only an exact boxed int counts; any other type, even another numeric one, gives 0.
			return value is int ? (int)value : 0;
		}

		public static float ToFloat(object value)
		{
			return value is float ? (float)value : 0f;
		}

		public static bool ToBool(object value)
		{
			return value is bool && (bool)value;
		}
	}
}
