// The level scenes, as Unity's editor would have laid them out: a ground strip along z (y up), a ramp
// zone, the landing zone, the game cameras looking along -x, and the in-game GUI on layer 12 seen by
// an orthographic GUI camera. The whole level is built under one inactive root and then switched
// on, so every object can be found by name while the scripts wake, as in a loaded Unity scene.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every builder here places objects by world position through Obj, and each one parents to the
/// root or to an object already made. Any object can therefore be located through its parent chain
/// once the root is switched on.
/// </summary>
public static class Level
{
	/// <summary>
	/// GUI items are put on this layer. Obj copies a parent's layer to each new child, so children
	/// made under an object already on this layer land on it without a separate assignment.
	/// </summary>
	const int GUILayer = 12;
	/// <summary>
	/// GUI items sit GuiY units above the world, where only the GUI camera at that height looks.
	/// The game cameras all stand at x = CamX.
	/// </summary>
	const float CamX = 20.0f, GuiY = 1000.0f;
	// The windy level: its wind reaches the flag pole's extreme wind and WindSounds' fast wind (40 by default).
	public const string WindyLevel = "DesertLevel3";
	/// <summary>
	/// The same value feeds the windy level's m_windSpeed and the flag pole's m_extremeWind. That
	/// level's wind therefore meets the pole's extreme threshold exactly.
	/// </summary>
	const float Wind = 40.0f;
	/// <summary>
	/// This cache lives across Build calls and is keyed by name. An entry whose object has since
	/// been destroyed tests false under Unity's bool conversion, so Prefab rebuilds it.
	/// </summary>
	static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
	/// <summary>
	/// Build sets this before any screen is made. MakeScreen and BuildHud read it, so building a
	/// screen first would hand them the previous level's camera, or null.
	/// </summary>
	static GameObject s_guiCamera;

	public static void Build(string levelName)
	{
		// A name missing from every chapter gives null here, and the level is then treated as not
		// a cutscene.
		LevelDefinition def = FindLevel(levelName);
		bool cutscene = null != def && def.m_cutsceneLevel;
		// This is a substring test, so any level name containing "Tutorial" anywhere counts as a
		// tutorial.
		bool tutorial = levelName.Contains("Tutorial");
		// Only ordinary levels get the ramp zone, the obstacles, the bail-out and the upright
		// objective. Cutscenes and tutorials get none of them.
		bool ramps = !cutscene && !tutorial;
		GameObject root = new GameObject("Level");
		// While the root is inactive, no added component wakes. Nothing runs until the final
		// SetActive(true), and by then every name and reference below is in place.
		root.SetActive(false);

		// GUI camera and the in-game screens (before the Game Controller, so they wake first)
		s_guiCamera = Obj(root, "GUI Camera", new Vector3(0, GuiY, -10), typeof(Camera));
		s_guiCamera.layer = GUILayer;
		Camera guiCam = s_guiCamera.GetComponent<Camera>();
		guiCam.orthographic = true;
		// An orthographic size of 1 shows two units of height centred on GuiY. GUI offsets from -1
		// to 1 are on screen, so Gui(0, 0.85) sits near the top edge.
		guiCam.orthographicSize = 1.0f;
		// At z 1 the fade is one unit further from the GUI camera, which stands at z -10, than the
		// GUI items at z 0.
		Obj(root, "CameraFade", Gui(0, 0, 1), typeof(tk2dSprite), typeof(CameraFade));
		// The Score object is made here so the same instance can be given to both the win screen
		// and its score rows.
		Score score = Add<Score>(root, "Score", Vector3.zero);
		BuildHud(root);
		BuildDirectorBubble(root);
		BuildFailScreen(root);
		BuildWinScreen(root, score);
		BuildObjectives(root);

		// World: ground, vehicle spawn, ramp zone, landing zone, fail zone
		GameObject ground = Obj(root, "Ground", new Vector3(0, -0.5f, 100), typeof(BoxCollider), typeof(MeshRenderer));
		ground.tag = "Ground";
		ground.transform.localScale = new Vector3(10, 1, 300);
		Obj(root, "Vehicle Spawn", new Vector3(0, 0.6f, 0)).tag = "Respawn";
		// For cutscenes and tutorials this list stays empty, so m_rampZoneGOs gets an empty array
		// rather than null.
		List<GameObject> zones = new List<GameObject>();
		if (ramps)
		{
			zones.Add(BuildRampZone(root, "Ramp Zone", new Vector3(0, 2, 25)));
		}
		GameObject landing = Obj(root, "Landing Zone", new Vector3(0, 1, 70), typeof(BoxCollider), typeof(LandingZoneTrigger));
		landing.tag = "StuntManLandingZone";
		// The collider scaled 4 x 2 x 10 around z 70 covers z 65 to 75 and y 0 to 2.
		landing.transform.localScale = new Vector3(4, 2, 10);
		landing.GetComponent<BoxCollider>().isTrigger = true;
		if (ramps)
		{
			BuildObstacles(root);
		}
		// At z 200 and 4 deep, this zone spans z 198 to 202, past every other object on the track.
		GameObject fail = Obj(root, "Fail Zone", new Vector3(0, 1, 200), typeof(BoxCollider), typeof(FailTrigger));
		// The size of 10 matches the ground's width, so the zone covers the full width of the
		// ground strip.
		fail.transform.localScale = new Vector3(10, 10, 4);
		fail.GetComponent<BoxCollider>().isTrigger = true;

		// Game Controller with its camera controller, bonus objectives, upgrades and the director
		GameObject gcGO = Obj(root, "Game Controller", Vector3.zero, typeof(GameController), typeof(DirectorSpeech));
		GameController gc = gcGO.GetComponent<GameController>();
		gc.m_persistentPrefab = Prefabs.Persistent;
		gc.m_gameScriptsPrefab = Prefabs.GameScripts;
		gc.m_rampZoneGOs = zones.ToArray();
		// The hint list is empty rather than null.
		gc.m_hintGOs = new GameObject[0];
		// The bail-out point is a child of the Game Controller, 30 units up and at z 40, which
		// lies between the ramp zone and the landing zone.
		gc.m_bailOutLocator = Obj(gcGO, "Bail Out Locator", new Vector3(0, 30, 40)).transform;
		gc.m_bailoutAvailable = ramps;
		// Only an exact match with WindyLevel gets wind; every other level gets zero.
		gc.m_windSpeed = WindyLevel == levelName ? Wind : 0.0f;
		gcGO.GetComponent<BonusObjectives>().m_upright = ramps;
		// A level whose name contains "Tutorial" takes the tutorial key even if its definition
		// also marks it as a cutscene.
		gcGO.GetComponent<DirectorSpeech>().m_textKey = tutorial ? "DIRECTOR_TUTORIAL" : cutscene ? "DIRECTOR_CUTSCENE" : "DIRECTOR_RAMPS";
		if (cutscene)
		{
			gcGO.AddComponent<CutsceneController>();
			// The cutscene car control gets a boost time of 2.
			gcGO.AddComponent<CarControlScript>().m_boostTime = 2.0f;
		}
		if (tutorial)
		{
			InGameTutorial t = gcGO.AddComponent<InGameTutorial>();
			// Each Speech call makes its own child of the Game Controller, named after its key and
			// carrying a separate DirectorSpeech.
			t.m_backFlipDirectorSpeech = Speech(gcGO, "TUTORIAL_BACKFLIP");
			t.m_frontFlipDirectorSpeech = Speech(gcGO, "TUTORIAL_FRONTFLIP");
			t.m_levelOutDirectorSpeech = Speech(gcGO, "TUTORIAL_LEVELOUT");
			t.m_doneDirectorSpeech = Speech(gcGO, "TUTORIAL_DONE");
			t.m_levelOutGuide = Obj(gcGO, "Level Out Guide", new Vector3(0, 3, 10), typeof(tk2dSprite));
		}

		// Cameras: two intro shots, the ramp-placing swipe camera, running, falling, disconnect
		CameraController cc = gcGO.GetComponent<CameraController>();
		// Cam takes y, z and then the orthographic size. Intro 2 looks at z 10 near the spawn with
		// size 6. Intro 1 looks at z 70, the landing zone, with size 10.
		GameObject intro2 = Cam(root, "Intro Camera 2", 4, 10, 6, typeof(IntroCamera));
		cc.m_firstIntroCamera = Cam(root, "Intro Camera 1", 8, 70, 10, typeof(IntroCamera));
		// Both intro cameras get an empty tutorial-object list rather than null.
		foreach (GameObject go in new[] { intro2, cc.m_firstIntroCamera })
		{
			go.GetComponent<IntroCamera>().m_tutorialObjects = new GameObject[0];
		}
		// The intro chain starts at camera 1 and hands on to camera 2, so it shows the landing
		// zone first and the start second.
		cc.m_firstIntroCamera.GetComponent<IntroCamera>().m_nextIntroCamera = intro2;
		cc.m_swipeCamera = Cam(root, "Swipe Camera", 3, 25, 6, typeof(SwipeCamera));
		SwipeCamera swipe = cc.m_swipeCamera.GetComponent<SwipeCamera>();
		// No script types are passed, so this camera stays Untagged, at y 0, z 0 with size 1.
		swipe.m_introBackingCamera = Cam(root, "Intro Backing Camera", 0, 0, 1);
		swipe.m_rampZoneOffset = new Vector3(0, 1, 0);
		// These bounds run from z -20 to 220 and from y 0 to 40. That covers the ground strip from
		// the spawn past the fail zone.
		swipe.m_minPos = new Vector3(0, 0, -20);
		swipe.m_maxPos = new Vector3(0, 40, 220);
		cc.m_runningCamera = Cam(root, "Running Camera", 3, 0, 6, typeof(RunningCamera));
		cc.m_fallingCamera = Cam(root, "Falling Camera", 3, 0, 8, typeof(FallingCamera));
		cc.m_disconnectCamera = Cam(root, "Disconnect Camera", 3, 0, 6, typeof(DisconnectCamera));
		cc.m_introObject = Obj(root, "Intro Text", Vector3.zero, typeof(IntroText));
		DisconnectCamera dc = cc.m_disconnectCamera.GetComponent<DisconnectCamera>();
		// Vector3 is a struct, so the disconnect camera gets copies of these values. Changing the
		// swipe bounds later does not move the disconnect camera's bounds.
		dc.m_minPos = swipe.m_minPos;
		dc.m_maxPos = swipe.m_maxPos;

		// The sky and a hill layer behind the track, scrolled with the camera, and their render queues
		GameObject sky = Obj(root, "Sky", new Vector3(-50, 20, 100), typeof(MeshFilter), typeof(MeshRenderer), typeof(Sky), typeof(ParallaxScrolling));
		// This mesh carries only the four corner UVs.
		sky.GetComponent<MeshFilter>().sharedMesh = new Mesh { uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) } };
		// The sky's multiplier is set to 1; the hills keep the component's default.
		sky.GetComponent<ParallaxScrolling>().m_cameraMovementMultiplier = 1.0f;
		GameObject hills = Obj(root, "Hills", new Vector3(-20, 2, 100), typeof(MeshRenderer), typeof(ParallaxScrolling));
		// Sky and hill materials are put together in render queue 1000.
		Add<RenderQueueSorter>(root, "RenderQueueSorter", Vector3.zero).queueGroups = new[] { new RenderQueueSorter.QueueGroup { queue = 1000, materials = new[] { sky.renderer.material, hills.renderer.material } } };

		// Scene-wide settings, the stunt man, effects and the pause screen (it finds the menu screens)
		Add<RampZoneProperties>(root, "RampZoneProperties", Vector3.zero);
		BuildStuntManSpawner(root);
		ExplodeFX fx = Add<ExplodeFX>(root, "ExplodeFX", Vector3.zero);
		fx.gameObject.AddComponent<DamageFX>();
		// The explosion prefab comes from the shared cache, built once under the name "Explosion".
		fx.m_explosionPrefab = Prefab("Explosion", null, typeof(ParticleSystem));
		Add<PauseScreen>(root, "PauseScreen", Gui(0, 0));
		// Switching the root on wakes every component in one pass, in hierarchy order, with all
		// references already assigned.
		root.SetActive(true);
	}

	/// <summary>
	/// The search runs linearly over the Persistent prefab's chapters in order and returns the
	/// first definition whose name matches. It returns null when none does.
	/// </summary>
	static LevelDefinition FindLevel(string levelName)
	{
		LoadingScreen ls = Prefabs.Persistent.GetComponent<LoadingScreen>();
		foreach (LoadingScreen.ChapterDef chapter in ls.m_chapterDefinitions)
		{
			foreach (LevelDefinition def in chapter.m_levelDefs)
			{
				if (def.m_levelName == levelName)
				{
					return def;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Only y is shifted, and z defaults to 0. For example, Gui(1.2, -0.75) gives (1.2, 999.25, 0).
	/// </summary>
	static Vector3 Gui(float x, float y, float z = 0.0f)
	{
		return new Vector3(x, GuiY + y, z);
	}

	/// <summary>
	/// The position is set after parenting, so it is a world position. Children given the same
	/// coordinates as their parent sit exactly on it. Components are added in the order listed.
	/// </summary>
	internal static GameObject Obj(GameObject parent, string name, Vector3 pos, params Type[] types)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.position = pos;
		go.layer = parent.layer;
		foreach (Type t in types)
		{
			go.AddComponent(t);
		}
		return go;
	}

	/// <summary>
	/// This makes a named child carrying one component of type T and returns that component.
	/// </summary>
	static T Add<T>(GameObject parent, string name, Vector3 pos) where T : Component
	{
		return (T)Obj(parent, name, pos, typeof(T)).GetComponent(typeof(T));
	}

	static TextMesh Text(GameObject parent, string name, Vector3 pos)
	{
		// The MeshRenderer is added before the TextMesh, and only the TextMesh is returned.
		return Obj(parent, name, pos, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
	}

	// A GUI button: its sprite, and a child "Collider" on layer 12 that the screen raycasts.
	static T Button<T>(GameObject parent, string name, float x, float y) where T : GUIButton
	{
		GameObject go = Obj(parent, name, Gui(x, y), typeof(tk2dSprite), typeof(T));
		// The layer is set before the collider child is made, so the collider inherits layer 12
		// through Obj.
		go.layer = GUILayer;
		GameObject col = Obj(go, "Collider", Gui(x, y), typeof(BoxCollider));
		// Every button's hit box is the same size: 0.3 wide and 0.2 high in GUI units.
		col.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.2f, 0.1f);
		return go.GetComponent<T>();
	}

	/// <summary>
	/// This depends on s_guiCamera already being set for the current Build.
	/// </summary>
	static T MakeScreen<T>(GameObject root, string name, Vector3 pos) where T : GUIScreen
	{
		T screen = Add<T>(root, name, pos);
		screen.m_GUICameraGO = s_guiCamera;
		return screen;
	}

	// A game camera at the side of the level, looking along -x so z runs left to right on screen.
	static GameObject Cam(GameObject root, string name, float y, float z, float size, params Type[] types)
	{
		GameObject go = Obj(root, name, new Vector3(CamX, y, z), typeof(Camera));
		// A camera given any script types is tagged MainCamera, so several cameras carry that tag
		// at once. A bare camera stays Untagged.
		go.tag = 0 < types.Length ? "MainCamera" : "Untagged";
		// A yaw of -90 degrees turns the camera's forward direction from +z to -x, toward the
		// track from x = CamX.
		go.transform.rotation = Quaternion.Euler(0, -90, 0);
		Camera cam = go.GetComponent<Camera>();
		cam.orthographic = true;
		// The size is half the visible height, so the first intro camera at size 10 shows 20 units
		// top to bottom.
		cam.orthographicSize = size;
		foreach (Type t in types)
		{
			go.AddComponent(t);
		}
		return go;
	}

	/// <summary>
	/// The fill callback runs only when the prefab is first made. A later call with the same name
	/// returns the cached object and ignores its fill and types. This is why the three fireworks
	/// use distinct names, while "Objective Text" is shared.
	/// </summary>
	static GameObject Prefab(string name, Action<GameObject> fill, params Type[] types)
	{
		GameObject p;
		if (s_prefabs.TryGetValue(name, out p) && p)
		{
			return p;
		}
		p = EngineHost.Prefab(name, types);
		if (null != fill)
		{
			fill(p);
		}
		// The assignment stores the new object in the cache and also yields it as the return
		// value.
		return s_prefabs[name] = p;
	}

	static AnimationClip Clip(string name, float length)
	{
		// The clip carries only a name and a length. The name is what Animation states are indexed
		// by, as with hover["Hover"] below.
		return new AnimationClip { name = name, length = length };
	}

	static DirectorSpeech Speech(GameObject parent, string key)
	{
		// The speech object is named after its text key.
		DirectorSpeech speech = Add<DirectorSpeech>(parent, key, Vector3.zero);
		speech.m_textKey = key;
		return speech;
	}

	// The ramp zone: a box the ramp is dragged in, the ramp prefab, the jump trigger and the two handles.
	static GameObject BuildRampZone(GameObject root, string name, Vector3 pos)
	{
		// The Ramp component sits on the zone object itself. Its trigger box, sized 2 x 4 x 12
		// around pos (0, 2, 25), covers z 19 to 31 and y 0 to 4.
		Ramp ramp = Add<Ramp>(root, name, pos);
		BoxCollider box = ramp.gameObject.AddComponent<BoxCollider>();
		box.size = new Vector3(2, 4, 12);
		box.isTrigger = true;
		// The ramp prefab is scaled once, when it is first made. Later levels reuse it as it is.
		ramp.m_rampPrefab = Prefab("Ramp", p => p.transform.localScale = new Vector3(2, 0.2f, 1), typeof(BoxCollider), typeof(MeshRenderer));
		// For pos (0, 2, 25) the jump trigger lands at (0, 4, 31), the far top edge of the zone
		// box.
		GameObject jump = Obj(ramp.gameObject, "Jump Trigger", pos + new Vector3(0, 2, 6), typeof(BoxCollider));
		jump.GetComponent<BoxCollider>().isTrigger = true;
		ramp.m_jumpTrigger = jump;
		// Both control points start at the zone's centre.
		ramp.m_controlPoint1GO = Obj(ramp.gameObject, "Control Point 1", pos, typeof(tk2dSprite), typeof(ControlPoint));
		ramp.m_controlPoint2GO = Obj(ramp.gameObject, "Control Point 2", pos, typeof(tk2dSprite), typeof(ControlPoint));
		return ramp.gameObject;
	}

	// Speedo, timer, score, boost gauge, the upgrades label over the car, the driving buttons, the black bars.
	static void BuildHud(GameObject root)
	{
		GUISpeedo speedo = Add<GUISpeedo>(root, "Speedo", Gui(-1.2f, 0.6f));
		// The KPH and MPH sprites are stacked at the same spot, each carrying its own unit label.
		speedo.m_speedoKPHHD = Obj(speedo.gameObject, "Speedo KPH", Gui(-1.2f, 0.6f), typeof(tk2dSprite));
		speedo.m_speedoMPHHD = Obj(speedo.gameObject, "Speedo MPH", Gui(-1.2f, 0.6f), typeof(tk2dSprite));
		speedo.m_speedoKPHHD.AddComponent<TextMesh>().text = "KPH";
		speedo.m_speedoMPHHD.AddComponent<TextMesh>().text = "MPH";
		Obj(root, "Speedo Needle", Gui(-1.2f, 0.6f), typeof(tk2dSprite), typeof(GUISpeedoNeedle));
		// This is a GUIText, so its position is read in viewport units. (0.5, 0.95) means top
		// centre, and it is not placed through Gui.
		Obj(root, "GUISpeed", new Vector3(0.5f, 0.95f, 0), typeof(GUIText), typeof(GUISpeed));

		GameObject timerGO = Obj(root, "GUITimer", Gui(0, 0.85f), typeof(Animation), typeof(MeshRenderer), typeof(TextMesh), typeof(GUITimer));
		GUITimer timer = timerGO.GetComponent<GUITimer>();
		timer.m_textMesh = timerGO.GetComponent<TextMesh>();
		timer.m_meshRenderer = timerGO.GetComponent<MeshRenderer>();

		GameObject scoreGO = Obj(root, "GUIScore", Gui(0.9f, 0.85f), typeof(MeshRenderer), typeof(TextMesh), typeof(GUIScore));
		GUIScore guiScore = scoreGO.GetComponent<GUIScore>();
		// GUIScore gets the GUI camera and an offset of 2 units up from the vehicle.
		guiScore.m_GUICamera = s_guiCamera.GetComponent<Camera>();
		guiScore.m_vehicleOffset = new Vector3(0, 2, 0);
		guiScore.m_textMesh = scoreGO.GetComponent<TextMesh>();
		guiScore.m_meshRenderer = scoreGO.GetComponent<MeshRenderer>();
		// Two score items are made, named "Score Item 1" and "Score Item 2". Each holds a "Points"
		// child with a 0.5-second ScoreBounce clip.
		guiScore.m_scoreItemGOs = new GameObject[2];
		for (int i = 0; i < 2; ++i)
		{
			GameObject itemGO = Obj(scoreGO, "Score Item " + (i + 1), Gui(0.9f, 0.85f));
			GameObject textGO = Obj(itemGO, "Points", Gui(0.9f, 0.85f), typeof(Animation), typeof(MeshRenderer), typeof(TextMesh), typeof(GUIScoreItem));
			textGO.GetComponent<Animation>().clip = Clip("ScoreBounce", 0.5f);
			GUIScoreItem item = textGO.GetComponent<GUIScoreItem>();
			item.m_textMesh = textGO.GetComponent<TextMesh>();
			item.m_meshRenderer = textGO.GetComponent<MeshRenderer>();
			guiScore.m_scoreItemGOs[i] = itemGO;
		}

		GUIBoostGauge gauge = Add<GUIBoostGauge>(root, "BoostGauge", Gui(-1.2f, 0.3f));
		// The gauge is given the Transform of its Bar child.
		gauge.m_bar = Obj(gauge.gameObject, "Bar", Gui(-1.2f, 0.3f), typeof(tk2dSprite)).transform;

		GUIUpgradesConsumed upgrades = Add<GUIUpgradesConsumed>(root, "UpgradesConsumed", Vector3.zero);
		// Both labels sit at the world origin, not at a Gui position.
		upgrades.m_singularText = Text(upgrades.gameObject, "Singular", Vector3.zero);
		upgrades.m_pluralText = Text(upgrades.gameObject, "Plural", Vector3.zero);

		CarControls controls = MakeScreen<CarControls>(root, "CarControls", Gui(0, 0));
		// Accelerator and brake sit in the bottom corners at x ±1.2. Boost is beside the
		// accelerator. Eject and the vehicle parachute sit above the corners.
		controls.m_accButton = Button<FlashingButton>(controls.gameObject, "Accelerator", 1.2f, -0.75f);
		controls.m_brakeButton = Button<FlashingButton>(controls.gameObject, "Brake", -1.2f, -0.75f);
		controls.m_boostButton = Button<FlashingButton>(controls.gameObject, "Boost", 0.8f, -0.75f);
		controls.m_ejectButton = Button<FlashingButton>(controls.gameObject, "Eject", 1.2f, -0.35f);
		// The vehicle parachute button is a plain GUIButton; the other driving buttons, apart from
		// Pause and Restart, are FlashingButtons.
		controls.m_vehicleParachuteButton = Button<GUIButton>(controls.gameObject, "Vehicle Parachute", -1.2f, -0.35f);
		controls.m_stuntManParachuteButton = Button<FlashingButton>(controls.gameObject, "Stunt Man Parachute", 0, 0);
		// Pause and Restart sit in the top corners at x ±1.3, y 0.85.
		controls.m_pauseButton = Button<PauseButton>(controls.gameObject, "Pause", -1.3f, 0.85f);
		controls.m_restartButton = Button<GUIButton>(controls.gameObject, "Restart", 1.3f, 0.85f);
	}

	// The director's speech bubble: one bubble a size, each with its text, and the Next button.
	static void BuildDirectorBubble(GameObject root)
	{
		DirectorBubbles bubbles = MakeScreen<DirectorBubbles>(root, "DirectorSpeechBubble", Gui(0, 0.3f));
		// The array holds one slot per index, 0 to 2. Each index is cast to DirectorBubbles.Size,
		// and that value's name is used in the bubble's object name.
		bubbles.m_bubbles = new GameObject[3];
		for (int i = 0; i < 3; ++i)
		{
			DirectorBubbles.Size size = (DirectorBubbles.Size)i;
			bubbles.m_bubbles[i] = Obj(bubbles.gameObject, size + " Bubble", Gui(0, 0.3f), typeof(tk2dSprite));
			// Each bubble gets its own "Text" child.
			Text(bubbles.m_bubbles[i], "Text", Gui(0, 0.3f));
		}
		bubbles.m_nextButton = Button<GUIButton>(bubbles.gameObject, "Next", 0.9f, -0.2f);
		Obj(bubbles.gameObject, "Director Body", Gui(-0.9f, 0.3f), typeof(MeshFilter), typeof(MeshRenderer), typeof(SetUVsForRtT));
	}

	static void BuildFailScreen(GameObject root)
	{
		FailScreen screen = MakeScreen<FailScreen>(root, "FailScreen", Gui(0, 0));
		// The reason text sits above the take text, at y 0.3 and 0.1.
		screen.m_reasonText = Text(screen.gameObject, "Reason", Gui(0, 0.3f));
		screen.m_takeText = Text(screen.gameObject, "Take", Gui(0, 0.1f));
		screen.m_restartButton = Button<GUIButton>(screen.gameObject, "Retry", -0.5f, -0.5f);
		screen.m_bailoutButton = Button<GUIButton>(screen.gameObject, "Bailout", 0.5f, -0.5f);
	}

	// The win screen: score rows, total and credits, trophies, high score, fireworks, play and share buttons.
	static void BuildWinScreen(GameObject root, Score score)
	{
		WinScreen win = MakeScreen<WinScreen>(root, "WinScreen", Gui(0, 0));
		GameObject go = win.gameObject;
		// The win screen carries its own 1-second WinScreenOn clip.
		go.AddComponent<Animation>().clip = Clip("WinScreenOn", 1.0f);
		win.m_score = score;
		// This collider sits at z 1, behind the z-0 GUI, and is set explicitly to layer 0.
		win.m_noCameraInputCollider = Obj(go, "No Camera Input", Gui(0, 0.2f, 1), typeof(BoxCollider)).GetComponent<BoxCollider>();
		win.m_noCameraInputCollider.gameObject.layer = 0;
		win.m_noCameraInputCollider.size = new Vector3(3, 1.2f, 0.1f);
		win.m_fxPrefabs = new GameObject[3];
		for (int i = 0; i < 3; ++i)
		{
			// Each firework prefab's particle settings (emission 5, lifetime 1.5) are applied only
			// when that prefab is first built.
			win.m_fxPrefabs[i] = Prefab("Firework " + i, p => { p.GetComponent<ParticleSystem>().emissionRate = 5; p.GetComponent<ParticleSystem>().startLifetime = 1.5f; },
				typeof(Firework), typeof(ParticleSystem), typeof(FireworkSound));
		}
		win.m_scoreScreenParent = Obj(go, "Score Rows", Gui(-0.6f, 0.4f));
		// The score screen is nested under the "Score Rows" object rather than made directly under
		// the win screen.
		ScoreScreen rows = win.m_scoreScreen = MakeScreen<ScoreScreen>(win.m_scoreScreenParent, "Score Screen", Gui(-0.6f, 0.4f));
		rows.m_score = score;
		rows.m_buttonSpacing = 0.12f;
		rows.m_scrollCollider = Obj(rows.gameObject, "Scroll", Gui(-0.6f, 0.1f, 1), typeof(BoxCollider)).GetComponent<BoxCollider>();
		// One collider serves as both the scroll area and the window-size reference.
		rows.m_windowSizeCollider = rows.m_scrollCollider;
		// The button and tick positions both use the score screen's own transform.
		rows.m_buttonPosition = rows.transform;
		rows.m_tickPosition = rows.transform;
		// Twelve rows are made for Score.ScoreType values 0 to 11. Each row is named after its
		// enum value and holds a "Points" text.
		rows.m_scoreGOs = new GameObject[12];
		for (int i = 0; i < 12; ++i)
		{
			rows.m_scoreGOs[i] = Obj(rows.gameObject, ((Score.ScoreType)i).ToString(), Gui(-0.6f, 0.4f));
			Text(rows.m_scoreGOs[i], "Points", Gui(-0.3f, 0.4f));
		}
		win.m_totalScore = Text(go, "Total", Gui(0.6f, 0.5f));
		win.m_creditsParent = Obj(go, "Credits", Gui(0.6f, 0.3f));
		win.m_credits = Text(win.m_creditsParent, "Credits Text", Gui(0.6f, 0.3f));
		// This array is filled in the trophy loop below, in the same Bronze, Silver, Gold order as
		// the next-trophy sprites.
		win.m_trophies = new GameObject[3];
		HighScoreDisplay high = win.m_highScoreDisplay = Add<HighScoreDisplay>(go, "High Score", Gui(0.6f, 0.1f));
		high.m_highScoreGO = Obj(high.gameObject, "High Score", Gui(0.6f, 0.1f));
		high.m_highScoreText = Text(high.m_highScoreGO, "Label", Gui(0.5f, 0.1f));
		high.m_highScorePoints = Text(high.m_highScoreGO, "Points", Gui(0.7f, 0.1f));
		high.m_newHighScoreGO = Obj(high.gameObject, "New High Score", Gui(0.6f, 0.1f));
		high.m_newHighScoreText = Text(high.m_newHighScoreGO, "Label", Gui(0.6f, 0.1f));
		high.m_nextTrophyParentGO = Obj(high.gameObject, "Next Trophy", Gui(0.6f, 0.1f));
		high.m_nextTrophyText = Text(high.m_nextTrophyParentGO, "Points", Gui(0.7f, 0.1f));
		high.m_nextTrophyGOs = new GameObject[3];
		high.m_nextTrophySprites = new tk2dSprite[3];
		string[] trophies = { "Bronze", "Silver", "Gold" };
		for (int i = 0; i < 3; ++i)
		{
			win.m_trophies[i] = Obj(go, trophies[i] + " Trophy", Gui(0, 0.6f), typeof(tk2dSprite), typeof(Animation));
			win.m_trophies[i].GetComponent<Animation>().clip = Clip("TrophyDrop", 1.0f);
			high.m_nextTrophyGOs[i] = Obj(high.m_nextTrophyParentGO, trophies[i], Gui(0.5f, 0.1f), typeof(tk2dSprite));
			// The sprite arrays run parallel to the object arrays, so index i is the same trophy
			// in each.
			high.m_nextTrophySprites[i] = high.m_nextTrophyGOs[i].GetComponent<tk2dSprite>();
		}
		win.m_sponsorLogo = Obj(go, "Sponsor Logo", Gui(0, -0.3f), typeof(tk2dSprite));
		// Play is placed where the driving screen's accelerator is. The share buttons run left
		// from x -1.2 in steps of 0.4.
		win.m_playButton = Button<GUIButton>(go, "Play", 1.2f, -0.75f);
		win.m_emailButton = Button<GUIButton>(go, "Email", -1.2f, -0.75f);
		win.m_twitterButton = Button<GUIButton>(go, "Twitter", -0.8f, -0.75f);
		win.m_FBButton = Button<GUIButton>(go, "Facebook", -0.4f, -0.75f);
	}

	// The objectives shown while placing ramps, and the Go button hidden with them.
	static void BuildObjectives(GameObject root)
	{
		InGameObjectivesDisplay screen = MakeScreen<InGameObjectivesDisplay>(root, "InGameObjectives", Gui(0, 0.7f));
		// The objective icons are handled by a second component on the same screen object.
		ObjectivesDisplay objectives = screen.gameObject.AddComponent<ObjectivesDisplay>();
		// The Go button is created as a child of the objectives screen object.
		screen.m_goButton = Button<FlashingButton>(screen.gameObject, "Go", 1.2f, -0.75f);
		objectives.m_iconLocator = Obj(screen.gameObject, "Icons", Gui(0, 0.7f)).transform;
		objectives.m_starIconPrefab = Prefab("Star Icon", null, typeof(tk2dSprite));
		objectives.m_noUpgradeIconPrefab = Prefab("No Upgrade Icon", null, typeof(tk2dSprite));
		objectives.m_backFlipIconPrefab = Prefab("Back Flip Icon", null, typeof(tk2dSprite));
		objectives.m_frontFlipIconPrefab = Prefab("Front Flip Icon", null, typeof(tk2dSprite));
		objectives.m_uprightIconPrefab = Prefab("Upright Icon", null, typeof(tk2dSprite));
		objectives.m_plusIconPrefab = Prefab("Plus Icon", null, typeof(tk2dSprite));
		// One text prefab is shared by all four text slots.
		GameObject text = Prefab("Objective Text", null, typeof(MeshRenderer), typeof(TextMesh));
		// These three arrays run in parallel by index, index 0 and index 1.
		objectives.m_maxUpgradesTextPrefab = new[] { text, text };
		objectives.m_maxUpgradesText = new[] { "OBJECTIVES_ADDON", "OBJECTIVES_ADDONS" };
		objectives.m_maxUpgradesTextWidth = new[] { 0.5f, 0.55f };
		objectives.m_bonusTextPrefab = text;
		objectives.m_bonusTextLongPrefab = text;
		objectives.m_bonusText = "CURRENCY_NAME";
		objectives.m_bonusTextLong = "OBJECTIVES_BONUS";
	}

	// One obstacle of each kind, as boxes along the track between the ramp and the landing zone; the flag pole
	// by the landing zone; past it a zoom zone, a metal stretch, a road with its traffic and a hazard.
	static void BuildObstacles(GameObject root)
	{
		// The obstacles are spaced about two to three units apart, from z 40 to 62. That puts them
		// between the ramp zone's end at 31 and the landing zone's start at 65.
		GameObject barrel = Obj(root, "Exploding Barrel", new Vector3(0, 0.5f, 40), typeof(BoxCollider), typeof(ObstacleExplodeOnTouch));
		barrel.GetComponent<BoxCollider>().isTrigger = true;
		// The push point sits at the barrel's z but at y 0, half a unit below the barrel's centre.
		barrel.GetComponent<ObstacleExplodeOnTouch>().m_pushPosition = Obj(barrel, "Push Position", new Vector3(0, 0, 40)).transform;
		Obj(root, "Gas Tank", new Vector3(0, 0.5f, 42), typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer), typeof(AudioSource), typeof(ObstacleExplosive));

		// The visible fence and the broken fence are siblings under the root, not children of the
		// trigger. All three share the same position.
		ObstacleSwapOnTouch fence = Trigger<ObstacleSwapOnTouch>(root, "Fence Trigger", new Vector3(0, 0.5f, 44));
		fence.m_original = Obj(root, "Fence", new Vector3(0, 0.5f, 44), typeof(BoxCollider), typeof(tk2dAnimatedSprite));
		fence.m_swapped = Obj(root, "Broken Fence", new Vector3(0, 0.5f, 44), typeof(Rigidbody), typeof(BoxCollider), typeof(tk2dAnimatedSprite));
		fence.m_resetPhysics = true;
		ObstacleSwapToucherOnTouch scarecrow = Trigger<ObstacleSwapToucherOnTouch>(root, "Scarecrow Trigger", new Vector3(0, 0.5f, 46));
		scarecrow.m_original = Obj(root, "Scarecrow", new Vector3(0, 0.5f, 46), typeof(BoxCollider), typeof(ObstacleRigidbody), typeof(Rigidbody));
		scarecrow.m_swapped = Obj(root, "Fallen Scarecrow", new Vector3(0, 0.5f, 46), typeof(BoxCollider), typeof(tk2dAnimatedSprite));
		ObstacleSpawnOnTouch hay = Trigger<ObstacleSpawnOnTouch>(root, "Hay Trigger", new Vector3(0, 0.5f, 48));
		// The hay bale prefab gets an ObstaclePiece, but only on first build.
		hay.m_prefab = Prefab("Hay Bale", p => p.AddComponent<ObstaclePiece>(), typeof(Rigidbody), typeof(BoxCollider));
		// The spawn locator sits at y 3, 2.5 units above the hay trigger.
		hay.m_spawnLocator = Obj(hay.gameObject, "Spawn Locator", new Vector3(0, 3, 48)).transform;
		Obj(root, "Crate", new Vector3(0, 0.5f, 50), typeof(Rigidbody), typeof(BoxCollider), typeof(ObstaclePiece), typeof(ObstacleRigidbody));

		GameObject tractor = Obj(root, "Tractor", new Vector3(0, 1, 52), typeof(Animation), typeof(BoxCollider), typeof(tk2dAnimatedSprite), typeof(ObstacleRoadVehicle));
		tractor.tag = "RoadVehicle";
		tractor.GetComponent<Animation>().clip = Clip("Drive", 4.0f);
		// Both buses get empty free-wheel lists rather than null.
		Obj(root, "Bus", new Vector3(0, 1.5f, 55), typeof(Rigidbody), typeof(BoxCollider), typeof(ObstacleBus)).GetComponent<ObstacleBus>().m_freeWheels = new WheelDef[0];
		Obj(root, "Rolling Bus", new Vector3(0, 1.5f, 58), typeof(Rigidbody), typeof(BoxCollider), typeof(ObstacleBusRolling)).GetComponent<ObstacleBusRolling>().m_freeWheels = new WheelDef[0];

		GameObject heli = Obj(root, "Helicopter", new Vector3(0, 6, 60), typeof(Rigidbody), typeof(Animation), typeof(PlaySoundOnCollision), typeof(HelicopterHovering));
		Animation hover = heli.GetComponent<Animation>();
		hover.clip = Clip("Hover", 2.0f);
		hover.clip.localPosition = Vector3.zero;
		hover.Play();
		// The state is looked up under the clip's name, "Hover", which is the name Clip gave it.
		hover["Hover"].wrapMode = WrapMode.Loop;
		Obj(heli, "Sprite", new Vector3(0, 6, 60), typeof(BoxCollider), typeof(tk2dSprite));
		Obj(heli, "DamagedSprite", new Vector3(0, 6, 60), typeof(BoxCollider), typeof(tk2dSprite));
		HelicopterBlades blades = Obj(heli, "Blades", new Vector3(0, 7, 60), typeof(BoxCollider), typeof(HelicopterBlades)).GetComponent<HelicopterBlades>();
		// The fill builds a "Blade" child inside the debris prefab, once, when the prefab is first
		// made.
		blades.m_debrisPrefab = Prefab("Rotor Debris", p => Obj(p, "Blade", Vector3.zero, typeof(Rigidbody), typeof(BoxCollider), typeof(HelicopterRotarDebris)));

		GameObject star = Obj(root, "Star", new Vector3(0, 3, 62), typeof(BoxCollider), typeof(SpawnFX), typeof(Pickup));
		star.GetComponent<BoxCollider>().isTrigger = true;
		star.GetComponent<SpawnFX>().m_prefab = Prefab("Star FX", null, typeof(ParticleSystem));
		star.GetComponent<SpawnFX>().m_sound = "";
		// The attract capsule is a child of the star and sits at the same position.
		GameObject attract = Obj(star, "Attract", new Vector3(0, 3, 62), typeof(CapsuleCollider), typeof(AttractTrigger));
		attract.GetComponent<CapsuleCollider>().isTrigger = true;
		star.GetComponent<Pickup>().m_attractTrigger = attract.GetComponent<AttractTrigger>();

		// The flag pole stands at x -4 and z 76, just beyond the landing zone's far edge at 75.
		Animation flag = Obj(root, "Flag Pole", new Vector3(-4, 3, 76), typeof(Animation), typeof(FlagPole)).GetComponent<Animation>();
		flag.AddClip(Clip("FlagPoleSway", 2.0f), "FlagPoleSway");
		flag.AddClip(Clip("FlagExtremeWind", 1.0f), "FlagExtremeWind");
		// Both flag clips loop.
		flag["FlagPoleSway"].wrapMode = flag["FlagExtremeWind"].wrapMode = WrapMode.Loop;
		flag.GetComponent<FlagPole>().m_extremeWind = Wind;
		// The zoom zone sits at z 90, past the landing zone, and zooms to size 12.
		Trigger<ZoomTrigger>(root, "Zoom Zone", new Vector3(0, 5, 90)).m_zoomToSize = 12;
		Trigger<SwapRoadNoiseTrigger>(root, "Metal Track", new Vector3(0, 0.5f, 110));
		RoadTrigger road = Trigger<RoadTrigger>(root, "Road", new Vector3(0, 0.5f, 130));
		GameObject traffic = Obj(root, "Traffic", new Vector3(0, 1, 130), typeof(Animation), typeof(BoxCollider), typeof(tk2dAnimatedSprite), typeof(ObstacleRoadVehicle));
		traffic.tag = "RoadVehicle";
		traffic.GetComponent<Animation>().clip = Clip("Drive", 4.0f);
		traffic.GetComponent<Animation>()["Drive"].wrapMode = WrapMode.Loop;
		road.m_animatedObjects = new[] { traffic };
		// The turn-around triggers sit 4 units before and after the road at z 130.
		road.m_turnAroundTriggers = new[] { Trigger<TurnAroundTrigger>(root, "Turn Around 1", new Vector3(0, 0.5f, 126)).gameObject, Trigger<TurnAroundTrigger>(root, "Turn Around 2", new Vector3(0, 0.5f, 134)).gameObject };
		// The mine at z 160 is the last hazard before the fail zone at 200.
		Trigger<ExplodeTrigger>(root, "Mine", new Vector3(0, 0.5f, 160));
	}

	// A trigger box with the script that reacts to what enters it.
	static T Trigger<T>(GameObject root, string name, Vector3 pos) where T : Component
	{
		T t = Add<T>(root, name, pos);
		// The trigger box is added after the script T, so a single call yields both.
		t.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		return t;
	}

	// The stunt man's four stages, each made from its own prefab.
	static void BuildStuntManSpawner(GameObject root)
	{
		GameObject go = Obj(root, "StuntManSpawner", Vector3.zero, typeof(StuntManSpawner));
		// The eject and fail prefabs receive their tags only when first built.
		go.AddComponent<StuntManEjectSpawner>().m_stuntManEjectPrefab = Prefab("StuntManEject", p => p.tag = "StuntMan", typeof(Rigidbody), typeof(BoxCollider));
		go.AddComponent<StuntManFailSpawner>().m_stuntManFailPrefab = Prefab("StuntManFail", p => p.tag = "StuntManFail", typeof(BoxCollider));
		go.AddComponent<StuntManWinSpawner>().m_stuntManWinPrefab = Prefab("StuntManWin", p =>
		{
			StuntManWin win = p.GetComponent<StuntManWin>();
			// Four dance frames are made. m_flip is true for the even ones (0 and 2) and false for
			// 1 and 3.
			win.m_animatedGameObjects = new StuntManWin.AnimatedWin[4];
			for (int i = 0; i < 4; ++i)
			{
				win.m_animatedGameObjects[i] = new StuntManWin.AnimatedWin { m_gameObject = Obj(p, "Dance " + i, Vector3.zero, typeof(tk2dSprite)), m_flip = 0 == i % 2 };
			}
		}, typeof(StuntManWin));
		go.AddComponent<StuntManParachuteSpawner>().m_stuntManParachutePrefab = Prefab("StuntManParachute", p =>
		{
			GameObject man = Obj(p, "Stunt Man", Vector3.zero, typeof(Rigidbody), typeof(BoxCollider), typeof(ParachuteRider), typeof(StuntManParachuting));
			man.tag = "StuntMan";
			ParachuteRider rider = man.GetComponent<ParachuteRider>();
			// The three poses are ordered lean back, upright, lean forward. All of them sit at the
			// man's origin.
			rider.m_poses = new[] { Obj(man, "Lean Back", Vector3.zero), Obj(man, "Upright", Vector3.zero), Obj(man, "Lean Forward", Vector3.zero) };
			rider.m_head = Obj(man, "Head", new Vector3(0, 0.8f, 0)).transform;
			rider.m_shoulder = Obj(man, "Shoulder", new Vector3(0, 0.5f, 0)).transform;
			// The ropes belong to the prefab root, not to the man, and sit 1.5 units up.
			rider.m_ropes = Obj(p, "Ropes", new Vector3(0, 1.5f, 0));
			man.GetComponent<StuntManParachuting>().m_animatedSprite = Obj(man, "Sprite", Vector3.zero, typeof(tk2dAnimatedSprite)).GetComponent<tk2dAnimatedSprite>();
			// The parachute also carries a StuntManParachuting, with its own sprite 3 units up.
			GameObject chute = Obj(p, "Parachute", new Vector3(0, 3, 0), typeof(Rigidbody), typeof(BoxCollider), typeof(StuntManParachuting));
			chute.GetComponent<StuntManParachuting>().m_animatedSprite = Obj(chute, "Sprite", new Vector3(0, 3, 0), typeof(tk2dAnimatedSprite)).GetComponent<tk2dAnimatedSprite>();
		});
	}
}
