// Host program: does what the Unity player does for this game — builds the scenes and the Resources asset in code.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using LevelObjects;
using UI;
using Utils;
using Utils.Joystick;

namespace Host
{
	/// <summary>
	/// Builds each level's objects and the "ObjectsFactory" asset entirely in code. The builders
	/// are registered with EngineHost under the names used to load them.
	/// </summary>
	public static class Scenes
	{
		// the local tank's layer: its laser sight does not trace it; bullets hit it. Scenery triggers are on 2 (Ignore Raycast).
		public const int PlayerLayer = 8;

		public static void Register()
		{
			EngineHost.RegisterLevel("Start", BuildStart);
			EngineHost.RegisterLevel("SelectCharacter", BuildSelectCharacter);
			EngineHost.RegisterLevel("Game", BuildGame);
			EngineHost.RegisterResource("ObjectsFactory", BuildFactory);
		}

		/// <summary>
		/// SetParent does not keep the world position, so pos is local to the parent, or world when
		/// there is none.
		/// </summary>
		static GameObject Obj(string name, Transform parent, Vector3 pos)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			go.transform.localPosition = pos;
			return go;
		}

		/// <summary>
		/// The object is created with a RectTransform from the start, so UI components can be added
		/// straight away.
		/// </summary>
		static GameObject Ui(string name, Transform parent)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			return go;
		}

		static T Ui<T>(string name, Transform parent) where T : Component
		{
			return Ui(name, parent).AddComponent<T>();
		}

		/// <summary>
		/// Visibility is fixed at build time; the host's show command skips inactive panels
		/// together with their children.
		/// </summary>
		static Transform Panel(string name, Transform parent, bool bActive)
		{
			GameObject go = Ui(name, parent);
			go.SetActive(bActive);
			return go.transform;
		}

		/// <summary>
		/// Flags the object as a prefab with EngineHost and returns the same component, so it can
		/// wrap an assignment inline.
		/// </summary>
		static T Prefab<T>(T c) where T : Component
		{
			EngineHost.MarkPrefab(c.gameObject);
			return c;
		}

		// every public component field still empty gets a child named like the field without m_
		static void Fill(Component c)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				// Comparing as Object applies Unity's null check, so a destroyed component also
				// counts as empty. Fields assigned beforehand are left alone, which is why the
				// builders set explicit fields before calling Fill.
				if (!typeof(Component).IsAssignableFrom(f.FieldType) || (f.GetValue(c) as Object) != null)
				{
					continue;
				}
				GameObject go = Ui(f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name, c.transform);
				// A Transform field takes the child's own transform; any other component type is
				// added to the child. For example, an empty Text m_title gets a child "title" with
				// a Text on it.
				f.SetValue(c, typeof(Transform).IsAssignableFrom(f.FieldType) ? (object)go.transform : go.AddComponent(f.FieldType));
			}
		}

		static Camera MainCamera(Vector3 pos, Vector3 euler)
		{
			Camera cam = Obj("Main Camera", null, pos).AddComponent<Camera>();
			// Tagged MainCamera so that Camera.main finds it.
			cam.tag = "MainCamera";
			cam.transform.rotation = Quaternion.Euler(euler);
			return cam;
		}

		static void BuildStart()
		{
			MainCamera(new Vector3(0, 1, -10), Vector3.zero);
			Obj("AppEntry", null, Vector3.zero).AddComponent<EntryPoint.AppEntry>();
			Transform canvas = Ui<Canvas>("Canvas", null).transform;
			StartScreen s = Ui<StartScreen>("StartScreen", canvas);
			// At start only startState and enterForm show. The login input, registration form,
			// error, connecting and dialog panels begin hidden, while connectingState itself is
			// active.
			s.m_startState = Panel("startState", s.transform, true);
			s.m_enterForm = Panel("enterForm", s.m_startState, true);
			s.m_input = Panel("input", s.m_startState, false);
			s.m_login = Ui<InputField>("login", s.m_input);
			s.m_password = Ui<InputField>("password", s.m_input);
			s.m_savePassword = Ui<Toggle>("savePassword", s.m_input);
			s.m_invalidLogin = Panel("invalidLogin", s.m_input, false);
			s.m_registrationForm = Panel("registrationForm", s.m_startState, false);
			s.m_regLogin = Ui<InputField>("regLogin", s.m_registrationForm);
			s.m_regPassword = Ui<InputField>("regPassword", s.m_registrationForm);
			s.m_regPasswordCopy = Ui<InputField>("regPasswordCopy", s.m_registrationForm);
			s.m_errorEmail = Panel("errorEmail", s.m_registrationForm, false);
			s.m_errorPassword = Panel("errorPassword", s.m_registrationForm, false);
			s.m_errorGc = Panel("errorGc", s.m_startState, false);
			s.m_errorPg = Panel("errorPg", s.m_startState, false);
			s.m_connectingState = Panel("connectingState", s.transform, true);
			s.m_login2Gc = Panel("login2Gc", s.m_connectingState, false);
			s.m_login2Pg = Panel("login2Pg", s.m_connectingState, false);
			s.m_login2Reseption = Panel("login2Reseption", s.m_connectingState, false);
			s.m_loginFauled = Panel("loginFauled", s.transform, false);
			s.m_connectFauledDlg = Panel("connectFauledDlg", s.transform, false);
			s.m_message = Panel("message", s.transform, false);
			s.m_messageText = Ui<Text>("messageText", s.m_message);
			// The options dialog is a root object marked as a prefab, not a child of the canvas.
			s.m_optionsDlgPref = Prefab(Ui("optionsDlg", null).transform);
		}

		static void BuildSelectCharacter()
		{
			MainCamera(new Vector3(0, 0, -10), Vector3.zero);
			Transform canvas = Ui<Canvas>("Canvas", null).transform;
			SelectCharacterScreen screen = Ui<SelectCharacterScreen>("SelectCharacterScreen", canvas);
			TankRoleParamsView view = Ui<TankRoleParamsView>("TankRoleParams", screen.transform);
			// The role view is filled and assigned before Fill(screen), so Fill does not create a
			// second, empty role view for m_roleParams.
			Fill(view);
			screen.m_roleParams = view;
			Fill(screen);

			// The element is built as a root object and marked as a prefab below, so it is not
			// part of the screen hierarchy.
			VehicleListElement e = Ui<VehicleListElement>("VehicleListElement", null);
			e.m_viewPivot = Ui("viewPivot", Ui("view", e.transform).transform).transform;
			e.m_startBtn = Ui<Button>("selectBtn", e.transform);
			e.m_firstElement = Ui("firstElement", e.transform).transform;
			e.m_endElement = Ui("endElement", e.transform).transform;

			VehicleList list = Ui<VehicleList>("VehicleList", screen.transform);
			list.m_elementPrefab = Prefab(e);
			list.m_root = screen;
			list.m_rect = Ui<ScrollRect>("scroll", list.transform);
			// The content transform goes to both the list and its ScrollRect before Fill(list), so
			// only the remaining empty fields get children.
			list.m_content = Ui("content", list.m_rect.transform).transform as RectTransform;
			list.m_rect.content = list.m_content;
			Fill(list);
		}

		/// <summary>
		/// A 200×200 joystick with an 80×80 knob inside a panel named after it, with m_bReturn set.
		/// Attack sticks get Z threshold 0.9 with the Z border on; move sticks get 0 with it off.
		/// pos is a world position, e.g. the attack stick at (1080, 200).
		/// </summary>
		static Joystick Stick(Transform canvas, string name, Vector2 pos, bool bAttack)
		{
			JoystickPanel panel = Ui<JoystickPanel>(name + "Panel", canvas);
			Joystick j = Ui<Joystick>(name, panel.transform);
			(j.transform as RectTransform).sizeDelta = new Vector2(200, 200);
			j.transform.position = pos;
			j.m_stick = Ui<Image>("stick", j.transform);
			(j.m_stick.transform as RectTransform).sizeDelta = new Vector2(80, 80);
			j.m_name = name;
			j.m_bReturn = true;
			j.m_ZThreshold = bAttack ? 0.9f : 0f;
			j.m_bZBorder = bAttack;
			panel.m_joystick = j;
			panel.m_strName = name;
			return j;
		}

		/// <summary>
		/// Scenery on layer 2 with a 2×2×2 trigger box and a rigidbody. It moves at speed 0.1 over
		/// distance 5 in the given mode, and all instances share one death-effect prefab.
		/// </summary>
		static void Env(string name, MoveMode mode, Vector3 pos, Transform death)
		{
			GameObject go = Obj(name, null, pos);
			go.layer = 2;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(2, 2, 2);
			go.AddComponent<Rigidbody>();
			DestructibleEnv env = go.AddComponent<DestructibleEnv>();
			env.m_eMoveMode = mode;
			env.m_fSpeed = 0.1f;
			env.m_fMoveDist = 5;
			env.m_deathEffect = death;
		}

		static void BuildGame()
		{
			// Pitched down 50°, the same pitch that Pivot gives the player camera pivots.
			Camera cam = MainCamera(new Vector3(500, 18, 486), new Vector3(50, 0, 0));
			CameraQualityCheck quality = cam.gameObject.AddComponent<CameraQualityCheck>();
			quality.m_projector = Obj("projector", cam.transform, Vector3.zero).transform;

			GameObject rules = Obj("Rules", null, Vector3.zero);
			Rules.Deathmatch dm = rules.AddComponent<Rules.Deathmatch>();
			// The HUD canvas is a child of the Rules object, and the team list and joysticks are
			// built under it.
			dm.m_canvas = Ui<Canvas>("Canvas", rules.transform);
			Transform canvas = dm.m_canvas.transform;

			TeamListDlg team = Ui<TeamListDlg>("TeamList", canvas);
			team.m_group = team.gameObject.AddComponent<CanvasGroup>();
			team.m_myTeamList = Ui("myTeam", team.transform).transform as RectTransform;
			team.m_enamyTeamList = Ui("enemyTeam", team.transform).transform as RectTransform;
			// The team-list row is a root object, filled with children for its empty fields, then
			// marked as the row prefab.
			InGameTeamListElement row = Ui<InGameTeamListElement>("TeamListRow", null);
			Fill(row);
			team.m_elementPref = Prefab(row);
			dm.m_teamList = team;

			Stick(canvas, "move", new Vector2(200, 200), false);
			Stick(canvas, "attack", new Vector2(1080, 200), true);

			// One pooled particle prefab serves as the death effect for all five scenery objects
			// below.
			Transform death = Prefab(new GameObject("envDeath", typeof(ObjectInPool), typeof(ParticleSystem), typeof(Rigidbody)).transform);
			Env("walker", MoveMode.RANDOM_WALK, new Vector3(515, 0.5f, 520), death);
			Env("tree", MoveMode.TREE, new Vector3(485, 1, 520), death);
			Env("stone", MoveMode.STONE, new Vector3(520, 0.5f, 488), death);
			Env("waterTower", MoveMode.WATER_TOWER, new Vector3(480, 6, 485), death);
			Env("trash", MoveMode.TRASH, new Vector3(505, 0.3f, 478), death);

			// A 20×4×20 trigger box on layer 2 carrying the radar hide zone.
			GameObject zone = Obj("radarHideZone", null, new Vector3(540, 1, 540));
			zone.layer = 2;
			BoxCollider zoneBox = zone.AddComponent<BoxCollider>();
			zoneBox.isTrigger = true;
			zoneBox.size = new Vector3(20, 4, 20);
			zone.AddComponent<EnamyRadarHideZone>();

			LightingArea light = Obj("lightingArea", null, new Vector3(500, 0, 540)).AddComponent<LightingArea>();
			light.m_fRadius = 15;
			light.m_color = new Color(0.4f, 0.4f, 0.6f);

			AnimationHide blink = Obj("beacon", null, new Vector3(510, 3, 510)).AddComponent<AnimationHide>();
			blink.m_fTime = 0.5f;
			blink.m_content = Obj("light", blink.transform, Vector3.zero).transform;

			GameObject mill = Obj("windmill", null, new Vector3(470, 4, 510));
			mill.AddComponent<MeshRenderer>();
			mill.AddComponent<ConstRotation>().zangle = 45;

			Obj("EnterToWorld", null, Vector3.zero).AddComponent<EnterToWorldListener>();
		}

		// --- the Resources asset "ObjectsFactory" ---

		static Transform Effect(string name, bool bPooled)
		{
			GameObject go = new GameObject(name, typeof(ParticleSystem));
			if (bPooled)
			{
				go.AddComponent<ObjectInPool>();
			}
			return Prefab(go.transform);
		}

		static Transform RendererPrefab(string name)
		{
			GameObject go = Obj(name, null, Vector3.zero);
			go.AddComponent<MeshRenderer>();
			return Prefab(go.transform);
		}

		/// <summary>
		/// A camera pivot pitched down 50° and turned by fYaw. Team 2's pivot sits at z +14 against
		/// team 1's -14 and faces back with yaw 180.
		/// </summary>
		static Transform Pivot(string name, Transform parent, Vector3 pos, float fYaw)
		{
			Transform t = Obj(name, parent, pos).transform;
			t.localRotation = Quaternion.Euler(50, fYaw, 0);
			return t;
		}

		/// <summary>
		/// Both player prefabs share this controller: radius 1, height 2, centre 0.9 up.
		/// </summary>
		static CharacterController Controller(GameObject go)
		{
			CharacterController cc = go.AddComponent<CharacterController>();
			cc.center = new Vector3(0, 0.9f, 0);
			cc.radius = 1;
			cc.height = 2;
			return cc;
		}

		static Player PlayerPrefab()
		{
			GameObject go = Obj("Player", null, Vector3.zero);
			go.tag = "Player";
			go.layer = PlayerLayer;
			go.AddComponent<Rigidbody>();
			go.AddComponent<AudioSource>();
			CharacterController cc = Controller(go);
			Player p = go.AddComponent<Player>();
			p.m_charController = cc;
			p.m_laserPrefab = RendererPrefab("laser");
			// Mask 1 selects layer 0 only, so the laser trace never reaches the local tank on
			// PlayerLayer.
			p.m_playerLaserTraceMask = 1;
			p.m_cameraPivotTeam1 = Pivot("cameraPivotTeam1", go.transform, new Vector3(0, 18, -14), 0);
			p.m_cameraPivotTeam2 = Pivot("cameraPivotTeam2", go.transform, new Vector3(0, 18, 14), 180);
			return Prefab(p);
		}

		static Transform Radar(string name, Transform parent)
		{
			// The radar view sits 4 units above its parent.
			GameObject go = Obj(name, parent, new Vector3(0, 4, 0));
			go.AddComponent<MeshRenderer>();
			go.AddComponent<EnamyRadarView>();
			return go.transform;
		}

		/// <summary>
		/// Foreign-player prefab: a 3.2×2×4 box collider matching the tank views, one radar per
		/// team, a label anchor 3 units up and a filled ObjectLable UI prefab.
		/// </summary>
		static ForeignPlayer ForeignPlayerPrefab()
		{
			GameObject go = Obj("ForeignPlayer", null, Vector3.zero);
			go.AddComponent<AudioSource>();
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0, 0.9f, 0);
			box.size = new Vector3(3.2f, 2, 4);
			CharacterController cc = Controller(go);
			ForeignPlayer p = go.AddComponent<ForeignPlayer>();
			p.m_charController = cc;
			p.m_radarTeam1 = Radar("radarTeam1", go.transform);
			p.m_radarTeam2 = Radar("radarTeam2", go.transform);
			p.m_uiLableAnchore = Obj("lableAnchore", go.transform, new Vector3(0, 3, 0)).transform;
			ObjectLable lable = Ui<ObjectLable>("ObjectLable", null);
			Fill(lable);
			p.m_uiViewPrefab = Prefab(lable);
			return Prefab(p);
		}

		static Transform BulletPrefab(string name)
		{
			GameObject go = Obj(name, null, Vector3.zero);
			Bullet b = go.AddComponent<Bullet>();
			go.AddComponent<ObjectInPool>();
			go.AddComponent<AudioSource>();
			b.m_explosionEffect = Effect(name + "Explosion", true);
			// Only "shell" gets a separate hit explosion; both bullets are pooled.
			if (name == "shell")
			{
				b.m_hitExplosionEffect = Effect(name + "Hit", true);
			}
			// 1 | (1 << 8) = 257, i.e. layer 0 plus the player layer.
			b.m_mask = 1 | (1 << PlayerLayer);
			return Prefab(go.transform);
		}

		/// <summary>
		/// Tank view prefab named Tank plus iId. It has a rendered body, a cannon 1.5 up with a
		/// bullet spawn 2.5 ahead of it, and an unpooled death effect.
		/// </summary>
		static TankView TankPrefab(int iId)
		{
			GameObject go = Obj("Tank" + iId, null, Vector3.zero);
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0, 0.9f, 0);
			box.size = new Vector3(3.2f, 2, 4);
			TankView v = go.AddComponent<TankView>();
			v.m_body = Obj("body", go.transform, Vector3.zero).transform;
			v.m_bodyRenderer = v.m_body.gameObject.AddComponent<MeshRenderer>();
			v.m_cannon = Obj("cannon", go.transform, new Vector3(0, 1.5f, 0)).transform;
			v.m_bulletSpawn = Obj("bulletSpawn", v.m_cannon, new Vector3(0, 0, 2.5f)).transform;
			v.m_deathEffect = Effect("tankDeath" + iId, false);
			return Prefab(v);
		}

		static ObjectInfo Info(string name, Component prefab)
		{
			ObjectInfo info = new ObjectInfo();
			info.m_strName = name;
			info.m_prefab = prefab.transform;
			return info;
		}

		static Object BuildFactory()
		{
			Factory f = ScriptableObject.CreateInstance<Factory>();
			// The entry names "Player" and "ForeignPlayer" are the ones Game.OnItemCreated asks
			// the factory for.
			f.m_arObjects = new ObjectInfo[] { Info("Player", PlayerPrefab()), Info("ForeignPlayer", ForeignPlayerPrefab()) };
			// Order is shell first, then knife.
			f.m_bullets = new Transform[] { BulletPrefab("shell"), BulletPrefab("knife") };
			f.m_tanks = new TankView[4];
			// Four tank prefabs, Tank0 to Tank3, stored at the array index equal to their id.
			for (int i = 0; i < f.m_tanks.Length; ++i)
			{
				f.m_tanks[i] = TankPrefab(i);
			}
			ShieldInteractorView shield = Obj("shield", null, Vector3.zero).AddComponent<ShieldInteractorView>();
			shield.m_effect = Effect("shieldEffect", true);
			f.m_interactors = new InteractorView[] { Prefab(shield) };
			f.m_respShieldEffect = Effect("respShield", false);
			f.m_weaponSprites = new Sprite[] { new Sprite(), new Sprite() };
			return f;
		}
	}
}
