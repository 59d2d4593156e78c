/*
 * Exposes an avatar item's kill, death and experience counts, each read as an integer from its
 * named property.
 */
namespace MMO.Client.Unity.Items
{
	public class AvatarItem : Item
	{
		internal AvatarItem(NetGame game, int iId)
			: base(game, iId)
		{
		}

		public int KillsStats { get { return GetIntProperty("kills"); } }
		public int DeathStats { get { return GetIntProperty("deaths"); } }
		public int Xp { get { return GetIntProperty("xp"); } }
	}
}
