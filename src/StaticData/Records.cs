/*
 * Rows of the static tables. StaticDb fills their fields by exact name, and any field a line omits
 * stays null.
 */
namespace StaticData
{
	public class vehicle
	{
		public int? id;
		public string name;
		public int? hardness;
		public int? damage;
		public int? speed;
		public int? attackspeed;
		public int? gold_mult;
	}

	public class bullet
	{
		public int? id;
		public float? life_time;
		public float? speed;
		public int? bullet_type_id;
	}

	public class level
	{
		public int? id;
		public int? xp;
		public string name;
	}

	public class user_vehicle
	{
		public int? vehicle_id;
	}
}
