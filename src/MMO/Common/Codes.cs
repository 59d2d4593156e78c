/*
 * Byte codes that both ends of the connection must agree on. They key requests, events and the
 * parameter dictionaries inside both. OperationCode, ParameterCode and EventCode are separate
 * spaces, so one number can mean different things in each. Within a class every value is unique,
 * and changing one breaks the match with the other side.
 */
namespace MMO.Common
{
	/// <summary>
	/// Sent as a request's operation code and echoed in its response; NetGame handles only the
	/// EnterWorld response.
	/// </summary>
	public static class OperationCode
	{
		public const byte Login = 1;
		public const byte BuyGolds = 2;
		public const byte EnterWorld = 10;
		public const byte Move = 11;
		public const byte LookTo = 12;
		public const byte Attack = 13;
		public const byte AltAttack = 14;
		public const byte Explosion = 15;
		public const byte AiRequest = 16;
	}

	/// <summary>
	/// Keys of the parameter dictionaries, unique so that one dictionary can carry many of them.
	/// </summary>
	public static class ParameterCode
	{
		public const byte Login = 1;
		public const byte Password = 2;
		public const byte Email = 3;
		public const byte DeviceId = 4;
		public const byte DeviceInfo = 5;
		public const byte LoginFrom = 6;
		public const byte RegisterIfNew = 7;
		public const byte ProtocolId = 8;
		public const byte LoginType = 10;
		public const byte UserName = 11;
		public const byte Xp = 12;
		public const byte CreateTime = 13;
		public const byte Vehicles = 14;
		public const byte Token = 15;
		public const byte AccountId = 16;
		public const byte Golds = 17;
		public const byte Amount = 20;
		public const byte OrderId = 21;
		public const byte Signature = 22;
		public const byte Success = 23;
		public const byte VehicleId = 30;
		/// <summary>
		/// Used in requests and in every item event, where OnEvent looks up the item by it.
		/// </summary>
		public const byte ItemId = 31;
		/// <summary>
		/// Read with Params.ToVector in events and written with Params.FromVector in AI requests.
		/// </summary>
		public const byte Position = 32;
		public const byte Velocity = 33;
		public const byte Move = 34;
		public const byte Point = 35;
		public const byte Direction = 36;
		public const byte BulletItemId = 37;
		public const byte AiReqType = 38;
		public const byte Target = 39;
		/// <summary>
		/// Value 1 makes NetGame create a Bullet, and any other value an AvatarItem.
		/// </summary>
		public const byte ItemType = 40;
		public const byte Rotation = 41;
		public const byte Team = 42;
		public const byte IsMine = 43;
		public const byte IsAi = 44;
		public const byte Properties = 45;
		public const byte CasterId = 46;
		public const byte BulletDbId = 47;
		public const byte State = 48;
		public const byte Name = 49;
		public const byte Value = 50;
		public const byte Visible = 51;
		public const byte InteractorId = 52;
		public const byte InstanceId = 53;
	}

	/// <summary>
	/// NetGame.HandleEvent has a case for each of these ten codes and ignores any other.
	/// </summary>
	public static class EventCode
	{
		/// <summary>
		/// Also replaces an existing item that has the same id.
		/// </summary>
		public const byte ItemCreated = 1;
		public const byte ItemDestroyed = 2;
		public const byte ItemMoved = 3;
		public const byte ItemLookTo = 4;
		public const byte ItemState = 5;
		public const byte ItemTeleported = 6;
		public const byte ItemProperty = 7;
		public const byte ItemVisibility = 8;
		public const byte InteractorAdded = 9;
		public const byte InteractorRemoved = 10;
	}
}
