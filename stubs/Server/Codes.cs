// Stand-in for the game's servers (reception, game world, REST): operation, event and parameter numbers, as in src/MMO/Common.
namespace Server
{
	static class Op
	{
		public const byte Login = 1, BuyGolds = 2;
		public const byte EnterWorld = 10, Move = 11, LookTo = 12, Attack = 13, AltAttack = 14, Explosion = 15, AiRequest = 16;
	}

	static class Ev
	{
		public const byte ItemCreated = 1, ItemDestroyed = 2, ItemMoved = 3, ItemLookTo = 4, ItemState = 5, ItemTeleported = 6,
			ItemProperty = 7, ItemVisibility = 8, InteractorAdded = 9, InteractorRemoved = 10;
	}

	static class Key
	{
		public const byte Login = 1, Password = 2, LoginFrom = 6, ProtocolId = 8;
		public const byte LoginType = 10, UserName = 11, Xp = 12, CreateTime = 13, Vehicles = 14, Token = 15, AccountId = 16, Golds = 17;
		public const byte Amount = 20, Success = 23;
		public const byte VehicleId = 30, ItemId = 31, Position = 32, Velocity = 33, MoveFlag = 34, Point = 35, Direction = 36,
			BulletItemId = 37, AiReqType = 38, Target = 39, ItemType = 40, Rotation = 41, Team = 42, IsMine = 43, IsAi = 44,
			Properties = 45, CasterId = 46, BulletDbId = 47, State = 48, Name = 49, Value = 50, Visible = 51,
			InteractorId = 52, InstanceId = 53;
	}
}
