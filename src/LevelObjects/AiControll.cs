/*
 * Sends move and attack requests for one bot on fixed timers, aimed at the local player. It sends
 * nothing while that player is missing, dead or on the bot's team.
 */
using UnityEngine;
using MMO.Common;
using MMO.Common.Operations;

namespace LevelObjects
{
	//steers a bot at the local player
	public class AiControll
	{
		private const float MOVE_PERIOD = 0.3f;
		private const float ATTACK_PERIOD = 1.5f;
		private const float ATTACK_RANGE = 25f;
		private const float STOP_RANGE = 10f;

		private ForeignPlayer m_bot;
		private float m_fMoveTime;
		private float m_fAttackTime;

		public AiControll(ForeignPlayer bot)
		{
			m_bot = bot;
		}

		public void OnUpdate(float fDt)
		{
			// Timers keep running while no target qualifies, so the first request after one
			// appears goes out at once.
			m_fMoveTime += fDt;
			m_fAttackTime += fDt;

			Player target = Core.Game.Instance.Rules.LocalPlayer;
			if(target == null || target.Item == null || target.State == EItemStates.Dead || target.Item.Team == m_bot.Item.Team)
				return;

			Vector3 vPos = m_bot.Item.Position;
			Vector3 vTarget = target.transform.position;
			float fDist = Vector3.Distance(vPos, vTarget);

			if(m_fMoveTime >= MOVE_PERIOD)
			{
				m_fMoveTime = 0;
				// Beyond 10 units the bot is sent toward the player; within 10 it is sent to its
				// own position and holds.
				Send(Cl2Sv_AiRequest.EAiReqType.ART_Move, vPos, fDist > STOP_RANGE ? vTarget : vPos);
			}

			// At 20 units an attack goes out every 1.5 s; at 25 or more none does.
			if(m_fAttackTime >= ATTACK_PERIOD && fDist < ATTACK_RANGE)
			{
				m_fAttackTime = 0;
				Send(Cl2Sv_AiRequest.EAiReqType.ART_Attack, vPos, vTarget);
			}
		}

		private void Send(Cl2Sv_AiRequest.EAiReqType eType, Vector3 vPos, Vector3 vTarget)
		{
			MMO.Client.Unity.Operations.Cl2Sv_AiRequest.SendRequest(Core.Game.Instance.NetGame, m_bot.Item.Id, eType, vPos, vTarget, null);
		}
	}
}
