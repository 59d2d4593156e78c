/*
 * Holds shared result codes, item states, property names, bullet kinds and movement data.
 */
namespace MMO.Common
{
	public interface IOperationHandler
	{
	}

	public enum EOpRet
	{
		SUCCESS = 0,
		FAILED = 1,
		TIMEOUT = 2
	}

	public enum EItemStates
	{
		Normal = 0,
		/// <summary>
		/// Alias of Normal with value 0, which makes Dead 1.
		/// </summary>
		Alive = Normal,
		Dead
	}

	public static class ItemPropertiesName
	{
		public const string Name = "name";
	}

	public enum BulletTypeEnum
	{
		eBTE_Grenade = 0,
		eBTE_Knife = 1
	}
}

namespace MMO.Common.NetData
{
	public class ItemMoved
	{
		public bool m_bMove;
		public float m_fSvVelX;
		public float m_fSvVelY;
	}
}
