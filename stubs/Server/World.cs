// Stand-in for the game's servers (reception, game world, REST): the game world app (avatars, bots, bullets).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Server
{
	class Item
	{
		public int m_id, m_type, m_team, m_casterId = -1, m_bulletDbId, m_vehicleId, m_shield;
		public bool m_bAi, m_bDead, m_bMove, m_bTarget;
		public float m_x, m_y = 0.25f, m_z, m_rot, m_vx, m_vz, m_tx, m_tz, m_timer, m_shieldTimer, m_nextSend, m_nextShot;
		public Session m_owner;
		public Item m_master;
		public Dictionary<string, object> m_props = new Dictionary<string, object>();

		public int Prop(string name)
		{
			return (int)m_props[name];
		}
	}

	class World
	{
		const float VIEW = 120, BLAST = 4, RESPAWN = 3, SHIELD = 3;

		ServerApp m_app;
		Dictionary<int, Item> m_items = new Dictionary<int, Item>();
		Dictionary<string, Dictionary<string, string>> m_db = new Dictionary<string, Dictionary<string, string>>();
		List<int> m_vehicleIds = new List<int>();
		int m_nextId = 1, m_nextInstance = 1, m_bots;
		Random m_rnd = new Random();

		public World(ServerApp app)
		{
			m_app = app;
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", "StaticDb.txt");
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if (words.Length < 2 || words[0].StartsWith("#"))
						continue;
					Dictionary<string, string> rec = new Dictionary<string, string>();
					foreach (string word in words)
					{
						int eq = word.IndexOf('=');
						if (eq > 0)
							rec[word.Substring(0, eq)] = word.Substring(eq + 1);
					}
					int id;
					if (rec.ContainsKey("id") && int.TryParse(rec["id"], out id))
					{
						m_db[words[0] + " " + id] = rec;
						if (words[0] == "vehicle")
							m_vehicleIds.Add(id);
					}
				}
			}
			if (m_vehicleIds.Count == 0)
				m_vehicleIds.Add(0);
		}

		float Db(string table, int id, string field, float def)
		{
			Dictionary<string, string> rec;
			string value;
			float f;
			if (m_db.TryGetValue(table + " " + id, out rec) && rec.TryGetValue(field, out value)
				&& float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return f;
			return def;
		}

		public void Handle(Session s, byte code, Dictionary<byte, object> p)
		{
			Item av = s.m_avatar;
			if (code == Op.EnterWorld)
			{
				Enter(s, p);
				return;
			}
			if (code == Op.Move || code == Op.LookTo)
			{
				if (av == null || av.m_bDead)
					return;
				if (code == Op.LookTo)
				{
					ToAll(av, Ev.ItemLookTo, Params(av, Key.Point, Vec(p, Key.Point)), s);
					return;
				}
				float[] pos = Vec(p, Key.Position);
				float[] vel = p.ContainsKey(Key.Velocity) ? (float[])p[Key.Velocity] : new float[2];
				SetPos(av, pos[0], pos[2]);
				av.m_vx = vel[0];
				av.m_vz = vel[1];
				av.m_bMove = p.ContainsKey(Key.MoveFlag) && (bool)p[Key.MoveFlag];
				SendMoved(av, s);
				return;
			}
			if (av == null)
			{
				m_app.Answer(s, code, 1, null);
				return;
			}
			if ((code == Op.Attack || code == Op.AltAttack) && !av.m_bDead)
				Fire(av, Vec(p, Key.Position), Vec(p, Key.Direction), code == Op.Attack ? 0 : 1);
			else if (code == Op.Explosion)
			{
				Item bullet = Find(p, Key.BulletItemId);
				if (bullet != null && bullet.m_type == 1 && bullet.m_owner == s)
					Explode(bullet, Vec(p, Key.Position));
			}
			else if (code == Op.AiRequest)
			{
				Item it = Find(p, Key.ItemId);
				int type = p.ContainsKey(Key.AiReqType) ? (int)p[Key.AiReqType] : -1;
				float[] pos = Vec(p, Key.Position);
				float[] target = p.ContainsKey(Key.Target) ? Vec(p, Key.Target) : pos;
				if (it != null && type == 2 && it.m_type == 1 && it.m_owner == null)
					Explode(it, pos);
				else if (it != null && it.m_bAi && !it.m_bDead && type == 0)
				{
					it.m_tx = target[0];
					it.m_tz = target[2];
					it.m_bTarget = true;
					it.m_nextSend = 0;
				}
				else if (it != null && it.m_bAi && !it.m_bDead && type == 1 && m_app.Now >= it.m_nextShot)
				{
					float[] dir = new float[] { target[0] - it.m_x, 0, target[2] - it.m_z };
					float d = Math.Max(0.01f, (float)Math.Sqrt(dir[0] * dir[0] + dir[2] * dir[2]));
					it.m_nextShot = m_app.Now + 1;
					ToAll(it, Ev.ItemLookTo, Params(it, Key.Point, target), null);
					Fire(it, new float[] { it.m_x + dir[0] / d * 1.5f, 1, it.m_z + dir[2] / d * 1.5f }, dir, 0);
				}
			}
			m_app.Answer(s, code, 0, null);
		}

		void Enter(Session s, Dictionary<byte, object> p)
		{
			Account a = m_app.Reception.FindToken(p.ContainsKey(Key.Token) ? p[Key.Token] as string : null);
			if (a == null)
			{
				m_app.Answer(s, Op.EnterWorld, 1, null);
				return;
			}
			if (s.m_avatar != null)
			{
				m_app.Answer(s, Op.EnterWorld, 0, Params(s.m_avatar, Key.ItemId, s.m_avatar.m_id));
				return;
			}
			int veh = p.ContainsKey(Key.VehicleId) ? (int)p[Key.VehicleId] : 0;
			Item av = NewAvatar(a.m_name, veh, 1, a.m_xp, s);
			Item bot = NewAvatar("Bot" + (++m_bots), m_vehicleIds[m_rnd.Next(m_vehicleIds.Count)], 2, 0, null);
			bot.m_master = av;
			Spawn(av);
			Spawn(bot);
			s.m_avatar = av;
			s.m_bot = bot;
			Console.WriteLine("Enter " + a.m_name + " vehicle " + veh + ": item " + av.m_id + ", bot " + bot.m_id);
			m_app.Answer(s, Op.EnterWorld, 0, Params(av, Key.ItemId, av.m_id));
			Show(s, av);
			foreach (Item it in m_items.Values)
			{
				if (it.m_type == 0 && it != av)
					Show(s, it);
			}
			foreach (Session o in m_app.Sessions)
			{
				if (o != s && o.m_avatar != null)
				{
					Show(o, av);
					Show(o, bot);
				}
			}
		}

		public void Leave(Session s)
		{
			if (s.m_avatar == null)
				return;
			Console.WriteLine("Leave " + s.m_avatar.m_props["name"]);
			Remove(s.m_avatar);
			Remove(s.m_bot);
			s.m_avatar = null;
		}

		Item NewAvatar(string name, int veh, int team, int xp, Session owner)
		{
			Item it = NewItem(0, team, owner);
			int hp = (int)Db("vehicle", veh, "hardness", 1000);
			it.m_bAi = owner == null;
			it.m_vehicleId = veh;
			it.m_props["name"] = name;
			it.m_props["vehicleId"] = veh;
			it.m_props["team"] = team;
			it.m_props["hp"] = hp;
			it.m_props["hp.max"] = hp;
			it.m_props["move_speed"] = (int)(7 + 7 * Db("vehicle", veh, "speed", 50) / 100);
			it.m_props["damage_mult"] = 100;
			it.m_props["kills"] = 0;
			it.m_props["deaths"] = 0;
			it.m_props["xp"] = xp;
			return it;
		}

		Item NewItem(int type, int team, Session owner)
		{
			Item it = new Item();
			it.m_id = m_nextId++;
			it.m_type = type;
			it.m_team = team;
			it.m_owner = owner;
			m_items[it.m_id] = it;
			return it;
		}

		void Spawn(Item it)
		{
			double angle = m_rnd.NextDouble() * Math.PI * 2;
			if (it.m_master != null && m_items.ContainsKey(it.m_master.m_id))
				SetPos(it, it.m_master.m_x + 12 * (float)Math.Cos(angle), it.m_master.m_z + 12 * (float)Math.Sin(angle));
			else
				SetPos(it, 500 + m_rnd.Next(-20, 21), 500 + m_rnd.Next(-20, 21));
			it.m_rot = (float)angle;
			it.m_bMove = false;
			it.m_bTarget = false;
		}

		void SetPos(Item it, float x, float z)
		{
			it.m_x = Math.Clamp(x, 0, 1000);
			it.m_z = Math.Clamp(z, 0, 1000);
		}

		void Fire(Item caster, float[] pos, float[] dir, int dbId)
		{
			Item b = NewItem(1, caster.m_team, caster.m_owner);
			b.m_x = pos[0];
			b.m_y = pos[1];
			b.m_z = pos[2];
			b.m_rot = (float)Math.Atan2(dir[0], dir[2]);
			b.m_casterId = caster.m_id;
			b.m_bulletDbId = dbId;
			b.m_timer = m_app.Now + Db("bullet", dbId, "life_time", 2) + 1;
			foreach (Session s in m_app.Sessions)
			{
				if (s.m_avatar != null && (s == b.m_owner || Sees(s, b)))
					Show(s, b);
			}
		}

		void Explode(Item bullet, float[] pos)
		{
			Item caster;
			m_items.TryGetValue(bullet.m_casterId, out caster);
			Remove(bullet);
			int damage = 3 * (int)Db("vehicle", caster != null ? caster.m_vehicleId : 0, "damage", 100);
			foreach (Item it in m_items.Values)
			{
				float dx = it.m_x - pos[0], dz = it.m_z - pos[2];
				if (it.m_type != 0 || it.m_bDead || it.m_shield != 0 || it == caster || dx * dx + dz * dz > BLAST * BLAST)
					continue;
				int hp = Math.Max(0, it.Prop("hp") - damage);
				SetProp(it, "hp", hp);
				if (hp > 0)
					continue;
				it.m_bDead = true;
				it.m_bMove = false;
				it.m_bTarget = false;
				it.m_timer = m_app.Now + RESPAWN;
				ToAll(it, Ev.ItemState, Params(it, Key.State, 1), null);
				if (caster != null)
					SetProp(caster, "kills", caster.Prop("kills") + 1);
				SetProp(it, "deaths", it.Prop("deaths") + 1);
				Console.WriteLine("Death " + it.m_props["name"] + ", killed by " + (caster != null ? caster.m_props["name"] : "?"));
			}
		}

		void Respawn(Item it)
		{
			it.m_bDead = false;
			Spawn(it);
			Dictionary<byte, object> p = Params(it, Key.Position, Pos(it));
			p[Key.Rotation] = it.m_rot;
			ToAll(it, Ev.ItemTeleported, p, null);
			SetProp(it, "hp", it.Prop("hp.max"));
			ToAll(it, Ev.ItemState, Params(it, Key.State, 0), null);
			it.m_shield = m_nextInstance++;
			it.m_shieldTimer = m_app.Now + SHIELD;
			p = Params(it, Key.InteractorId, 0);
			p[Key.InstanceId] = it.m_shield;
			ToAll(it, Ev.InteractorAdded, p, null);
		}

		public void Tick(float now, float dt)
		{
			foreach (Item it in new List<Item>(m_items.Values))
			{
				if (it.m_type == 1 && now >= it.m_timer)
					Remove(it);
				if (it.m_type == 1)
					continue;
				if (it.m_shield != 0 && (now >= it.m_shieldTimer || it.m_bDead))
				{
					ToAll(it, Ev.InteractorRemoved, Params(it, Key.InstanceId, it.m_shield), null);
					it.m_shield = 0;
				}
				if (it.m_bDead)
				{
					if (now >= it.m_timer)
						Respawn(it);
					continue;
				}
				if (it.m_bTarget)
				{
					float dx = it.m_tx - it.m_x, dz = it.m_tz - it.m_z;
					float d = (float)Math.Sqrt(dx * dx + dz * dz);
					float speed = it.Prop("move_speed");
					it.m_bMove = d > 0.5f;
					it.m_bTarget = it.m_bMove;
					it.m_vx = it.m_bMove ? dx / d * speed : 0;
					it.m_vz = it.m_bMove ? dz / d * speed : 0;
					if (it.m_bMove)
						SetPos(it, it.m_x + dx / d * Math.Min(d, speed * dt), it.m_z + dz / d * Math.Min(d, speed * dt));
					if (now >= it.m_nextSend || !it.m_bMove)
					{
						it.m_nextSend = now + 0.25f;
						SendMoved(it, null);
					}
				}
				else if (it.m_bMove)
					SetPos(it, it.m_x + it.m_vx * dt, it.m_z + it.m_vz * dt);
			}
			foreach (Session s in m_app.Sessions)
			{
				foreach (Item it in m_items.Values)
				{
					bool bKnown;
					if (it.m_type == 0 && s.m_known.TryGetValue(it.m_id, out bKnown) && bKnown != Sees(s, it))
					{
						s.m_known[it.m_id] = !bKnown;
						m_app.SendEvent(s, Ev.ItemVisibility, Params(it, Key.Visible, !bKnown));
					}
				}
			}
		}

		bool Sees(Session s, Item it)
		{
			if (s.m_avatar == null || s.m_avatar == it)
				return true;
			float dx = it.m_x - s.m_avatar.m_x, dz = it.m_z - s.m_avatar.m_z;
			return dx * dx + dz * dz <= VIEW * VIEW;
		}

		void Show(Session s, Item it)
		{
			bool bVisible = it.m_type != 0 || Sees(s, it);
			s.m_known[it.m_id] = bVisible;
			Dictionary<byte, object> p = Params(it, Key.ItemType, it.m_type);
			p[Key.Position] = Pos(it);
			p[Key.Rotation] = it.m_rot;
			p[Key.Team] = it.m_team;
			p[Key.IsMine] = it.m_owner == s;
			p[Key.IsAi] = it.m_bAi;
			p[Key.Properties] = new Dictionary<string, object>(it.m_props);
			p[Key.CasterId] = it.m_casterId;
			p[Key.BulletDbId] = it.m_bulletDbId;
			m_app.SendEvent(s, Ev.ItemCreated, p);
			if (!bVisible)
				m_app.SendEvent(s, Ev.ItemVisibility, Params(it, Key.Visible, false));
			if (it.m_bDead)
				m_app.SendEvent(s, Ev.ItemState, Params(it, Key.State, 1));
		}

		void Remove(Item it)
		{
			m_items.Remove(it.m_id);
			foreach (Session s in m_app.Sessions)
			{
				if (s.m_known.Remove(it.m_id))
					m_app.SendEvent(s, Ev.ItemDestroyed, Params(it, Key.ItemId, it.m_id));
			}
		}

		void SetProp(Item it, string name, int value)
		{
			it.m_props[name] = value;
			Dictionary<byte, object> p = Params(it, Key.Name, name);
			p[Key.Value] = value;
			ToAll(it, Ev.ItemProperty, p, null);
		}

		void SendMoved(Item it, Session except)
		{
			Dictionary<byte, object> p = Params(it, Key.Position, Pos(it));
			p[Key.Velocity] = new float[] { it.m_vx, it.m_vz };
			p[Key.MoveFlag] = it.m_bMove;
			ToAll(it, Ev.ItemMoved, p, except);
		}

		void ToAll(Item it, byte code, Dictionary<byte, object> p, Session except)
		{
			foreach (Session s in m_app.Sessions)
			{
				if (s != except && s.m_known.ContainsKey(it.m_id))
					m_app.SendEvent(s, code, p);
			}
		}

		Item Find(Dictionary<byte, object> p, byte key)
		{
			Item it = null;
			if (p.ContainsKey(key) && p[key] is int)
				m_items.TryGetValue((int)p[key], out it);
			return it;
		}

		static Dictionary<byte, object> Params(Item it, byte key, object value)
		{
			Dictionary<byte, object> p = new Dictionary<byte, object>();
			p[Key.ItemId] = it.m_id;
			p[key] = value;
			return p;
		}

		static float[] Pos(Item it)
		{
			return new float[] { it.m_x, it.m_y, it.m_z };
		}

		static float[] Vec(Dictionary<byte, object> p, byte key)
		{
			float[] v = p.ContainsKey(key) ? p[key] as float[] : null;
			return v != null && v.Length >= 3 ? v : new float[3];
		}
	}
}
