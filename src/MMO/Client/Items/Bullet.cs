/*
 * A projectile item linked to the item that fired it and to its static bullet row.
 */
namespace MMO.Client.Unity.Items
{
	public class Bullet : Item
	{
		internal Bullet(NetGame game, int iId)
			: base(game, iId)
		{
		}

		public Item Caster { get; internal set; }
		public StaticData.bullet DbRecord { get; internal set; }
	}
}
