using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;
using static Game.Tests.G;
using LevelObjects;
using MMO.Common;

namespace Game.Tests
{
	public class BattleTests
	{
		public BattleTests()
		{
			Reset();
			Battle();
		}

		/// <summary>
		/// Unboxes with an int cast, so this throws if "hp" is missing or holds another numeric
		/// type.
		/// </summary>
		static int Hp(ItemView v)
		{
			return (int)v.Item.Property["hp"];
		}

		/// <summary>
		/// Returns the first shell fired by the local tank, or null while none is in the scene.
		/// </summary>
		static Bullet Shell()
		{
			return EngineHost.SceneObjects.Select(o => o.GetComponent<Bullet>()).FirstOrDefault(b => b && b.Item != null && b.Item.IsMine);
		}

		[Fact]
		public void EnterWorld()
		{
			Assert.Same(Core.Game.Instance.NetGame.Avatar.Item, P.Item);
			Assert.Same(P, Core.Game.Instance.Rules.LocalPlayer);
			Assert.True(P.Item.IsMine && !Bot.Item.IsMine);
		}

		[Fact]
		public void LocalTank()
		{
			Assert.True(P.MoveSpeed == 12 && P.HpProgress == 1);
			Transform cam = Camera.main.transform;
			Vector3 f = cam.forward, p0 = P.transform.position, s0 = ServerAvatar();
			// The camera's forward direction, flattened onto the ground and normalized, is the
			// "ahead" used by every check below.
			f = new Vector3(f.x, 0, f.z).normalized;
			Assert.True(Vector3.Dot(f, P.transform.forward) > 0.9f);
			// The done condition is always false, so the stick is held for the full 0.6 s before
			// the distance is checked.
			Stick("move", () => P.transform.position + f, () => false, 0.6f);
			Assert.True(Vector3.Dot(P.transform.position - p0, f) > 3);
			Soon(() => Vector3.Dot(ServerAvatar() - s0, f) > 3, 1);
			Vector3 back = cam.position - P.transform.position;
			// The camera must be more than 5 units behind the tank along f and more than 15 units
			// above it.
			Assert.True(Vector3.Dot(back, f) < -5 && back.y > 15);

			TankView view = P.GetComponentInChildren<TankView>();
			Assert.True(view.m_cannon.Find("laser(Clone)").localScale.z <= 1);
			Vector3 c0 = view.m_cannon.localPosition;
			// This aims backwards, at the point one unit behind, until a shell exists, so the
			// cannon must end up facing against f.
			Assert.True(Stick("attack", () => P.transform.position - f, () => Shell(), 2));
			Assert.True(Vector3.Dot(view.m_cannon.forward, f) < -0.9f);
			Soon(() => (view.m_cannon.localPosition - c0).magnitude > 0.1f, 1);
			// A second attack right after the shot is refused.
			Assert.False(Core.Game.Instance.NetGame.Avatar.TryAttack(c0, f));
			P.TryAltAttack();
			Soon(() => EngineHost.Find("knife(Clone)"), 2);

			// The list is cleared so that the check below sees only calls made during this death.
			UM_AdManager.Calls.Clear();
			Soon(() => P.State == EItemStates.Dead, 20);
			Assert.True(P.HpProgress == 0 && !view.gameObject.activeSelf && EngineHost.Find("tankDeath0(Clone)"));
			Assert.Contains("ShowInterstitialAd", UM_AdManager.Calls);
			Soon(() => P.State == EItemStates.Alive, 6);
			Assert.True(view.gameObject.activeSelf);
			Soon(() => P.HpProgress == 1, 1);

			// every property that comes with the tank applies, not just its team
			P.Item.Property["move_speed"] = 20;
			P.Item.Property["damage_mult"] = 140;
			typeof(MMO.Client.Unity.Item).GetMethod("RaiseSetProperty", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(P.Item, null);
			// Worked example: damage_mult 140 gives a cannon scale of 1.4 on every axis, and
			// move_speed 20 gives MoveSpeed 20.
			Assert.True(P.MoveSpeed == 20 && view.m_cannon.localScale == Vector3.one * 1.4f);
		}

		[Fact]
		public void ForeignTank()
		{
			ForeignPlayer b = Bot;
			UI.ObjectLable label = C<UI.ObjectLable>("ObjectLable(Clone)");
			Assert.True(label.m_name.text == b.Item.Name && label.m_hp.fillAmount == 1);
			Soon(() => label.m_name.color.Equals(Color.red), 1);
			Assert.True(On(b.m_radarTeam1) && !On(b.m_radarTeam2));
			Soon(() => Vector3.Distance(b.transform.position, P.transform.position) < 10.5f);
			Soon(() => Vector3.Angle(b.View.m_cannon.forward, P.transform.position - b.transform.position) < 15);

			Assert.True(FireAtBot(() => label.m_hp.fillAmount < 1, 8));
			Assert.True(FireAtBot(() => !b.gameObject.activeSelf, 45));
			Assert.Equal(0, Hp(b));
			Assert.NotNull(EngineHost.Find("tankDeath" + b.Item.Property["vehicleId"] + "(Clone)"));
			Soon(() => b.gameObject.activeSelf, 6);
			Soon(() => label.m_hp.fillAmount == 1, 1);

			// a tank that is moving as it comes into view starts where the server puts it
			float[] at = new float[] { 300, 0, 300 };
			// These events fake a new tank with id 999 that copies the bot's properties. It
			// appears at (300, 0, 300) and is already moving with velocity (5, 0).
			Core.Game.Instance.NetGame.OnEvent(new EventData { Code = EventCode.ItemCreated, Parameters = new Dictionary<byte, object>
				{ { ParameterCode.ItemId, 999 }, { ParameterCode.Position, at }, { ParameterCode.Properties, new Dictionary<string, object>(b.Item.Property) } } });
			Core.Game.Instance.NetGame.OnEvent(new EventData { Code = EventCode.ItemMoved, Parameters = new Dictionary<byte, object>
				{ { ParameterCode.ItemId, 999 }, { ParameterCode.Position, at }, { ParameterCode.Velocity, new float[] { 5, 0 } }, { ParameterCode.Move, true } } });
			ForeignPlayer c = null;
			Soon(() => (c = EngineHost.SceneObjects.Select(o => o.GetComponent<ForeignPlayer>()).FirstOrDefault(f => f && f.Item.Id == 999)) != null && c.View != null);
			// After one step the tank must still sit within one unit of x = 300, the position the
			// server gave it.
			EngineHost.Step();
			Assert.InRange(c.transform.position.x, 300, 301);
		}

		[Fact]
		public void Bullets()
		{
			int hp = Hp(Bot);
			Bullet shell = null;
			// The assignment inside the condition keeps the shell that was found.
			Assert.True(FireAtBot(() => shell = Shell(), 2));
			Vector3 p0 = shell.transform.position;
			Soon(() => shell.transform.position != p0, 1);
			Assert.True(FireAtBot(() => Hp(Bot) < hp, 6));
			// The shell must be handed back to its pool and hidden, not destroyed.
			Soon(() => !shell.GetComponent<Utils.ObjectInPool>().IsUsed && !shell.gameObject.activeSelf, 3);
			Assert.NotNull(EngineHost.Find("shellExplosion(Clone)"));
			Soon(() => Hp(P) < (int)P.Item.Property["hp.max"], 15);
		}

		[Fact]
		public void Interactors()
		{
			Soon(() => P.State == EItemStates.Dead, 20);
			InteractorView shield = null;
			// The shield appears as a child of P within 6 s after P's death.
			Soon(() => shield = P.GetComponentInChildren<InteractorView>(), 6);
			Assert.True(shield is ShieldInteractorView && shield.InteractorId == 0);
			Soon(() => EngineHost.Find("shieldEffect(Clone)"), 1);
			Soon(() => shield == null, 5);
		}

		[Fact]
		public void DestructibleScenery()
		{
			DestructibleEnv[] envs = new string[] { "walker", "tree", "stone", "waterTower", "trash" }.Select(n => C<DestructibleEnv>(n)).ToArray();
			Soon(() => envs.All(e => e.gameObject.activeSelf), 1);
			Assert.True(envs[0].CellPosX == 51 && envs[0].CellPosY == 52);
			Vector3 walk = envs[0].transform.position, stone = envs[2].transform.position;
			// Uses envs[0], the walker.
			Soon(() => envs[0].transform.position != walk, 7.5f);	// a turn (up to 4 s) and a random pause (up to 3 s)
			Assert.True(stone == envs[2].transform.position);
			// envs[4] is "trash". Driving into it must destroy it; the engine's null check turns
			// true once it is gone.
			Assert.True(Stick("move", () => envs[4].transform.position, () => envs[4] == null, 20));
			Assert.NotNull(EngineHost.Find("envDeath(Clone)"));
		}

		[Fact]
		public void Radar()
		{
			MeshRenderer blink = Bot.m_radarTeam1.GetComponent<MeshRenderer>();
			Soon(() => !blink.enabled, 2);
			Vector3 zone = new Vector3(540, 0, 540);
			// Inside the zone around (540, 0, 540), both radar icons of the bot are hidden.
			Assert.True(Stick("move", () => zone, () => !On(Bot.m_radarTeam1) && !On(Bot.m_radarTeam2), 25));
			// out of the zone again, the icon goes on blinking
			Assert.True(Stick("move", () => new Vector3(500, 0, 500), () => On(Bot.m_radarTeam1), 25));
			bool shown = blink.enabled;
			Soon(() => blink.enabled != shown, 6);
		}

		[Fact]
		public void LightingArea()
		{
			Vector3 near = new Vector3(500, 0, 528);
			// Tinted means the ambient ground blue is within 0.01 of 0.6.
			System.Func<bool> tinted = () => Mathf.Abs(RenderSettings.ambientGroundColor.b - 0.6f) < 0.01f;
			Assert.True(Stick("move", () => near, tinted, 20));
			// switched off, the area gives the light back; on again, it tints it again
			LevelObjects.LightingArea area = C<LevelObjects.LightingArea>("lightingArea");
			area.enabled = false;
			// Disabling the area restores white at once, without a step.
			Assert.Equal(Color.white, RenderSettings.ambientGroundColor);
			area.enabled = true;
			Soon(tinted, 4);
		}
	}
}
