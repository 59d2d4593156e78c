/*
 * Wraps the local avatar's network item by id and sends its attack, alt-attack and explosion
 * requests through NetGame. Only the main attack is rate-limited. Its cooldown comes from the
 * vehicle's attackspeed in StaticDb, using the item's vehicleId property when present over the id
 * given at creation.
 */
using System.Collections.Generic;
using UnityEngine;
using MMO.Common;
using MMO.Client.Unity.Items;

namespace MMO.Client.Unity
{
	public class Avatar
	{
		private NetGame m_game;
		private int m_iItemId;
		private int m_iVehicleId;
		private float m_fNextAttackTime;

		internal Avatar(NetGame game, int iItemId, int iVehicleId)
		{
			m_game = game;
			m_iItemId = iItemId;
			m_iVehicleId = iVehicleId;
		}

		public AvatarItem Item
		{
			get
			{
				MMO.Client.Unity.Item item;
				// Looked up on every access, so it is null once the item is gone from
				// NetGame.Items or is not an AvatarItem.
				m_game.Items.TryGetValue(m_iItemId, out item);
				return item as AvatarItem;
			}
		}

		public bool TryAttack(Vector3 pos, Vector3 dir)
		{
			if (Time.time < m_fNextAttackTime)
				return false;
			// The cooldown starts only when the send succeeds, so a failed send can be retried at
			// once.
			if (!m_game.Send(OperationCode.Attack, ShotParams(pos, dir)))
				return false;
			m_fNextAttackTime = Time.time + AttackCooldown();
			return true;
		}

		public void TryAltAttack(Vector3 pos, Vector3 dir)
		{
			m_game.Send(OperationCode.AltAttack, ShotParams(pos, dir));
		}

		public void TryCreateExplosion(Vector3 pos, int iBulletItemId)
		{
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			parameters[ParameterCode.Position] = Params.FromVector(pos);
			parameters[ParameterCode.BulletItemId] = iBulletItemId;
			m_game.Send(OperationCode.Explosion, parameters);
		}

		private static Dictionary<byte, object> ShotParams(Vector3 pos, Vector3 dir)
		{
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			parameters[ParameterCode.Position] = Params.FromVector(pos);
			parameters[ParameterCode.Direction] = Params.FromVector(dir);
			return parameters;
		}

		private float AttackCooldown()
		{
			int iVehicleId = m_iVehicleId;
			AvatarItem item = Item;
			if (item != null && item.Property.ContainsKey("vehicleId"))
				iVehicleId = Params.ToInt(item.Property["vehicleId"]);
			StaticData.vehicle record;
			if (!StaticData.StaticDb.Instance.vehicle.TryGetValue(iVehicleId, out record) || record.attackspeed == null)
				return 1.5f;
			// attackspeed 0 to 100 maps linearly from 1.5 s down to 0.3 s, so 50 gives 0.9 s. Lerp
			// clamps, so values past 100 stay at 0.3 s, and a missing record or value gives 1.5 s.
			return Mathf.Lerp(1.5f, 0.3f, record.attackspeed.Value / 100.0f);
		}
	}
}
