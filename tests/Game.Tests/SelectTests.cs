/*
 * Exercises the vehicle selection screen. Each test resets, opens the screen through Select and
 * keeps its list and elements. It then presses element buttons and checks the list visuals, the
 * role stats panel and whether the battle start button leaves the scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.G;
using LevelObjects;
using UI;

namespace Game.Tests
{
	public class SelectTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so each test gets its own freshly opened
		/// list.
		/// </summary>
		VehicleList m_list;
		VehicleListElement[] m_els;

		public SelectTests()
		{
			Reset();
			m_list = Select();
			m_els = m_list.m_content.GetComponentsInChildren<VehicleListElement>();
		}

		[Fact]
		public void VehicleList()
		{
			// Only the first of the four elements is active on open, and the indices below rely on
			// that order.
			Assert.Equal(new bool[] { true, false, false, false }, m_els.Select(e => e.IsActive));
			Transform v0 = m_els[0].GetComponentInChildren<TankView>().transform;
			Transform v1 = m_els[1].GetComponentInChildren<TankView>().transform;
			Quaternion r0 = v0.localRotation, r1 = v1.localRotation;
			Wait(0.5f);
			// After half a second only the active element's tank has turned, and it is scaled
			// above 100 while the inactive one stays below 75.
			Assert.True(v0.localRotation != r0 && v1.localRotation == r1);
			Assert.True(v0.localScale.x > 100 && v1.localScale.x < 75);
		}

		[Fact]
		public void TankStats()
		{
			TankRoleParamsView v = m_list.m_root.m_roleParams;
			Assert.Equal("800", v.m_rpHpValue.text);
			Assert.Equal(0.4f, v.m_rpHpFill.fillAmount, 3);
			Assert.False(On(v.m_rpHpValueAdd) || On(v.m_rpHpFillAdd) || On(v.m_rpHpFillSub) || On(v.m_bonusView));
			// Previewing element 2 from the base 800 HP shows 1800 with +1000 in green and a speed
			// change of -45 in red. HP uses the sub fill at 0.6 and speed the add fill at 0.8.
			m_els[2].StartBtn.onClick.Invoke();
			Assert.Equal("1800 +1000 -45", v.m_rpHpValue.text + " " + v.m_rpHpValueAdd.text + " " + v.m_rpSpeedValueAdd.text);
			Assert.True(v.m_rpHpValueAdd.color.Equals(Color.green) && v.m_rpSpeedValueAdd.color.Equals(Color.red));
			Assert.True(On(v.m_rpHpFillSub) && !On(v.m_rpHpFillAdd) && On(v.m_rpSpeedFillAdd) && !On(v.m_rpSpeedFillSub));
			Assert.Equal(0.6f, v.m_rpHpFillSub.fillAmount, 3);
			Assert.Equal(0.8f, v.m_rpSpeedFillAdd.fillAmount, 3);
			Assert.False(On(v.m_bonusView));
			m_els[3].StartBtn.onClick.Invoke();
			Assert.True(On(v.m_bonusView));
			Assert.Equal("x2", v.m_bonusX.text);
		}

		[Fact]
		public void StartBattleWithOwnedTankOnly()
		{
			// Element 2 is not owned, so start keeps the SelectCharacter scene; element 0 reaches
			// Game.
			m_els[2].StartBtn.onClick.Invoke();
			m_list.m_startBtn.onClick.Invoke();
			Wait(0.3f);
			Assert.Equal("SelectCharacter", Application.loadedLevelName);
			m_els[0].StartBtn.onClick.Invoke();
			m_list.m_startBtn.onClick.Invoke();
			In("Game");
		}
	}
}
