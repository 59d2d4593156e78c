/*
 * UI tests. Each starts from Reset, and most enter a battle. They check the team list, the render
 * quality setting, joystick values from faked mouse and touch input, blinking and rotating level
 * props, and the listener rules of Utils.Event and Utils.PropValue.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Game.Tests.G;
using UI;
using Utils.Joystick;

namespace Game.Tests
{
	public class GameUiTests
	{
		public GameUiTests()
		{
			Reset();
		}

		[Fact]
		public void TeamList()
		{
			Battle();
			TeamListDlg t = C<TeamListDlg>("TeamList");
			InGameTeamListElement mine = t.m_myTeamList.GetComponentInChildren<InGameTeamListElement>();
			Assert.Equal(P.Item.Name, mine.m_name.text);
			Assert.Equal(Bot.Item.Name, t.m_enamyTeamList.GetComponentInChildren<InGameTeamListElement>().m_name.text);
			// A new player shows 0 kills, 0 deaths and the rank "Recruit".
			Assert.Equal("0 0 Recruit", mine.m_kills.text + " " + mine.m_death.text + " " + mine.m_level.text);
			t.Show(false);
			Soon(() => !t.gameObject.activeSelf, 2);
			Assert.True(t.m_group.alpha <= 0.1f);
			t.Show(true);
			Soon(() => t.m_group.alpha == 1, 2);
		}

		[Fact]
		public void RenderQuality()
		{
			// The quality is set before the battle starts, so it is already in effect when the
			// camera is checked.
			PlayerPrefs.SetInt("quality", 2);
			Battle();
			CameraQualityCheck q = Camera.main.GetComponent<CameraQualityCheck>();
			Assert.False(On(q.m_projector));
			PlayerPrefs.SetInt("quality", 1);
			q.UpdateQuality();
			Assert.True(On(q.m_projector));
		}

		/// <summary>
		/// Fakes the mouse and one touch with finger id 3 at the same point, steps one frame and
		/// returns the attack stick's value.
		/// </summary>
		static Vector4 Stick(Vector2 at)
		{
			Input.SetMouse(at, true, false);
			Input.SetTouches(new Touch[] { new Touch { fingerId = 3, position = at } });
			EngineHost.Step();
			return Joystick.GetValue("attack");
		}

		[Fact]
		public void Joysticks()
		{
			Battle();
			Pointer("move", new Vector2(200, 200), true);
			// The mouse is 300 px right of where the press started, which reads as full deflection
			// on x: (1, 0, 0, 0).
			Input.SetMouse(new Vector2(500, 200), true, false);
			EngineHost.Step();
			Assert.True(Joystick.GetValue("move") == new Vector4(1, 0, 0, 0));
			Pointer("move", new Vector2(500, 200), false);
			EngineHost.Step();
			Assert.True(Joystick.GetValue("move") == new Vector4());
			Assert.True(C<Joystick>("move").m_stick.transform.localPosition == Vector3.zero);

			PointerEventData touch = new PointerEventData(null);
			touch.pointerId = 3;
			touch.position = new Vector2(1080, 200);
			C<Joystick>("attack").OnPointerDown(touch);
			// From (1080, 200), moving up 50 px leaves z at 0, while moving up 200 px gives (0, 1,
			// 1, 0).
			Assert.Equal(0f, Stick(new Vector2(1080, 250)).z);
			Assert.True(Stick(new Vector2(1080, 400)) == new Vector4(0, 1, 1, 0));

			JoystickPanel panel = C<JoystickPanel>("movePanel");
			// In tap mode the value is the raw press position, followed by 1 and −1.
			panel.m_bTapControll = true;
			Pointer("movePanel", new Vector2(300, 400), true);
			panel.Update();
			Assert.True(Joystick.GetValue("move") == new Vector4(300, 400, 1, -1));
			// a finger is found by its id, not by its place among the touches
			panel.OnPointerDown(touch);
			Stick(new Vector2(600, 500));
			panel.Update();
			Assert.True(Joystick.GetValue("move") == new Vector4(600, 500, 1, -1));
			panel.m_bTapControll = false;
			// In edit mode, pressing moves the joystick itself, and the new position must survive
			// a reload of the Game level.
			panel.SwitchEditMode();
			Pointer("movePanel", new Vector2(350, 150), true);
			EngineHost.LoadLevelNow("Game");
			EngineHost.Step();
			Assert.True(C<Joystick>("move").transform.localPosition == new Vector3(350, 150, 0));
		}

		[Fact]
		public void BlinkRotationAndListeners()
		{
			Battle();
			GameObject light = C<Utils.AnimationHide>("beacon").m_content.gameObject;
			bool on = light.activeSelf;
			Soon(() => light.activeSelf != on, 1.5f);
			Transform mill = EngineHost.Find("windmill").transform;
			float z = mill.eulerAngles.z;
			Soon(() => mill.eulerAngles.z != z, 1);
			// With its renderer off, the windmill stops turning: its angle is unchanged after 0.2
			// s.
			mill.GetComponent<MeshRenderer>().enabled = false;
			z = mill.eulerAngles.z;
			Wait(0.2f);
			Assert.Equal(z, mill.eulerAngles.z);

			int sum = 0;
			System.Action<int> add = x => sum += x;
			Utils.Event<int> e = new Utils.Event<int>();
			e.AddListener(add);
			e.Invoke(2);
			e.RemoveListener(add);
			e.Invoke(5);
			Utils.PropValue<int> p = new Utils.PropValue<int>();
			p.Value = 10;
			p.AddListener(add, true);
			p.Value = 20;
			p.RemoveListener(add);
			p.Value = 40;
			// Sum: 2 from the event before removal (5 comes after it). The PropValue listener is
			// called at once with 10 because of the true argument, then with 20, and 40 comes
			// after removal. 2 + 10 + 20 = 32.
			Assert.Equal(32, sum);
		}
	}
}
