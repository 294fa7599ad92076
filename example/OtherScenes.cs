// The scenes besides the levels, as the editor would have laid them out: the credits roll, the drag
// race, the vehicle test track, the stunt demo and a scene holding the debug scripts. Placeholder
// geometry along z (y up); each is built under an inactive root and then switched on.
using System.Linq;
using System.Text;
using UnityEngine;
using static Level;

public static class OtherScenes
{
	/// <summary>
	/// Each builder is registered with EngineHost under its scene name.
	/// </summary>
	public static void Register()
	{
		EngineHost.RegisterScene("Credits", Credits);
		EngineHost.RegisterScene("DragRace", DragRace);
		EngineHost.RegisterScene("VehicleTest", VehicleTest);
		EngineHost.RegisterScene("StuntDemo", StuntDemo);
		EngineHost.RegisterScene("Debug", DebugScene);
	}

	// Localized texts shown one after another; skip returns to the last level played. The scene's own
	// camera sees the menu layer (13), so the pause overlay keeps a camera when the credits' Awake
	// switches off the menus' own.
	static void Credits()
	{
		// Without the track flag, no singletons, ground or spawn are made.
		GameObject root = Root();
		// At y 2000, this camera is clear of both the world and the level GUI at 1000.
		GameObject cam = Obj(root, "Credits Camera", new Vector3(0, 2000, -10), typeof(Camera));
		cam.layer = 13;
		cam.camera.orthographic = true;
		cam.camera.orthographicSize = 3.2f;
		CreditsController cc = Obj(root, "Credits Controller", Vector3.zero).AddComponent<CreditsController>();
		cc.m_persistentPrefab = Prefabs.Persistent;
		cc.m_gameScriptsPrefab = Prefabs.GameScripts;
		// Each inner array is one group of keys for a single text object, giving four groups in
		// all.
		string[][] keys = { new[] { "CREDITS_TITLE" }, new[] { "CREDITS_DESIGN", "CREDITS_PROGRAMMING" }, new[] { "CREDITS_ART", "CREDITS_AUDIO" }, new[] { "CREDITS_THANKS" } };
		// Select runs lazily. The ToArray call makes every text object now, while the root is
		// still inactive.
		cc.m_textGOs = keys.Select((k, i) =>
		{
			GameObject go = Obj(root, "Credits Text " + i, Vector3.zero, typeof(TextMesh), typeof(CreditsText));
			CreditsText text = go.GetComponent<CreditsText>();
			text.m_textMesh = go.GetComponent<TextMesh>();
			text.m_stringKeys = k;
			// Each text object starts switched off.
			go.SetActive(false);
			return go;
		}).ToArray();
		root.SetActive(true);
	}

	// Countdown, then a manual gearbox to the finish line 400 m on; the rev limit blows the car up.
	static void DragRace()
	{
		GameObject root = Root(true);
		GameObject drGO = Obj(root, "Drag Race Controller", Vector3.zero, typeof(VehicleUpgrades));
		// The vehicle parachute upgrade is switched on.
		drGO.GetComponent<VehicleUpgrades>().m_vehicleParachute = true;
		DragRaceController dr = drGO.AddComponent<DragRaceController>();
		dr.m_waitTime = 3;
		GameObject dragCar = DragCar();
		// Both entries use the same car prefab. The second differs only in its gravity.
		dr.m_vehicleDefs = new[] { new DragRaceController.VehicleDef { m_vehiclePrefab = dragCar }, new DragRaceController.VehicleDef { m_vehiclePrefab = dragCar, m_gravity = new Vector3(0, -3.71f, 0) } };
		dr.m_wideCameraGO = Obj(root, "Wide Camera", new Vector3(-100, 5, 200), typeof(Camera));
		dr.m_followCameraGO = Obj(root, "Follow Camera", new Vector3(-20, 1, 0), typeof(Camera), typeof(FollowCamera));
		dr.m_timingUIGO = Obj(root, "TimingUI", Vector3.zero, typeof(GUIText), typeof(DragRaceTimingUI));
		// The spawn is at z 0, so a finish line at z 400 is 400 m away.
		dr.m_finishLineGO = Finish(root, 400);
		dr.m_guiTachoGO = Obj(root, "Tacho", Vector3.zero);
		dr.m_guiTachoNeedleGO = Obj(dr.m_guiTachoGO, "Tacho Needle", Vector3.zero, typeof(GUITachoNeedle));
		dr.m_explodeFXGO = Obj(root, "ExplodeFX", Vector3.zero);
		// This calls EngineHost.Prefab directly, not Level's cache, so each call builds a new
		// explosion object with a ParticleEmitter.
		dr.m_explodeFXGO.AddComponent<ExplodeFX>().m_explosionPrefab = EngineHost.Prefab("Explosion", typeof(ParticleEmitter));
		dr.m_dragVehicleUIGO = Obj(root, "DragVehicleUI", Vector3.zero, typeof(GUIText), typeof(DragVehicleUI));
		root.SetActive(true);
	}

	// 0-100, 0-200 and 0-400 m runs (M cycles, V changes vehicle): timed to the finish line and to a stop.
	static void VehicleTest()
	{
		GameObject root = Root(true);
		Obj(root, "Car UI", Vector3.zero, typeof(GUIText), typeof(CarUI));
		VehicleTestController vt = Obj(root, "Vehicle Test Controller", Vector3.zero, typeof(VehicleUpgrades)).AddComponent<VehicleTestController>();
		vt.m_waitTime = 1;
		// Only the first two vehicle definitions are taken. If fewer exist, fewer modes are
		// listed.
		vt.m_vehicleDefs = Vehicles().Take(2).Select(v => new VehicleTestController.VehicleDef { m_vehiclePrefab = v }).ToArray();
		// For each distance d, the respawn sits at z -d, so the finish at z 0 is d ahead. The wide
		// camera sits at the midpoint: for d = 200, the respawn is at z -200 and the camera at z
		// -100.
		vt.m_modeDefs = new[] { 100, 200, 400 }.Select(d => new VehicleTestController.ModeDef {
			m_respawn = Obj(root, "Respawn " + d, new Vector3(0, 0.6f, -d)).transform,
			m_wideCameraGO = Obj(root, "Wide Camera " + d, new Vector3(-100, 5, -d / 2), typeof(Camera)) }).ToArray();
		vt.m_followCameraGO = Obj(root, "Follow Camera", new Vector3(-20, 1, 0), typeof(Camera), typeof(FollowCamera));
		vt.m_timingUI = Obj(root, "TimingUI", Vector3.zero, typeof(GUIText)).AddComponent<TimingUI>();
		vt.m_shiftSpeedUI = Obj(root, "ShiftSpeedUI", Vector3.zero, typeof(GUIText)).AddComponent<ShiftSpeedUI>();
		vt.m_shiftRPMUI = Obj(root, "ShiftRPMUI", Vector3.zero, typeof(GUIText)).AddComponent<ShiftRPMUI>();
		vt.m_finishLineGO = Finish(root, 0);
		root.SetActive(true);
	}

	// Scripted stunts, one after another in random order, with no input.
	static void StuntDemo()
	{
		GameObject root = Root(true);
		Obj(root, "Car UI", Vector3.zero, typeof(GUIText), typeof(CarUI));
		StuntController sc = Obj(root, "Stunt Controller", Vector3.zero, typeof(VehicleUpgrades)).AddComponent<StuntController>();
		GameObject[] cars = Vehicles();
		// cars[i % 2] alternates between the first two vehicles: stunt 0 uses car 0, stunt 1 uses
		// car 1, stunt 2 uses car 0 again.
		sc.m_stunts = new[] { "Nitro Run", "Brake Stop", "Wheelie" }.Select((name, i) =>
		{
			Stunt s = Obj(root, name, Vector3.zero).AddComponent<Stunt>();
			s.m_vehiclePrefab = cars[i % 2];
			// The three spawns sit at z 0, 20 and 40.
			s.m_spawnPoint = Obj(root, name + " Spawn", new Vector3(0, 0.6f, 20 * i)).transform;
			s.m_startTime = 0.5f;
			s.m_maxTime = 3;
			// Stunt 0 uses nitro for 1 and stunt 1 brakes for 1.5. Stunt 2 shifts the centre of
			// gravity 0.5 back, and the other stunts leave it unchanged.
			s.m_nitroLength = 0 == i ? 1 : 0;
			s.m_nitroMultiplier = 2;
			s.m_brakeTime = 1 == i ? 1.5f : 0;
			s.m_centreOfGravityOffset = 2 == i ? new Vector3(0, 0, -0.5f) : Vector3.zero;
			return s;
		}).ToArray();
		root.SetActive(true);
	}

	// The debug and editor scripts on objects of their own.
	static void DebugScene()
	{
		GameObject root = Root(true);
		Obj(root, "Ground", new Vector3(0, -0.5f, 0), typeof(BoxCollider));
		Obj(root, "AmbienceTest", Vector3.zero, typeof(AmbienceTest));
		Obj(root, "CollisionTest", new Vector3(0, 1, 0), typeof(BoxCollider), typeof(Rigidbody), typeof(CollisionTest));
		MeshSwapExample swap = Obj(root, "MeshSwapExample", new Vector3(5, 0, 0)).AddComponent<MeshSwapExample>();
		swap.highPolyObject = EngineHost.Prefab("HighPolyMesh", typeof(MeshRenderer));
		swap.lowPolyObject = EngineHost.Prefab("LowPolyMesh", typeof(MeshRenderer));
		Obj(root, "GUITilt", Vector3.zero, typeof(GUIText), typeof(GUITilt));
		GameObject body = Obj(root, "CarController", new Vector3(-5, 1, 0), typeof(Rigidbody));
		CarController car = body.AddComponent<CarController>();
		car.m_frontWheel = Obj(body, "FrontWheel", new Vector3(-5, 0.5f, 1), typeof(WheelColliderSource));
		car.m_backWheel = Obj(body, "BackWheel", new Vector3(-5, 0.5f, -1), typeof(WheelColliderSource));
		// Both wheel sources are given the body's single Rigidbody.
		car.m_frontWheel.GetComponent<WheelColliderSource>().m_rigidbody = car.m_backWheel.GetComponent<WheelColliderSource>().m_rigidbody = body.rigidbody;
		GameScripts gui = GameScripts.m_singleton;
		// GetComponentsInChildren with true includes inactive children. Indexing [0] throws if no
		// LoadoutScreen exists.
		Obj(root, "LoadoutScreenDebug", Vector3.zero).AddComponent<LoadoutScreenDebug>().m_loadoutScreen = gui.GetComponentsInChildren<LoadoutScreen>(true)[0];
		Obj(root, "LevelSelectScreenDebug", Vector3.zero).AddComponent<LevelSelectScreenDebug>().m_levelSelectScreen = gui.GetComponentsInChildren<LevelSelectScreen>(true)[0];
		root.SetActive(true);
	}

	// A drag car: DragVehicle and Engine on the body, its sprites, locators and two wheels.
	static GameObject DragCar()
	{
		// Each call builds a new car. It is called once per DragRace build, and both drag race
		// entries share that one car.
		GameObject car = EngineHost.Prefab("DragCar", typeof(Rigidbody), typeof(DragVehicle), typeof(Engine));
		car.GetComponent<Rigidbody>().mass = 900;
		// Both sprite colliders share this single-triangle mesh.
		Mesh mesh = new Mesh { vertices = new[] { new Vector3(0, -0.5f, -2), new Vector3(0, -0.5f, 2), new Vector3(0, 0.5f, 2) }, triangles = new[] { 0, 1, 2 } };
		foreach (string part in new[] { "Sprite", "DamagedSprite" })
		{
			Child(car, part, 0).AddComponent<MeshCollider>().sharedMesh = mesh;
		}
		foreach (string part in new[] { "Rocket FX Locator", "Explode FX Locator", "Nitro FX Locator", "Parachute Hinge Locator" })
		{
			Child(car, part, 0);
		}
		DragVehicle dv = car.GetComponent<DragVehicle>();
		dv.m_rocketFX = EngineHost.Prefab("DragRocketFX", typeof(ParticleEmitter));
		dv.m_debrisPrefab = dv.m_damageDebrisPrefab = EngineHost.Prefab("DragCarDebris", typeof(Rigidbody));
		// The parachute bag sits 2 units back along z.
		Child(car, "ParachuteBag", -2).AddComponent<tk2dAnimatedSprite>();
		dv.m_parachutePrefab = EngineHost.Prefab("DragParachute", typeof(Rigidbody), typeof(HingeJoint), typeof(VehicleParachuteRopes));
		dv.m_parachutePrefab.GetComponent<VehicleParachuteRopes>().m_ropeMeshs = new RopeMesh[0];
		GameObject wheel = EngineHost.Prefab("DragWheel", typeof(MeshRenderer));
		// The front wheel sits at z +1.4 and the back wheel at z -1.4. Both use the same wheel
		// prefab and a collider radius of 0.35.
		dv.m_freeWheels = new[] { new WheelDef { m_wheelColliderGO = Child(car, "FrontWheel", 1.4f), m_wheelPrefab = wheel, m_frontWheel = true } };
		dv.m_driveWheels = new[] { new WheelDef { m_wheelColliderGO = Child(car, "BackWheel", -1.4f), m_wheelPrefab = wheel } };
		dv.m_freeWheels[0].m_wheelColliderGO.AddComponent<WheelCollider>().radius = 0.35f;
		dv.m_driveWheels[0].m_wheelColliderGO.AddComponent<WheelCollider>().radius = 0.35f;
		// One empty array serves both secondary wheel lists.
		dv.m_freeWheels2 = dv.m_driveWheels2 = new Wheel[0];
		Engine engine = car.GetComponent<Engine>();
		engine.m_gears = new[] { 3.0f, 2.0f, 1.4f, 1.0f };
		engine.m_finalRatio = 3.5f;
		engine.m_sound = "Truck";
		// The RPM marks rise from minimum 1000, through shift-down at 3000 and shift-up at 7000,
		// to maximum 8000.
		engine.m_minRPM = 1000;
		engine.m_shiftDownRPM = 3000;
		engine.m_shiftUpRPM = 7000;
		engine.m_maxRPM = 8000;
		engine.m_maxTorque = 500;
		engine.m_nitroFX = EngineHost.Prefab("DragNitroFX", typeof(ParticleEmitter));
		engine.m_exhaustFX = EngineHost.Prefab("DragExhaustFX", typeof(ParticleEmitter));
		return car;
	}

	static GameObject[] Vehicles()
	{
		// Vehicles are returned in the order the LoadingScreen lists their definitions.
		return Prefabs.Persistent.GetComponent<LoadingScreen>().m_vehicleDefinitions.Select(v => v.m_vehiclePrefab).ToArray();
	}

	// A scene root; test tracks also get the game's singletons (sound, save) as a level's Game Controller makes them, and a ground and spawn.
	static GameObject Root(bool track = false)
	{
		GameObject root = new GameObject("Scene");
		root.SetActive(false);
		if (track)
		{
			// Instantiate names copies "<name>(Clone)", and GameObject.Find sees only active
			// objects. Building a second test scene therefore skips a copy that is already active.
			if (null == GameObject.Find("Persistent(Clone)"))
			{
				UnityEngine.Object.Instantiate(Prefabs.Persistent);
			}
			if (null == GameObject.Find("GameScripts(Clone)"))
			{
				UnityEngine.Object.Instantiate(Prefabs.GameScripts, Vector3.zero, Quaternion.identity);
			}
			GameObject ground = Obj(root, "Ground", new Vector3(0, -0.5f, 0), typeof(BoxCollider));
			// The ground scaled 1000 long around z 0 spans -500 to 500. That covers the respawn at
			// -400 and the finish at 400.
			ground.transform.localScale = new Vector3(10, 1, 1000);
			Obj(root, "Vehicle Spawn", new Vector3(0, 0.6f, 0)).tag = "Respawn";
		}
		return root;
	}

	static GameObject Finish(GameObject root, float z)
	{
		GameObject go = Obj(root, "FinishLine", new Vector3(0, 1, z), typeof(BoxCollider), typeof(FinishLine));
		go.GetComponent<BoxCollider>().isTrigger = true;
		return go;
	}

	static GameObject Child(GameObject parent, string name, float z)
	{
		// The part is built with no extra components. It is placed at z along the parent's local
		// axis.
		GameObject go = EngineHost.Prefab(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(0, 0, z);
		return go;
	}

	// `text NAME`: what a GUIText or TextMesh on the named object shows.
	public static string Text(string name)
	{
		GameObject go = Program.Find(name);
		GUIText gt = go.GetComponent<GUIText>();
		TextMesh tm = go.GetComponent<TextMesh>();
		// A GUIText is preferred over a TextMesh; a TextMesh reading also shows its alpha.
		// Newlines become " | ", so "A\nB" reads "A | B".
		return (gt ? gt.text : tm ? tm.text + " (alpha " + tm.color.a.ToString("0.00") + ")" : "! no text on " + name).Replace("\n", " | ");
	}

	// `sounds`: the sound events playing now (group and name, pitch, volume) and the listener's pause and volume.
	public static string Sounds()
	{
		StringBuilder sb = new StringBuilder("listener " + (AudioListener.pause ? "paused" : "playing") + ", volume " + AudioListener.volume.ToString("0.00") + "; playing");
		foreach (UnitySoundSystem.SoundEvent e in UnitySoundSystem.m_singleton.m_soundEvents)
		{
			// The sources are the event's own plus every AudioSource under its ambience
			// collections, keeping only those playing now.
			foreach (AudioSource s in e.m_audioSources.Concat(e.m_ambienceCollections.SelectMany(a => a.GetComponentsInChildren<AudioSource>())).Where(s => s.isPlaying))
			{
				// The group and name are joined with no separator. A star marks sources that keep
				// playing while the listener is paused.
				sb.Append(" " + e.m_eventGroup + e.m_eventName + (s.ignoreListenerPause ? "*" : "") + "(pitch " + s.pitch.ToString("0.00") + ", vol " + s.volume.ToString("0.00") + ")");
			}
		}
		return sb.ToString();
	}
}
