/*
 * Checks utility code: Factory prefab instancing and its effect pool, ObjectsPool reuse of
 * released objects, and Raycast with ignore lists restoring layers. It also covers StaticDb and
 * Game fallbacks, and a Win32.HiPerfTimer reached by reflection.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;
using static Game.Tests.G;
using LevelObjects;
using Utils;

namespace Game.Tests
{
	public class UtilTests
	{
		public UtilTests()
		{
			Reset();
		}

		[Fact]
		public void Factory()
		{
			LevelObjects.Factory f = LevelObjects.Factory.Instance;
			Transform parent = new GameObject().transform;
			// Tank index 9 yields the Tank0 prefab, and interactor type 7 yields null.
			Assert.Equal("Tank0(Clone)", f.InstanceTankView(9, parent).name);
			Assert.Equal("Tank2(Clone)", f.InstanceTankView(2, parent).name);
			Assert.Null(f.InstanceInteractor(7, 1, parent));
			InteractorView iv = f.InstanceInteractor(0, 5, parent);
			Assert.True(iv.InstanceId == 5 && iv.transform.parent == parent);
			Transform knife = f.InstanceBullet(1, Vector3.zero, Quaternion.identity);
			Assert.Equal("knife(Clone)", knife.name);
			Transform fx = f.m_interactors[0].m_effect;
			// A spawn at x 79 succeeds and one at x 81 returns null, so a cutoff lies between
			// them.
			Assert.NotNull(f.SpawnEffect(fx, new Vector3(79, 0, 0), Quaternion.identity, 0));
			Assert.Null(f.SpawnEffect(fx, new Vector3(81, 0, 0), Quaternion.identity, 0));
			Assert.Same(f.m_weaponSprites[1], f.GetWeaponSprite(1));
			Assert.Contains("Count:1", Log(f.DumpPoolInfo));
			// Pooled objects are destroyed on Cleanup, but the knife compares null only after the
			// engine steps.
			f.Cleanup();
			EngineHost.Step();
			Assert.True(knife == null);
			Assert.NotNull(f.InstanceObject("ForeignPlayer", Vector3.zero, Quaternion.identity).GetComponent<ForeignPlayer>());
		}

		[Fact]
		public void PoolReusesReleasedObjects()
		{
			ObjectsPool pool = new ObjectsPool(null);
			ObjectInPool fx = LevelObjects.Factory.Instance.m_interactors[0].m_effect.GetComponent<ObjectInPool>();
			ObjectInPool a = pool.Instantiate(fx, Vector3.zero, Quaternion.identity);
			// Object a is released after 0.2 seconds, so b must be a new object. Once a is
			// inactive, the next Instantiate reuses it, reactivates it and moves it to the new
			// position.
			a.SetNoUse(0.2f);
			ObjectInPool b = pool.Instantiate(fx, Vector3.one, Quaternion.identity);
			Assert.True(a != b && pool.ObjectsUsed == 2);
			Soon(() => !a.IsUsed && !a.gameObject.activeSelf, 1);
			Assert.Same(a, pool.Instantiate(fx, Vector3.up, Quaternion.identity));
			Assert.True(a.gameObject.activeSelf && a.transform.position == Vector3.up);
			pool.Cleanup();
			EngineHost.Step();
			Assert.True(a == null && b == null);
		}

		/// <summary>
		/// Builds a collider box at the given z on the given layer, for the raycast tests.
		/// </summary>
		static GameObject Box(float z, int layer)
		{
			GameObject go = new GameObject();
			go.AddComponent<BoxCollider>();
			go.transform.position = new Vector3(0, 0, z);
			go.layer = layer;
			return go;
		}

		[Fact]
		public void RaycastIgnoresGivenObjects()
		{
			GameObject a = Box(5, 3), b = Box(10, 0), child = Box(5, 4);
			child.transform.parent = a.transform;
			RaycastHit hit;
			// Ignoring a skips both a and its child at z 5 and hits b at z 10. Afterwards both
			// keep their original layers.
			Assert.True(Raycast.Cast(Vector3.zero, Vector3.forward * 20, out hit, a.transform));
			Assert.Same(b, hit.collider.gameObject);
			Assert.True(a.layer == 3 && child.layer == 4);
			// a child listed after its parent keeps its own layer too
			Raycast.Cast(Vector3.zero, Vector3.forward * 20, out hit, new Transform[] { a.transform, child.transform });
			Assert.True(a.layer == 3 && child.layer == 4);
			// With a and b both ignored, nothing along the 20-unit ray is hit.
			Assert.False(Raycast.Cast(Vector3.zero, Vector3.forward * 20, out hit, new Transform[] { a.transform, b.transform }));
		}

		[Fact]
		public void StaticDataFallbacks()
		{
			Core.Game g = Core.Game.Instance;
			Assert.Equal("", g.LocalizeString(null));
			Assert.Equal("Bot7", g.LocalizeString("Bot7"));
			// XP 99 maps to Recruit, 100 to Private and 100000 to Captain.
			Assert.Equal("Recruit Private Captain", g.Xp2LevelName(99) + " " + g.Xp2LevelName(100) + " " + g.Xp2LevelName(100000));
			Assert.Null(StaticData.StaticDb.Instance.vehicle[0].gold_mult);
		}

		[Fact]
		public void HiPerfTimer()
		{
			// The type is looked up in Player's assembly and built with its nonpublic constructor.
			// The sleep after Stop must not count, so a duration between 0.19 and 0.5 covers only
			// the 200 ms run.
			Type t = typeof(Player).Assembly.GetType("Win32.HiPerfTimer");
			object timer = Activator.CreateInstance(t, true);
			t.GetMethod("Start").Invoke(timer, null);
			Thread.Sleep(200);
			t.GetMethod("Stop").Invoke(timer, null);
			Thread.Sleep(400);
			Assert.InRange((double)t.GetProperty("Duration").GetValue(timer), 0.19, 0.5);
		}
	}
}
