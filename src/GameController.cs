/*
 * Runs one stunt level as a state machine. Awake finds the scene objects and screens the level
 * needs and creates the shared script prefabs if they are not in the scene yet. Start calls
 * ResetGC, which spawns the chosen vehicle and resets every dependent system in a fixed order.
 * Update then dispatches on m_state: from loading and intro cameras, through ramp placement
 * (WaitingForTouch, Touching, WaitingForGoPress), the run (Running, Stopping), Won or Failed, and
 * on to rewards and level select. Two pause layers share Time.timeScale: the in-game pause screen,
 * tracked by m_paused, and the app-paused screen, tracked by that screen's active flag. m_ejected,
 * m_startedMoving and the countdown timers are shared by all state handlers, and ResetGC clears
 * them for each take.
 */
using UnityEngine;

[RequireComponent (typeof(CameraController))]
[RequireComponent (typeof(BonusObjectives))]
[RequireComponent (typeof(VehicleUpgrades))]
public class GameController : MonoBehaviour
{
	/// <summary>
	/// Instantiated in Awake only when no object named "Persistent(Clone)" is found, so reloading
	/// the level does not add a second copy.
	/// </summary>
	public GameObject m_persistentPrefab;
	/// <summary>
	/// Instantiated at the origin when no "GameScripts(Clone)" exists. Otherwise the existing copy
	/// is reused and reactivated two levels deep. TimerSound, WindSounds and EnvironmentSounds are
	/// read from it.
	/// </summary>
	public GameObject m_gameScriptsPrefab;
	/// <summary>
	/// Compared for equality with m_takeNum in ResetGC. With the value 10, m_hintGOs switch on when
	/// the tenth take starts and stay on for later takes, because nothing after Start turns them
	/// off again.
	/// </summary>
	[HideInInspector] public int m_hintNumTakes = 10;
	/// <summary>
	/// Each entry must carry a Ramp component. An empty array marks a level with no ramp placement:
	/// Awake turns bailout off, the camera is reset without ramp positions, and ResetGC sends the
	/// state to WaitingForRunningCamera instead of the touch states.
	/// </summary>
	public GameObject[] m_rampZoneGOs;
	public GameObject[] m_hintGOs;
	/// <summary>
	/// When false, the bailout upgrade ejects the stunt man inside ResetGC as soon as the vehicle
	/// spawns. When true, ejection waits until StartRunning, after the ramps have been placed and
	/// Go has been pressed.
	/// </summary>
	public bool m_bailOutRamps = false;
	/// <summary>
	/// Awake moves this locator's x onto the vehicle spawn's x. Its position is then passed to
	/// StuntManSpawner.Reset on every take.
	/// </summary>
	public Transform m_bailOutLocator;
	[HideInInspector] public bool m_bailOutParachute = true;
	/// <summary>
	/// Applied to Physics.gravity in Awake, when the in-game tutorial starts, and on a reset during
	/// the tutorial. OnDestroy puts back m_defaultGravity, because Physics.gravity is global and
	/// would otherwise carry into the next scene.
	/// </summary>
	public Vector3 m_gravity = new Vector3 (0.0f, -9.81f, 0.0f);
	/// <summary>
	/// Length of the run countdown in seconds. GoToRunningState copies it into m_finishTimer, and
	/// the GUI timer is drawn against it.
	/// </summary>
	[HideInInspector] public float m_finishTime = 20.0f;
	/// <summary>
	/// Counts down from m_finishTime in Running and Stopping. It reaches or passes zero on timeout,
	/// and in Stopping it may be clamped to zero while a stop inside the zone settles.
	/// </summary>
	private float m_finishTimer = 0.0f;
	/// <summary>
	/// Counts down while the vehicle is at rest. It is refilled to RampZoneProperties m_atRestTime
	/// whenever the vehicle moves, so it only runs out after a continuous rest.
	/// </summary>
	private float m_vehicleAtRestTimer = 0.0f;
	/// <summary>
	/// Same continuous-rest countdown as m_vehicleAtRestTimer, but for the ejected stunt man.
	/// </summary>
	private float m_stuntManAtRestTimer = 0.0f;
	/// <summary>
	/// Raw wind for the level. ResetGC copies it into m_currentWind, clamped when the bailout
	/// upgrade is equipped.
	/// </summary>
	public float m_windSpeed = 0.0f;
	/// <summary>
	/// When false, boost works only if the unlimited boost upgrade is equipped. This flag also
	/// decides whether the boost gauge is shown.
	/// </summary>
	[HideInInspector] public bool m_boostAvailable = true;
	/// <summary>
	/// Forced to false in Awake on levels without ramp zones, and passed to the pause screen to
	/// offer bailout.
	/// </summary>
	[HideInInspector] public bool m_bailoutAvailable = true;
	public bool m_flashBrakeInTargetZone = false;
	public bool m_flashBoost = false;
	public bool m_flashEjectButton = false;
	/// <summary>
	/// When set, the first arrival at the swipe camera opens the pause screen, but only until the
	/// save data says the level has been completed.
	/// </summary>
	public bool m_pauseOnSwipeArea = false;
	private Transform m_vehicleSpawnT;
	private GameObject m_vehicle;
	private Rigidbody m_vehicleRB;
	private Car m_car;
	private Obstacle[] m_obstacles;
	private Helicopter[] m_helicopters;
	private Score m_score;
	private LoadingScreen.VehicleDef m_vehicleDef;
	private CameraController m_cameraController;
	private BonusObjectives m_bonusObjectives;
	private CutsceneController m_cutsceneController;
	private InGameTutorial m_inGameTutorial;
	private DirectorSpeech m_directorSpeech;
	private GameObject m_directorSpeechBubble;
	private CarControls m_carControls;
	private GameObject m_stuntManTargetZone;
	private bool m_paused = false;
	/// <summary>
	/// Current step of the flow. Update dispatches on it every frame, and most pause, UI and fail
	/// logic also checks it.
	/// </summary>
	private State m_state;
	/// <summary>
	/// Set once per take by Eject and cleared only by ResetGC. Many branches switch between
	/// following the car and following the ejected stunt man on this flag.
	/// </summary>
	private bool m_ejected = false;
	private GUISpeedo m_speedo;
	private GUISpeedoNeedle m_speedoNeedle;
	private GUITimer m_GUITimer;
	private GUIScore m_GUIScore;
	private ExplodeFX m_explodeFX;
	private DamageFX m_damageFX;
	private StuntManSpawner m_stuntManSpawner;
	/// <summary>
	/// Stays false until the player accelerates or boosts, or a CarControlScript drives the car.
	/// While false the run timer is frozen and the car is held on its brakes.
	/// </summary>
	private bool m_startedMoving = false;
	private WinScreen m_winScreen;
	private FailScreen m_failScreen;
	private GameObject m_pauseScreenGO;
	private PauseScreen m_pauseScreen;
	private GUIUpgradesConsumed m_upgradesConsumed;
	private InGameObjectivesDisplay m_inGameObjectives;
	private CarControlScript m_carControlScript;
	private VehicleUpgrades m_vehicleUpgrades;
	private Ramp[] m_ramps;
	/// <summary>
	/// The ramp taken by CheckStartTouch. It is updated each frame in the Touching state.
	/// </summary>
	private Ramp m_activeRamp;
	/// <summary>
	/// Value restored to Physics.gravity when the tutorial finishes and on destroy.
	/// </summary>
	private static Vector3 m_defaultGravity = new Vector3 (0.0f, -9.81f, 0.0f);
	/// <summary>
	/// Seconds of idle input before something starts flashing to prompt the player.
	/// </summary>
	private float waitBeforeFlashTime = 2.0f;
	/// <summary>
	/// Shared by two prompts. In WaitingForGoPress it counts down to flashing the Go button, and in
	/// Running before the first move it counts down to flashing the accelerator. GoToRunningState
	/// and UpdateTouchingState refill it.
	/// </summary>
	private float m_waitForGOTimer = 0.0f;
	/// <summary>
	/// Once set it is never cleared in this class. After the first brake press, the brake button
	/// stops flashing in later Stopping phases.
	/// </summary>
	private bool m_brakeEverPressed = false;
	private bool m_boostEverPressed = false;
	/// <summary>
	/// Time spent continuously in the air during Running. It is zeroed on landing, and once it
	/// reaches airTimeBeforeFlashEject the eject button starts flashing.
	/// </summary>
	private float m_airTime = 0.0f;
	private float airTimeBeforeFlashEject = 0.5f;
	private GUIBoostGauge m_GUIBoostGauge;
	private LoadoutScreen m_loadoutScreen;
	private AppPausedScreen m_appPausedScreen;
	private LevelSelectScreen m_levelSelectScreen;
	private OptionsScreen m_optionsScreen;
	private RewardScreen m_rewardScreen;
	/// <summary>
	/// Starts at 0, and every ResetGC call adds one, so the first take after Start is take 1. The
	/// fail screen is given m_takeNum + 1.
	/// </summary>
	private int m_takeNum = 0;
	private WindSounds m_windSounds;
	/// <summary>
	/// With the bailout upgrade, wind is limited to ±16. For example, 20 becomes 16, -25 becomes
	/// -16, and 10 stays as it is.
	/// </summary>
	private float maxWindSpeedForBailout = 16.0f;
	/// <summary>
	/// Wind used this take. It is returned by GetWindSpeed and passed to the wind sounds and the
	/// stunt man spawner.
	/// </summary>
	private float m_currentWind;
	/// <summary>
	/// ORed in on each win and never reset by ResetGC. Once any win in this scene reported rewards,
	/// later wins go to the rewards screen as well.
	/// </summary>
	private bool m_anyRewards = false;
	/// <summary>
	/// Holds the most recent non-empty bonus level name reported by CompletedLevel. It survives
	/// resets and steers the post-win flow and the next-level save.
	/// </summary>
	private string bonusLevelUnlocked = string.Empty;
	
	/// <summary>
	/// Each lookup logs an error when something is missing but does not stop. The code after each
	/// check dereferences the result, so a scene must provide every named object and tagged object
	/// listed here.
	/// </summary>
	void Awake ()
	{
		// Check for required systems
		
		GameObject ground = GameObject.FindWithTag ("Ground");
		if (null == ground)
		{
			Debug.LogError ("Couldn't find ground for stunt man to spawn on! Is the ground tagged as Ground?");
		}
		

		// Setup game

		Physics.gravity = m_gravity;
		m_vehicleUpgrades = GetComponent<VehicleUpgrades> ();
		if (null == m_vehicleUpgrades)
		{
			Debug.LogError ("Missing VehicleUpgrades component!");
		}
		if (null == m_bailOutLocator)
		{
			Debug.LogError ("Missing Bail Out Locator!");
		}
		
		if (null == GameObject.Find ("Persistent(Clone)"))
		{
			if (null == m_persistentPrefab)
			{
				Debug.LogError ("Missing Persistent Prefab!");
			}
			GameObject go = Instantiate (m_persistentPrefab) as GameObject;
			if (null == go)
			{
				Debug.LogError ("Failed to create Persistent game object!");
			}
		}
		
		GameObject gameScripts = GameObject.Find ("GameScripts(Clone)");
		if (null == gameScripts)
		{
			if (null == m_gameScriptsPrefab)
			{
				Debug.LogError ("Missing Game Scripts Prefab!");
			}
			gameScripts = Instantiate (m_gameScriptsPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			if (null == gameScripts)
			{
				Debug.LogError ("Failed to create game scripts!");
			}
		}
		else
		{
			// An existing GameScripts copy is reactivated together with its children and
			// grandchildren. Deeper descendants keep whatever active state they already had.
			gameScripts.SetActive (true);
			Transform transform = gameScripts.transform;
			foreach (Transform child in transform)
			{
				child.gameObject.SetActive (true);
				for (int i = 0; i < child.childCount; i++)
				{
					child.GetChild (i).gameObject.SetActive (true);
				}
			}
		}
		
		LoadingScreen loadingScreen = LoadingScreen.m_singleton;
		// The vehicle comes from the loading screen first. If it has none: with the gamebot
		// active, a random owned vehicle is used; otherwise the save's last used vehicle is looked
		// up by name.
		m_vehicleDef = loadingScreen.GetVehicleUntilCompleted ();
		if (null == m_vehicleDef)
		{
			if (LoadingScreen.m_singleton.IsGamebotActive ())
			{
				m_vehicleDef = loadingScreen.GetRandomOwnedVehicle ();
			}
			else
			{
				m_vehicleDef = loadingScreen.GetVehicleDef (SaveGame.m_singleton.m_saveGameData.GetLastVehicleUsed ());
			}
			if (null == m_vehicleDef)
			{
				Debug.LogError ("Failed to get last vehicle used!");
			}
		}
		
		TimerSound timerSound = gameScripts.GetComponent<TimerSound> ();
		if (null == timerSound)
		{
			Debug.LogError ("Failed to find TimerSound component!");
		}
		// TimerSound gets this controller so it can read run state from it.
		timerSound.Init (this);
		
		m_windSounds = gameScripts.GetComponent<WindSounds> ();
		if (null == m_windSounds)
		{
			Debug.LogError ("Failed to find WindSounds component!");
		}

		EnvironmentSounds environmentSounds = gameScripts.GetComponent<EnvironmentSounds> ();
		if (null == environmentSounds)
		{
			Debug.LogError ("Failed to find EnvironmentSounds component!");
		}
		environmentSounds.Init ();
		
		m_cameraController = GetComponent<CameraController> ();
		if (null == m_cameraController)
		{
			Debug.LogError ("Missing Camera Contoller on Game Controller object");
		}
		
		m_bonusObjectives = GetComponent<BonusObjectives> ();
		if (null == m_bonusObjectives)
		{
			Debug.LogError ("Missing Bonus Objectives on Game Controller object");
		}
		
		m_cutsceneController = GetComponent<CutsceneController> ();
		
		m_inGameTutorial = GetComponent<InGameTutorial> ();
		
		m_directorSpeech = GetComponent<DirectorSpeech> ();
		m_directorSpeechBubble = GameObject.Find ("DirectorSpeechBubble");
		if (null == m_directorSpeechBubble)
		{
			Debug.LogError ("Missing DirectorSpeechBubble!");
		}
		
		// Levels without ramp zones cannot run bailout. Awake turns the flag off instead of
		// failing later, and logs the error.
		int numRampZones = m_rampZoneGOs.Length;
		bool hasNoRampZones = (0 == numRampZones);
		if (hasNoRampZones)
		{
			if (m_bailoutAvailable)
			{
				Debug.LogError ("Bailout available in Game Controller when there are no ramps (not supported)!");
				m_bailoutAvailable = false;
			}
		}
		else
		{
			m_ramps = new Ramp[numRampZones];
			for (int i = 0; i < numRampZones; i++)
			{
				m_ramps[i] = m_rampZoneGOs[i].GetComponent<Ramp> ();
				if (null == m_ramps[i])
				{
					Debug.LogError ("Missing Ramp component on ramp " + i);
				}
			}
		}
		
		if (hasNoRampZones)
		{
			// With no ramps, the camera reset gets true and no positions. With ramps, the flag is
			// whether a cutscene controller exists, and the positions are those of the ramp zone
			// objects in array order.
			m_cameraController.ResetCameraController (true, null);
		}
		else
		{
			Vector3[] rampPositions = new Vector3[numRampZones];
			for (int i = 0; i < numRampZones; i++)
			{
				rampPositions[i] = m_rampZoneGOs[i].transform.position;
			}
			m_cameraController.ResetCameraController (null != m_cutsceneController, rampPositions);
		}
		
		GameObject vehicleSpawn = GameObject.FindWithTag ("Respawn");
		if (null == vehicleSpawn)
		{
			Debug.LogError ("Missing Vehicle Spawn");
		}
		m_vehicleSpawnT = vehicleSpawn.transform;
		Vector3 bailOutLocatorPos = m_bailOutLocator.position;
		// Only x is copied from the vehicle spawn. The locator keeps its own height and depth, so
		// the stunt man bails out in line with the spawn.
		bailOutLocatorPos.x = m_vehicleSpawnT.position.x;
		m_bailOutLocator.position = bailOutLocatorPos;
		
		GameObject scoreGO = GameObject.Find ("Score");
		if (null == scoreGO)
		{
			Debug.LogError ("Missing Score GameObject");
		}
		m_score = scoreGO.GetComponent<Score> ();

		GameObject speedoGO = GameObject.Find ("Speedo");
		if (null == speedoGO)
		{
			Debug.LogError ("Missing Speedo GameObject");
		}
		m_speedo = speedoGO.GetComponent<GUISpeedo> ();
		m_speedo.Init ();

		GameObject speedoNeedleGO = GameObject.Find ("Speedo Needle");
		if (null == speedoNeedleGO)
		{
			Debug.LogError ("Missing Speedo Needle GameObject");
		}
		m_speedoNeedle = speedoNeedleGO.GetComponent<GUISpeedoNeedle> ();
		if (null == m_speedoNeedle)
		{
			Debug.LogError ("Missing GUI Speedo Needle component");
		}
		
		GameObject guiTimerGO = GameObject.Find ("GUITimer");
		if (null == guiTimerGO)
		{
			Debug.LogError ("Missing GUITimer GameObject");
		}
		m_GUITimer = guiTimerGO.GetComponent<GUITimer> ();
		if (null == m_GUITimer)
		{
			Debug.LogError ("Missing GUITimer component");
		}
		
		GameObject guiScoreGO = GameObject.Find ("GUIScore");
		if (null == guiScoreGO)
		{
			Debug.LogError ("Missing GUIScore GameObject");
		}
		m_GUIScore = guiScoreGO.GetComponent<GUIScore> ();
		if (null == m_GUIScore)
		{
			Debug.LogError ("Missing GUIScore component");
		}
		
		GameObject explodeFXGo = GameObject.Find ("ExplodeFX");
		if (null == explodeFXGo)
		{
			Debug.LogError ("Missing ExplodeFX GameObject");
		}
		m_explodeFX = explodeFXGo.GetComponent<ExplodeFX> ();
		if (null == m_explodeFX)
		{
			Debug.LogError ("Missing ExplodeFX component");
		}
		m_damageFX = explodeFXGo.GetComponent<DamageFX> ();
		if (null == m_damageFX)
		{
			Debug.LogError ("Missing DamageFX component");
		}

		GameObject stuntManSpawnerGO = GameObject.Find ("StuntManSpawner");
		if (null == stuntManSpawnerGO)
		{
			Debug.LogError ("Missing StuntManSpawner GameObject");
		}
		m_stuntManSpawner = stuntManSpawnerGO.GetComponent<StuntManSpawner> ();

		GameObject carControlsGo = GameObject.Find ("CarControls");
		if (null == carControlsGo)
		{
			Debug.LogError ("Missing CarControls GameObject");
		}
		m_carControls = carControlsGo.GetComponent<CarControls> ();

		m_stuntManTargetZone = GameObject.FindGameObjectWithTag ("StuntManLandingZone");
		if (null == m_stuntManTargetZone)
		{
			Debug.LogError ("Missing StuntManLandingZone GameObject");
		}

		GameObject winScreenGO = GameObject.Find ("WinScreen");
		if (null == winScreenGO)
		{
			Debug.LogError ("Missing WinScreen!");
		}
		m_winScreen = winScreenGO.GetComponent<WinScreen> ();
		if (null == m_winScreen)
		{
			Debug.LogError ("Missing Win Screen component!");
		}
		// All result, upgrade and objective panels start hidden. ResetGC and the state handlers
		// show them when their state is reached.
		m_winScreen.Hide ();
		
		GameObject failScreenGO = GameObject.Find ("FailScreen");
		if (null == failScreenGO)
		{
			Debug.LogError ("Missing FailScreen!");
		}
		m_failScreen = failScreenGO.GetComponent<FailScreen> ();
		if (null == m_failScreen)
		{
			Debug.LogError ("Missing Fail Screen component!");
		}
		m_failScreen.Hide ();
		
		m_pauseScreenGO = GameObject.Find ("PauseScreen");
		if (null == m_pauseScreenGO)
		{
			Debug.LogError ("Missing PauseScreen!");
		}
		m_pauseScreen = m_pauseScreenGO.GetComponent<PauseScreen> ();
		if (null == m_pauseScreen)
		{
			Debug.LogError ("Missing Pause Screen component!");
		}
		
		GameObject upgradesConsumedGO = GameObject.Find ("UpgradesConsumed");
		if (null == upgradesConsumedGO)
		{
			Debug.LogError ("Missing UpgradesConsumed!");
		}
		m_upgradesConsumed = upgradesConsumedGO.GetComponent<GUIUpgradesConsumed> ();
		if (null == m_upgradesConsumed)
		{
			Debug.LogError ("Missing GUIUpgradesConsumed component!");
		}
		m_upgradesConsumed.Hide ();
		
		GameObject inGameObjectivesGO = GameObject.Find ("InGameObjectives");
		if (null == inGameObjectivesGO)
		{
			Debug.LogError ("Missing InGameObjectives!");
		}
		m_inGameObjectives = inGameObjectivesGO.GetComponent<InGameObjectivesDisplay> ();
		if (null == m_inGameObjectives)
		{
			Debug.LogError ("Missing InGameObjectivesDisplay component!");
		}
		m_inGameObjectives.Hide ();
		
		m_carControlScript = GetComponent<CarControlScript> ();
		
		GameObject boostGaugeGO = GameObject.Find ("BoostGauge");
		if (null == boostGaugeGO)
		{
			Debug.LogError ("Missing BoostGauge!");
		}
		m_GUIBoostGauge = boostGaugeGO.GetComponent<GUIBoostGauge> ();
		if (null == m_GUIBoostGauge)
		{
			Debug.LogError ("Missing GUI Boost Gauge component!");
		}
		
		GameObject loadoutGO = GameObject.Find ("LoadOutScreen");
		if (null == loadoutGO)
		{
			Debug.LogError ("Missing LoadOutScreen!");
		}
		m_loadoutScreen = loadoutGO.GetComponent<LoadoutScreen> ();
		if (null == m_loadoutScreen)
		{
			Debug.LogError ("Missing Loadout Screen component!");
		}
		
		GameObject appPausedGO = GameObject.Find ("AppPausedScreen");
		if (null == appPausedGO)
		{
			Debug.LogError ("Missing AppPausedScreen!");
		}
		m_appPausedScreen = appPausedGO.GetComponent<AppPausedScreen> ();
		if (null == m_appPausedScreen)
		{
			Debug.LogError ("Missing App Paused Screen component!");
		}
		
		GameObject levelSelectGO = GameObject.Find ("LevelSelectScreen");
		if (null == levelSelectGO)
		{
			Debug.LogError ("Missing LevelSelectScreen!");
		}
		m_levelSelectScreen = levelSelectGO.GetComponent<LevelSelectScreen> ();
		if (null == m_levelSelectScreen)
		{
			Debug.LogError ("Missing Level Select Screen component!");
		}

		GameObject optionsGO = GameObject.Find ("OptionsScreen");
		if (null == optionsGO)
		{
			Debug.LogError ("Missing OptionsScreen!");
		}
		m_optionsScreen = optionsGO.GetComponent<OptionsScreen> ();
		if (null == m_optionsScreen)
		{
			Debug.LogError ("Missing Options Screen component!");
		}
		
		GameObject rewardGO = GameObject.Find ("RewardScreen");
		if (null == rewardGO)
		{
			Debug.LogError ("Missing RewardScreen!");
		}
		m_rewardScreen = rewardGO.GetComponent<RewardScreen> ();
		if (null == m_rewardScreen)
		{
			Debug.LogError ("Missing Reward Screen component!");
		}
		DirectorBubbles directorBubbles = m_directorSpeechBubble.GetComponent<DirectorBubbles> ();
		if (null == directorBubbles)
		{
			Debug.LogError ("Missing DirectorBubbles component!");
		}
		// The reward screen shares the DirectorBubbles component found on the director speech
		// bubble object.
		m_rewardScreen.Init (directorBubbles);
		
		GameObject guiBlackBars = GameObject.Find ("GUIBlackBars");
		if (null == guiBlackBars)
		{
			Debug.LogError ("Missing GUIBlackBars!");
		}
		// The black bars object is deactivated here. Later show and hide calls for the bars go
		// through the camera controller.
		guiBlackBars.SetActive (false);
	}
	
	/// <summary>
	/// Runs after every Awake in the scene. Obstacles and helicopters are collected once, from
	/// those present at this point. ResetGC resets each obstacle per take, and the win check scans
	/// the helicopters.
	/// </summary>
	void Start ()
	{
		m_obstacles = FindObjectsOfType (typeof (Obstacle)) as Obstacle[];
		m_helicopters = FindObjectsOfType (typeof (Helicopter)) as Helicopter[];
		
		// Upgrades must be initialised before ResetGC, which reads their flags to clamp wind, size
		// boost and decide on bailout.
		m_vehicleUpgrades.Init ();
		
		// Enable in game hints after a few takes
		for (int i = 0; i < m_hintGOs.Length; i++)
		{
			m_hintGOs[i].SetActive (false);
		}
		// First take: no analytics and no camera reset. Start then overrides the state that
		// ResetGC chose.
		ResetGC (false, false);
		
		m_pauseScreenGO.SetActive (false);
		
		bool isCutsceneActive = IsCutsceneActive ();
		m_loadoutScreen.Init (m_rewardScreen, isCutsceneActive);
		m_loadoutScreen.Hide ();
		m_optionsScreen.Init (m_rewardScreen);
		m_optionsScreen.Hide ();
		m_rewardScreen.Hide ();

		m_carControls.DisableRestartButton ();
		// With a cutscene, the intro camera starts now and the state stays
		// WaitingForRunningCamera, as set by ResetGC. Otherwise the flow waits for the loading
		// screen, with the objectives panel prepared but hidden.
		if (isCutsceneActive)
		{
			m_cameraController.StartIntro ();
		}
		else
		{
			m_inGameObjectives.Init ();
			m_inGameObjectives.Hide ();
			m_carControls.DisablePauseButton ();
			m_state = State.WaitingForLoadingScreen;
		}
		
		// The speech bubble is hidden when there is no DirectorSpeech component or a cutscene is
		// running.
		if (null == m_directorSpeech || isCutsceneActive)
		{
			m_directorSpeechBubble.SetActive (false);
		}
		else
		{
			m_directorSpeech.Show (true, false);
		}
		
		if (LoadingScreen.m_singleton.IsStadiumLevel ())
		{
			SoundSystem.m_singleton.StartEvent (SoundSystem.GroupType.Ambient, "Crowd_Cheer");
		}
		
		// AppPause returns early when the app-paused screen's active state already matches. This
		// call therefore only acts if that screen was left showing.
		AppPause (false);
		m_levelSelectScreen.SetPaused (false);
		m_levelSelectScreen.Hide ();

		SaveGame.m_singleton.TriggerSave (true, Application.loadedLevelName);
		
		LevelTime.m_singleton.Restart ();
		
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		// The permission prompt is only asked on the level named "FarmLevel3". The asked flag is
		// stored before the alert is queued, so it is raised at most once per save.
		if (! saveGameData.GetAskedFBScoresPerm () && Application.loadedLevelName == "FarmLevel3")
		{
			saveGameData.SetAskedFBScoresPerm ();
			AlertManager.m_singleton.Add (Language.Get ("FB_LOGIN_TITLE"), Language.Get ("FB_LOGIN_REQUEST"), 
				new string[] { Language.Get ("FB_LOGIN_YES"), Language.Get ("FB_LOGIN_NO") }, 
				new System.Action[] { FBScorePermOkClicked, null }, null);
		}
	}
	
	/// <summary>
	/// Bound to the first alert button. The second button has a null action and does nothing.
	/// </summary>
	void FBScorePermOkClicked ()
	{
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		saveGameData.SetAllowedFBScores ();
		FBManager.m_singleton.GetUserInfo ();
	}
	
	/// <summary>
	/// Time.timeScale and Physics.gravity are global. They are restored here so a level left while
	/// paused or under custom gravity does not affect the next scene.
	/// </summary>
	void OnDestroy ()
	{
		m_loadoutScreen.DeInit ();
		if (null == m_cutsceneController)
		{
			m_inGameObjectives.DeInit ();
		}
		if (m_car)
		{
			m_car.StopEngine ();
		}
		Object.Destroy (m_vehicle);
		m_vehicle = null;
		
		m_ramps = null;
		
		Time.timeScale = 1.0f;
		Physics.gravity = m_defaultGravity;
	}
	
	/// <summary>
	/// Starts a new take. It logs analytics when asked, resets pause and timers, destroys the old
	/// vehicle, resets ramps and upgrades, then spawns the vehicle and resets every system that
	/// holds a vehicle reference. Both Start and every restart, vehicle change and fail-screen
	/// restart go through here.
	/// </summary>
	private void ResetGC (bool resetCamera, bool logReset)
	{
		if (logReset)
		{
			bool parachuteActivated = m_car && m_car.HasParachuteBeenActive ();
			// Analytics get the finish timer as it stands before it is cleared below, along with
			// the take number before the increment.
			Analytics.LevelReset (LevelTime.m_singleton.GetLevelTimeInMins (), m_takeNum, m_finishTimer, m_vehicleDef.m_vehicleName, 
				m_vehicleUpgrades, parachuteActivated, m_stuntManSpawner.HasParachuteEverBeenSpawned ());
		}
		
		// Initial state only: the bailout branch and the no-ramp check at the end may replace it.
		if (null != m_cutsceneController)
		{
			m_state = State.WaitingForRunningCamera;
		}
		else
		{
			m_state = State.WaitingForTouch;
		}
		
		m_winScreen.Hide ();
		m_failScreen.Hide ();
		m_pauseScreenGO.SetActive (false);
		// Unpause restores the time scale and sound categories and hides the pause screen. It runs
		// before the vehicle is destroyed, so its UI choices use the state set just above.
		Unpause ();

		m_finishTimer = 0.0f;
		m_ejected = false;
		// The hint check after this uses equality, so the hints switch on exactly once, at the
		// take whose number equals m_hintNumTakes.
		m_takeNum++;
		
		if (m_hintNumTakes == m_takeNum)
		{
			for (int i = 0; i < m_hintGOs.Length; i++)
			{
				m_hintGOs[i].SetActive (true);
			}
		}
		
		if (m_car)
		{
			m_car.StopEngine ();
		}
		
		// References are cleared before the Destroy call. Unity destroys objects only at the end
		// of the frame, so the old vehicle may still exist while the new one is being set up.
		m_car = null;
		m_vehicleRB = null;
		Object.Destroy (m_vehicle);
		m_vehicle = null;
		
		// m_ramps stays null on levels with no ramp zones, so this loop is skipped there.
		if (null != m_ramps)
		{
			for (int i = 0; i < m_ramps.Length; i++)
			{
				m_ramps[i].ResetRamp ();
			}
		}
		
		System.GC.Collect ();
		
		// Upgrades consumed by the previous take are disabled before the car is reset with the
		// upgrade set.
		m_vehicleUpgrades.DisableConsumedUpgrades ();
		
		if (null == m_cutsceneController)
		{
			m_upgradesConsumed.Show (this, m_vehicleUpgrades.GetUpgradesWillBeConsumedCount (), true);
		}

		// The wind clamp applies only with the bailout upgrade. Without it, any wind value from
		// the inspector is used as it is.
		m_currentWind = m_windSpeed;
		if (m_vehicleUpgrades.m_bailout)
		{
			if (maxWindSpeedForBailout < m_currentWind)
			{
				m_currentWind = maxWindSpeedForBailout;
			}
			else if (m_currentWind < -maxWindSpeedForBailout)
			{
				m_currentWind = -maxWindSpeedForBailout;
			}
		}
		m_windSounds.SetWindSpeed (m_currentWind);
		
		m_vehicle = Instantiate (m_vehicleDef.m_vehiclePrefab, m_vehicleSpawnT.position, m_vehicleSpawnT.rotation) as GameObject;
		if (null == m_vehicle)
		{
			Debug.LogError ("Failed to spawn vechicle!");
		}
		
		m_vehicleRB = (Rigidbody)m_vehicle.GetComponentInChildren (typeof (Rigidbody));
		if (null == m_vehicleRB)
		{
			Debug.LogError ("Failed to find vehicle rigidbody!");
		}
		
		// The first Car found is the vehicle. A second Car, if present, is attached as its
		// trailer, and any further Car components are ignored.
		Car[] cars = m_vehicle.GetComponentsInChildren<Car> ();
		m_car = cars[0];
		if (null == m_car)
		{
			Debug.LogError ("Failed to find Car script!");
		}
		if (1 < cars.Length)
		{
			m_car.SetTrailer (cars[1]);
		}

		// Boost is enabled when the level allows it or the unlimited boost upgrade is equipped.
		m_car.Reset (this, (m_boostAvailable || m_vehicleUpgrades.m_unlimitedBoost), true, m_vehicleUpgrades, true);

		// Keep the car still until the player starts, except in the in game tutorial
		if (!IsInGameTutorial ())
		{
			m_car.ApplyBrakes ();
		}
		// Car controls and the stunt man spawner get the new vehicle, its rigidbody and the
		// spawner. This must happen before Score resets, because Score takes the car and the
		// spawner.
		m_carControls.Reset (m_vehicle, m_vehicleRB, m_car, m_vehicleUpgrades.m_stuntManParachute, m_stuntManSpawner);

		m_stuntManSpawner.Reset (m_vehicle, m_vehicleRB, (null != m_bailOutLocator ? m_bailOutLocator.position : Vector3.zero), m_currentWind);
		m_explodeFX.Reset (m_vehicle, m_vehicleRB, m_car.GetDebrisPrefab (), m_car.GetExplodeFXLocator ());
		m_damageFX.Reset (m_vehicle, m_vehicleRB, m_car);
		for (int i = 0; i < m_obstacles.Length; i++)
		{
			m_obstacles[i].ResetObstacle (m_score);
		}
		
		// Score is last as long as trailer has been created etc
		m_score.ResetScore (this, m_bonusObjectives, m_vehicleUpgrades, m_car, m_stuntManSpawner);

		// Init objectives here as score needs to reset first
		if (IsInGameTutorial ())
		{
			m_inGameTutorial.Init (m_score, m_carControls, m_vehicleRB);
		}

		m_carControls.EnablePauseButton ();
		// Restart is offered only once the intro is over, with no cutscene and no tutorial. The
		// bailout branch below enables it anyway.
		if (m_cameraController.IsIntroOver () && null == m_cutsceneController && ! IsInGameTutorial ())
		{
			m_carControls.EnableRestartButton ();
		}

		m_GUIBoostGauge.SetCar (m_car);
		
		// Game UI is hidden until the run starts. GoToRunningState or the no-ramp reset below
		// shows it again.
		DisableGameUI ();

		// Bail out specifc code
		// Note if bail out via ramp the camera is set up before the stunt man is spawned... 
		// so needs to be after car has been spawned
		if (m_vehicleUpgrades.m_bailout && ! m_bailOutRamps)
		{
			m_carControls.EnableRestartButton ();
			
			m_cameraController.StartRunning ();
			
			GoToRunningState ();
			
			Eject (true);
			m_cameraController.StartFalling ();
			
			if (m_bailOutParachute)
			{
				PullParachute ();
			}
		}
		else if (resetCamera)
		{
			// On ramp levels a reset goes back to the swipe camera so ramps can be placed again.
			// Without ramps, the UI and the running camera start straight away.
			if (HasRampZone ())
			{
				m_cameraController.BackToSwipe ();
			}
			else
			{
				EnableGameUI ();
				m_cameraController.StartRunning ();

				if (IsInGameTutorial ())
				{
					Physics.gravity = m_gravity;
				}
			}
		}
		
		// This also runs after the bailout branch. On a level with no ramp zones the state becomes
		// WaitingForRunningCamera again, and GoToRunningState runs once more when the camera
		// reports running.
		if (! HasRampZone ())
		{
			m_state = State.WaitingForRunningCamera;
		}
	}
	
	/// <summary>
	/// Entered from WaitingForRunningCamera or IntroCams right after GoToRunningState. It hides
	/// timer and score and restores custom gravity while the tutorial drives play.
	/// </summary>
	private void GoToInGameTutorial ()
	{
		m_state = State.InGameTutorial;
		
		Physics.gravity = m_gravity;
		
		m_carControls.DisableRestartButton ();
		
		m_GUITimer.Disable ();
		m_GUIScore.Disable ();
		
		m_inGameTutorial.StartTutorial ();
	}
	
	/// <summary>
	/// Broadly in flow order: loading and intro, ramp placement, waiting for the camera, the run,
	/// the outcome, then rewards and next-level or credits. Update has no handler for
	/// GoingToCredits.
	/// </summary>
	private enum State
	{
		WaitingForLoadingScreen,
		DirectorsSpeech,
		IntroCams,
		InGameTutorial,
		WaitingForTouch,
		Touching,
		WaitingForGoPress,
		WaitingForRunningCamera,
		Running,
		Stopping,
		Failed,
		Won,
		WaitingForRewards,
		Rewards,
		WaitingForNextLevelSelect,
		GoingToCredits
	}

	/// <summary>
	/// Only the paused notification is handled. When the pause button is usable, the in-game pause
	/// screen is opened; otherwise the app-paused screen is opened. Resuming is left to that
	/// screen's Resume result, read in UpdateAppPaused.
	/// </summary>
	void OnApplicationPause (bool paused)
	{
		if (paused && ! m_paused)
		{
			if (m_carControls.IsPauseButtonEnabled ())
			{
				Pause (false, false);
			}
			else
			{
				AppPause (true);
			}
		}
	}
	
	/// <summary>
	/// The early return makes repeated calls with the same value do nothing. The "master" sound
	/// category is paused here, while in-game Pause only pauses "Sounds" and "music".
	/// </summary>
	private void AppPause (bool pause)
	{
		if (m_appPausedScreen.IsActive () == pause)
		{
			return;
		}
		
		SoundSystem soundSystem = SoundSystem.m_singleton;
		soundSystem.SetPauseEventCategory (pause, "master");
		
		// Only the screens that own the current end-of-level state are told about the pause. Other
		// states rely on the time scale and the camera pause.
		switch (m_state)
		{
		case State.Failed:
			m_failScreen.SetPaused (pause);
			break;
		
		case State.Won:
			m_winScreen.SetPaused (pause);
			break;
			
		case State.WaitingForNextLevelSelect:
			m_levelSelectScreen.SetPaused (pause);
			break;
		
		case State.Rewards :
			m_rewardScreen.SetPaused (pause);
			break;
			
		}
		
		PopupDisplay.m_singleton.SetPaused (pause);
		
		if (pause)
		{
			m_carControls.DisablePauseButton ();
			m_carControls.DisableRestartButton ();

			Time.timeScale = 0.0f;
			m_cameraController.SetPaused (true);
			
			if (IsInGameTutorial ())
			{
				m_inGameTutorial.SetPaused (true);
			}
			m_inGameObjectives.Hide ();
			if (State.DirectorsSpeech == m_state)
			{
				m_directorSpeech.Hide ();
			}
			
			m_appPausedScreen.Show ();
		}
		else
		{
			m_appPausedScreen.Hide ();

			// On resume, the pause button comes back only in states where play can be paused: not
			// during loading, speech, intro, the end screens or a cutscene. Restart comes back
			// under the same rule as Unpause.
			if (State.WaitingForLoadingScreen != m_state && State.GoingToCredits != m_state &&
				State.WaitingForNextLevelSelect != m_state && State.Rewards != m_state && 
				State.WaitingForRewards != m_state && State.Won != m_state && 
				State.DirectorsSpeech != m_state && State.IntroCams != m_state && ! IsCutsceneActive ())
			{
				m_carControls.EnablePauseButton ();
				if (m_cameraController.IsIntroOver () && null == m_cutsceneController)
				{
					if (! IsInGameTutorial () || State.Running == m_state || State.Failed == m_state)
					{
						m_carControls.EnableRestartButton ();
					}
				}
			}
			
			// Needs to show so that you can reset vehicle!
			if (m_state == State.Won)
			{
				m_carControls.EnableRestartButton ();
			}
			
			Time.timeScale = 1.0f;
			m_cameraController.SetPaused (false);
			
			if (IsInGameTutorial ())
			{
				m_inGameTutorial.SetPaused (false);
			}
			
			if (m_state == State.WaitingForGoPress)
			{
				// The Go button is re-enabled here because UpdateTouchingState skips
				// EnableGoButton while the app is paused.
				m_inGameObjectives.Show ();
				m_inGameObjectives.EnableGoButton ();
			}
			else if (m_state == State.DirectorsSpeech)
			{
				m_directorSpeech.Show (true, false);
			}
			
			Utils.DisableNavUI ();
		}
	}
	
	/// <summary>
	/// When not paused, the pause button (or back, when the pause button is enabled) opens the
	/// pause screen, except after a win and while a ramp is being dragged. A back press that did
	/// not pause the game, and not on level select, opens the app-paused screen instead. While
	/// paused, it polls the pause screen for its result.
	/// </summary>
	private void UpdatePause ()
	{
		if (! m_paused)
		{
			if (State.Won != m_state && State.WaitingForRewards != m_state && State.Rewards != m_state && 
				State.WaitingForNextLevelSelect != m_state && State.GoingToCredits != m_state && State.Touching != m_state && 
				(m_carControls.WasPauseJustPressed () || (Utils.IsBackPressed () && m_carControls.IsPauseButtonEnabled ())))
			{
				Pause (true, false);
			}
			
			// The check on m_paused stops one back press from opening both screens: if the first
			// block paused the game, this one is skipped.
			if (State.WaitingForNextLevelSelect != m_state && ! m_paused && ! m_appPausedScreen.IsActive () && Utils.IsBackPressed ()) 
			{
				AppPause (true);
			}
		} 
		else
		{
			PauseScreen.PauseScreenResult result = m_pauseScreen.GetResult ();
			
			switch (result)
			{
			// The selected vehicle is saved as last used whether or not it changed. The comparison
			// is by reference, so only a different definition object starts a new take; otherwise
			// the game simply resumes.
			case PauseScreen.PauseScreenResult.ChangeVehicle :
				LoadingScreen.VehicleDef vehicleDef = m_loadoutScreen.GetSelectedVehicleDef ();
				SaveGame saveGame = SaveGame.m_singleton;
				SaveGameData saveGameData = saveGame.m_saveGameData;
				saveGameData.StoreLastVehicleUsed (vehicleDef.m_vehicleName);
				saveGame.TriggerSave (false, Application.loadedLevelName);

				if (vehicleDef != m_vehicleDef)
				{
					SetVehicle (vehicleDef);
				}
				else
				{
					if (null == m_cutsceneController)
					{
						m_upgradesConsumed.SetLanguage ();
					}
					Unpause ();
				}
				break;
			
			// Reset always starts a new take through SetVehicle, even when the selection is the
			// same vehicle.
			case PauseScreen.PauseScreenResult.Reset :
				LoadingScreen.VehicleDef vehicleDef1 = m_loadoutScreen.GetSelectedVehicleDef ();
				SaveGame saveGame1 = SaveGame.m_singleton;
				SaveGameData saveGameData1 = saveGame1.m_saveGameData;
				saveGameData1.StoreLastVehicleUsed (vehicleDef1.m_vehicleName);
				saveGame1.TriggerSave (false, Application.loadedLevelName);
				SetVehicle (vehicleDef1);
				break;
			
			case PauseScreen.PauseScreenResult.Credits :
				Unpause ();
				GoToCredits ();
				break;
			
			case PauseScreen.PauseScreenResult.ExplodeVehicle :
				// Zero force, position and radius still run the full explosion path, including a
				// fail if the stunt man was not ejected.
				ExplodeVehicle (0.0f, Vector3.zero, 0.0f);
				Unpause ();
				break;
			
			case PauseScreen.PauseScreenResult.DamageVehicle :
				// Removes half of the car's maximum health. For a car with m_maxHealth 100, that
				// is 50 damage.
				m_car.ApplyDamage (0.5f * m_car.m_maxHealth);
				Unpause ();
				break;
			}
		}
	}

	/// <summary>
	/// The flag returned by SetCreditsViewed is sent to analytics, and the credits scene is loaded
	/// with the accumulated level time.
	/// </summary>
	private void GoToCredits ()
	{
		bool firstTime = SaveGame.m_singleton.m_saveGameData.SetCreditsViewed ();
		Analytics.ViewCredits (firstTime);
		
		LoadingScreen.m_singleton.LoadLevel ("Credits", LevelTime.m_singleton.GetLevelTime ());
	}
	
	/// <summary>
	/// The second value becomes ResetGC's resetCamera: false only in WaitingForTouch or
	/// WaitingForGoPress, where the camera is already at the swipe view. Analytics are logged only
	/// if the take was actually played: a playing or failed state plus movement or ejection.
	/// </summary>
	private void SetVehicle (LoadingScreen.VehicleDef vehicleDef)
	{
		if (null == vehicleDef)
		{
			Debug.LogError ("Invalid vehicle vehiclePrefab!");
		}
		
		m_vehicleDef = vehicleDef;
		
		bool keepCamera = State.WaitingForTouch != m_state && State.WaitingForGoPress != m_state;
		
		bool finishedOrStarted = (State.InGameTutorial == m_state || State.Running == m_state || 
			State.Stopping == m_state || State.Failed == m_state) && (m_startedMoving || m_ejected);
	
		ResetGC (keepCamera, finishedOrStarted);
	}
	
	private void ActivatePauseScreen (bool goToBailout)
	{
		m_pauseScreenGO.SetActive (true);
		
		// The close button is offered only while a vehicle exists and the run has started or
		// ended. Before that, the pause screen must be closed through one of its results.
		bool showCloseButton = null != m_vehicle && (State.Running == m_state || State.Stopping == m_state ||
			State.Failed == m_state || State.Won == m_state || State.WaitingForRewards == m_state || 
			State.Rewards == m_state || State.WaitingForNextLevelSelect == m_state);
		m_pauseScreen.Show (m_directorSpeech, showCloseButton, 
			(null == m_cutsceneController && ! IsInGameTutorial ()), m_bailoutAvailable, m_vehicleDef, goToBailout);
	}
	
	/// <summary>
	/// The tutorial is active for the whole level whenever an InGameTutorial component is on this
	/// object, not only while the InGameTutorial state is current.
	/// </summary>
	private bool IsInGameTutorial ()
	{
		return null != m_inGameTutorial;
	}
	
	/// <summary>
	/// Does nothing while paused. When the cutscene controller reports it has finished, the next
	/// level is loaded with a white color.
	/// </summary>
	private void UpdateCutscene ()
	{
		if (m_paused || m_appPausedScreen.IsActive ())
		{
			return;
		}

		if (m_cutsceneController.UpdateState ())
		{
			LoadingScreen.m_singleton.NextLevel (Color.white);
		}
	}
	
	/// <summary>
	/// Runs last in Update, so a resume takes effect after this frame's state handler has already
	/// skipped its work.
	/// </summary>
	private void UpdateAppPaused ()
	{
		if (m_appPausedScreen.IsActive () && m_appPausedScreen.GetResult () == AppPausedScreen.Result.Resume)
		{
			AppPause (false);
		}
	}
	
	/// <summary>
	/// Order matters: input is polled first, then pause, then restart. A restart is applied before
	/// the state handler, so the handler runs against the fresh take in the same frame.
	/// </summary>
	private void Update ()
	{	
		// Nothing is updated while the loading screen is still up
		if (LoadingScreen.m_singleton.IsActive ())
		{
			return;
		}

		m_carControls.UpdateControls ();
		UpdatePause ();

		if (m_carControls.WasRestartJustPressed ())
		{
			SoundSystem.m_singleton.StartEvent (SoundSystem.GroupType.Singleton, "Back");
			// Analytics are logged on restart only when the take was started or ejected while
			// playing. Unlike SetVehicle, Failed is not included here.
			bool finishedOrStarted = (State.InGameTutorial == m_state || State.Running == m_state || State.Stopping == m_state) 
				&& (m_startedMoving || m_ejected);
			ResetGC (true, finishedOrStarted);
		}
		
		switch (m_state)
		{
		case State.WaitingForLoadingScreen :
			UpdateWaitingForLoadingScreen ();
			break;
			
		case State.DirectorsSpeech :
			UpdateDirectorsSpeech ();
			break;
		
		case State.IntroCams :
			UpdateIntroCamsState ();
			break;
		
		case State.InGameTutorial :
			UpdateInGameTutorialState ();
			break;
			
		case State.WaitingForTouch :
			UpdateWaitingForTouchState ();
			break;
		
		case State.Touching :
			UpdateTouchingState ();
			break;
		
		case State.WaitingForGoPress :
			UpdateWaitingForGoPressState ();
			break;
		
		case State.WaitingForRunningCamera :
			UpdateWaitingForRunningCameraState ();
			break;
		
		case State.Running :
			UpdateRunningState ();
			break;
		
		case State.Stopping :
			UpdateStoppingState ();
			break;
			
		case State.Failed :
			UpdateFailedState ();
			break;
		
		case State.Won :
			UpdateWonState ();
			break;
		
		case State.WaitingForRewards :
			UpdateWaitingForRewardsState ();
			break;
		
		case State.Rewards :
			UpdateRewardsState ();
			break;
		
		case State.WaitingForNextLevelSelect :
			UpdateWaitingForNextLevelSelect ();
			break;
		}
		
		UpdateAppPaused ();
	}

	public float GetWindSpeed ()
	{
		return m_currentWind;
	}
	
	/// <summary>
	/// After a fail, the game waits for the ejected stunt man, or else the vehicle, to stay at rest
	/// for m_atRestTime. It then detaches the camera and spawns the fail stunt man. The fail
	/// screen's restart and bailout buttons are handled every frame regardless.
	/// </summary>
	private void UpdateFailedState ()
	{
		if (m_appPausedScreen.IsActive () || m_paused)
		{
			return;
		}
		
		// A car that is still occupied and touching ground is braked each frame so it settles and
		// the rest timer can run.
		if (! m_ejected && m_car && m_car.AnyWheelGrounded ())
		{
			m_car.ApplyBrakes ();
		}
		
		if (! m_stuntManSpawner.IsFailSpawned ())
		{
			if (m_ejected)
			{
				if (m_stuntManSpawner.IsEjectSpawned () && AtRest (m_stuntManSpawner.GetEjectedStuntManRB ()))
				{
					m_stuntManAtRestTimer -= Time.deltaTime;
					// Landing completion also ends the wait early, so a finished landing does not
					// have to sit out the whole at-rest time.
					if (0.0f >= m_stuntManAtRestTimer || m_stuntManSpawner.HasFinishedLanding ())
					{
						m_cameraController.Disconnect ();
						if (m_stuntManSpawner.SpawnStuntManFail ())
						{
							if (m_ejected)
							{
								m_stuntManSpawner.DisableEjectedStuntMan ();
							}
							else
							{
								m_car.Eject (true);
							}
						}
					}
				}
				else
				{
					// Refilling on any movement means the countdown needs continuous rest. With
					// m_atRestTime at 1, a bounce at 0.8s starts the full second again.
					m_stuntManAtRestTimer = RampZoneProperties.m_singleton.m_atRestTime;
				}
			}
			else if (m_vehicle)
			{
				if (AtRest (m_vehicleRB))
				{
					m_vehicleAtRestTimer -= Time.deltaTime;
					if (0.0f >= m_vehicleAtRestTimer)
					{
						m_cameraController.Disconnect ();
						if (m_stuntManSpawner.SpawnStuntManFail ())
						{
							m_car.Eject (true);
						}
					}
				}
				else
				{
					m_vehicleAtRestTimer = RampZoneProperties.m_singleton.m_atRestTime;
				}
			}
		}
		
		if (m_failScreen.RestartPressed ())
		{
			SoundSystem.m_singleton.StartEvent (SoundSystem.GroupType.Singleton, "Confirm");
			ResetGC (true, false);
		}
		else if (m_failScreen.BailoutPressed ())
		{
			// Bailout from the fail screen opens the pause screen with goToBailout set.
			Pause (true, true);
		}
	}

	/// <summary>
	/// Speedo and car controls are always enabled. Timer and score only in Running or Stopping,
	/// since other callers show them elsewhere. The boost gauge only when boost is limited.
	/// </summary>
	private void EnableGameUI ()
	{
		// Speedo
		m_speedo.Enable ();
		m_speedoNeedle.Enable (this);
		
		// Car UI
		m_carControls.EnableCarUI (m_car.IsParachuteAvailable ());

		if (m_state == State.Running || m_state == State.Stopping)
		{		
			// Timer
			m_GUITimer.Enable (m_finishTimer, m_finishTime);
			
			// Score
			m_GUIScore.Enable (this, m_score.GetTotalScore (), m_score.GetLastScoreColor ());
		}
		
		if (m_boostAvailable && !m_vehicleUpgrades.m_unlimitedBoost)
		{
			m_GUIBoostGauge.Enable ();
		}
	}

	private void DisableGameUI ()
	{
		DisableCarUI ();

		// Timer
		m_GUITimer.Disable ();
		
		// Score
		m_GUIScore.Disable ();
	}
	
	private void DisableCarUI ()
	{
		// Speedo
		m_speedo.Disable ();
		m_speedoNeedle.Disable ();
		
		// Car UI
		m_carControls.Disable ();
		
		m_GUIBoostGauge.Disable ();
	}
	
	/// <summary>
	/// Pauses gameplay sound and music, freezes time and the camera, and hides all in-run UI.
	/// Credits not yet consumed are handed back to the save before the pause screen opens.
	/// </summary>
	private void Pause (bool playSound, bool goToBailout)
	{
		SoundSystem soundSystem = SoundSystem.m_singleton;
		soundSystem.SetPauseEventCategory (true, "Sounds");
		soundSystem.SetPauseEventCategory (true, "music");
		
		if (playSound)
		{
			soundSystem.StartEvent (SoundSystem.GroupType.Singleton, "Swoosh");
		}

		m_paused = true;
		m_carControls.DisablePauseButton ();
		m_carControls.DisableRestartButton ();

		Time.timeScale = 0.0f;
		m_cameraController.SetPaused (true);
		
		// Don't need to worry about gameplay while you are deciding to pause or not
		if (IsInGameTutorial ())
		{
			m_inGameTutorial.SetPaused (true);
		}
		
		m_inGameObjectives.Hide ();
		
		// Timer, score, speedo, car UI and boost gauge
		DisableGameUI ();
		
		if (State.Failed == m_state)
		{
			m_failScreen.SetPaused (true);
		}
		
		// Restore unused credits to save game
		int unusedCredits = StoreManager.m_singleton.ResetUnconsumedCredits ();
		if (0 < unusedCredits)
		{
			SaveGame.m_singleton.m_saveGameData.GiveCredits (unusedCredits);
		}
		
		ActivatePauseScreen (goToBailout);
	}
	
	/// <summary>
	/// Undoes Pause. With a cutscene it returns after the pause screen is hidden. Otherwise it
	/// restores the UI that suits the current state: the Go button, the full game UI, the ejected
	/// or parachute controls with timer and score, or the fail screen.
	/// </summary>
	private void Unpause ()
	{
		SoundSystem soundSystem = SoundSystem.m_singleton;
		soundSystem.SetPauseEventCategory (false, "Sounds");
		soundSystem.SetPauseEventCategory (false, "music");

		m_paused = false;
		m_carControls.EnablePauseButton ();
		if (m_cameraController.IsIntroOver () && null == m_cutsceneController)
		{
			if (! IsInGameTutorial () || State.Running == m_state || State.Failed == m_state)
			{
				m_carControls.EnableRestartButton ();
			}
		}

		Time.timeScale = 1.0f;
		m_cameraController.SetPaused (false);
		
		if (IsInGameTutorial ())
		{
			m_inGameTutorial.SetPaused (false);
		}

		m_pauseScreenGO.SetActive (false);
		
		Utils.DisableNavUI ();

		if (null != m_cutsceneController)
		{
			return;
		}
		
		if (State.WaitingForGoPress == m_state)
		{
			m_inGameObjectives.Show ();
			m_inGameObjectives.EnableGoButton ();
		}
		else if (State.InGameTutorial == m_state || State.Running == m_state || State.Stopping == m_state)
		{
			if (! m_ejected)
			{
				EnableGameUI ();
			}
			else
			{
				// After ejection, parachute controls show while the parachute stunt man exists.
				// Ejected controls show only while free-falling without ever having had a
				// parachute.
				if (m_stuntManSpawner.IsParachuteSpawned ())
				{
					m_carControls.EnableStuntManParachutingUI ();
				}
				else if (! m_stuntManSpawner.HasParachuteEverBeenSpawned () && m_stuntManSpawner.IsEjectedStuntManInAir ())
				{
					m_carControls.EnableEjectedUI ();
				}
				m_GUITimer.Enable (m_finishTimer, m_finishTime);
				m_GUIScore.Enable (this, m_score.GetTotalScore (), m_score.GetLastScoreColor ());
			}
		}
		else if (State.Failed == m_state)
		{
			m_failScreen.SetPaused (false);
		}
	}
	
	/// <summary>
	/// Used after a reset on ramp-free levels, after StartRunning without bailout, and by
	/// cutscenes. The run begins once the camera controller reports running.
	/// </summary>
	private void UpdateWaitingForRunningCameraState ()
	{
		if (m_paused || m_appPausedScreen.IsActive ())
		{
			return;
		}

		if (m_cameraController.IsRunning ())
		{
			GoToRunningState ();

			if (IsInGameTutorial ())
			{
				GoToInGameTutorial ();
			}
		}
	}
	
	/// <summary>
	/// Starts a run. It refills the finish timer and both at-rest timers, and clears
	/// m_startedMoving so the countdown waits for the player's first input. The timer and score
	/// show only when there is no cutscene.
	/// </summary>
	private void GoToRunningState ()
	{
		if (null == m_cutsceneController)
		{
			EnableGameUI ();
		}
		
		if (m_carControlScript)
		{
			// A CarControlScript, when present, is handed the car here and drives it in place of
			// player input.
			m_carControlScript.Go (m_car);
		}

		m_state = State.Running;
		if (m_flashBoost)
		{
			m_boostEverPressed = false;
			m_carControls.StartFlashingBoost ();
		}
		
		m_airTime = 0.0f;
		m_waitForGOTimer = waitBeforeFlashTime;
		m_finishTimer = m_finishTime;
		m_vehicleAtRestTimer = RampZoneProperties.m_singleton.m_atRestTime;
		m_stuntManAtRestTimer = RampZoneProperties.m_singleton.m_atRestTime;
		m_startedMoving = false;

		// Timer
		if (null == m_cutsceneController)
		{
			m_GUITimer.Enable (m_finishTimer, m_finishTime);
			m_GUIScore.Enable (this, m_score.GetTotalScore (), m_score.GetLastScoreColor ());
		}
	}
	
	/// <summary>
	/// The ramps become solid when the run starts. With the bailout upgrade, the stunt man is
	/// ejected right after the run begins, and the parachute is pulled if m_bailOutParachute is
	/// set.
	/// </summary>
	private void StartRunning ()
	{
		SoundSystem.m_singleton.StartEvent (SoundSystem.GroupType.Singleton, "Confirm");
		
		m_inGameObjectives.Hide ();

		// StartRunning is only reached from ramp states, so m_ramps is non-null here.
		for (int i = 0; i < m_ramps.Length; i++)
		{
			m_ramps[i].MakeSolid ();
		}

		if (m_vehicleUpgrades.m_bailout)
		{
			m_cameraController.StartRunning ();
			
			GoToRunningState ();
			
			Eject (true);
			m_cameraController.StartFalling ();
			
			if (m_bailOutParachute)
			{
				PullParachute ();
			}
		}
		else
		{
			m_cameraController.StartRunning ();
			m_state = State.WaitingForRunningCamera;
		}
	}

	public Car GetCar ()
	{
		return m_car;
	}

	// Debug purposes only
	public string GetState ()
	{
		return m_state.ToString ();
	}

	// Debug purposes only
	public float GetFinishTimer ()
	{
		return m_finishTimer;
	}

	/// <summary>
	/// Checks the colliders of whichever body decides the result: the ejected stunt man after
	/// ejection, otherwise the car.
	/// </summary>
	private bool InStuntManLandingZone ()
	{
		if (m_ejected)
		{
			return Utils.IsGameObjectInZone (m_stuntManSpawner.GetEjectedStuntManColliders (), m_stuntManTargetZone);
		}
		return Utils.IsGameObjectInZone (m_car.GetColliders (), m_stuntManTargetZone);
	}
	
	/// <summary>
	/// The camera is locked and the game UI hidden while a ramp is dragged. UpdateTouchingState
	/// undoes both.
	/// </summary>
	private void StartTouching (Ramp ramp, int touchIdx)
	{
		m_activeRamp = ramp;
		m_state = State.Touching;
		ramp.SetTouch (touchIdx);
		m_cameraController.SetMovementEnabled (false);
		DisableGameUI ();
	}
	
	/// <summary>
	/// The first began touch sets the position and index. With mouse input, or with no began touch,
	/// the index stays -1. Ramps are tried in array order: the first whose start or end control
	/// point is closest begins a drag of that point; otherwise the first whose zone is near the
	/// touch is selected without dragging a point.
	/// </summary>
	private void CheckStartTouch ()
	{
		if (! Utils.GetMouseButtonDown ())
		{
			return;
		}

		int touchIdx = -1;
		
		Vector2 mouseButtonPos = Input.mousePosition;
		
		// Find touch
		if (Utils.IsMultiTouchEnabled ())
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch (i);
				if (TouchPhase.Began == touch.phase)
				{
					touchIdx = i;
					mouseButtonPos = touch.position;
					break;
				}
			}
		}
		
		foreach (Ramp ramp in m_ramps)
		{
			Ramp.ClosestControlPoint closestControlPoint = ramp.GetClosestControlPoint (mouseButtonPos);
			switch (closestControlPoint)
			{
				case Ramp.ClosestControlPoint.Start:
					ramp.StartDraggingStartPoint ();
					StartTouching (ramp, touchIdx);
					return;

				case Ramp.ClosestControlPoint.End:
					ramp.StartDraggingEndPoint ();
					StartTouching (ramp, touchIdx);
					return;

				default:
				{
					if (ramp.IsTouchNearRampZone (mouseButtonPos))
					{
						StartTouching (ramp, touchIdx);
						return;
					}
					break;
				}
			}
		}
	}
	
	public void StuntManFailTurnAround ()
	{
		m_stuntManSpawner.StuntManFailTurnAround ();
	}

	/// <summary>
	/// Only a Running run moves to Stopping. Both rest timers are refilled so the stop check starts
	/// fresh. Touches in other states are ignored.
	/// </summary>
	public void TouchedLandingZone ()
	{
		if (State.InGameTutorial == m_state)
		{
			Debug.LogError ("Touched Target Zone when in InGameTutorial state!");
		}
		
		if (State.Running == m_state)
		{
			m_vehicleAtRestTimer = RampZoneProperties.m_singleton.m_atRestTime;
			m_stuntManAtRestTimer = RampZoneProperties.m_singleton.m_atRestTime;
			m_state = State.Stopping;
			m_carControls.StopFlashingBoost ();
		}
	}
	
	public void VehicleFailTrigger ()
	{
		// Once the stunt man is out, the vehicle hitting a fail trigger no longer fails the take.
		// Only the stunt man's own trigger does.
		if (! m_ejected)
		{
			m_cameraController.Disconnect ();
			Fail (false, FailScreen.FailReason.FailTrigger);
		}
	}

	public void StuntManFailTrigger ()
	{
		m_cameraController.Disconnect ();
		Fail (false, FailScreen.FailReason.FailTrigger);
	}
	
	public void DamageVehicle ()
	{
		// Effects only - gameplay has to be handled outside of GC because of null vehicles, etc
		m_damageFX.Damage ();
	}
	
	/// <summary>
	/// The stunt man is ejected before Fail, so the fail screen follows a stunt man who is already
	/// out. The fail screen is shown with a delay.
	/// </summary>
	public void HitHead ()
	{
		Eject (false);
		Fail (true, FailScreen.FailReason.HitHead);
	}

	public bool CanExplodeVehicle ()
	{
		// With no vehicle left there is nothing to guard, so an explosion request is accepted.
		if (! m_vehicle)
		{
			return true;
		}
		return m_car.CanBeExploded ();
	}
	
	/// <summary>
	/// Explodes and removes the vehicle. The stunt man is ejected first unless a fail or win stunt
	/// man already exists. The take fails only if the stunt man was still inside before this call,
	/// so a car destroyed after ejection does not end the run.
	/// </summary>
	public void ExplodeVehicle (float force, Vector3 contactPos, float radius)
	{
		if (! m_vehicle)
		{
			return;
		}
		
		bool alreadyEjected = m_ejected;
		
		if (! m_stuntManSpawner.IsFailSpawned () && ! m_stuntManSpawner.IsWinSpawned ())
		{
			Eject (false);
		}
		
		m_explodeFX.Explode (force, contactPos, radius);
		m_car.StopEngine ();
		Object.Destroy (m_vehicle);
		m_vehicle = null;
		m_vehicleRB = null;
		m_car = null;
		if (! alreadyEjected)
		{
			Fail (true, FailScreen.FailReason.VehicleDestroyed);
		}
	}
	
	/// <summary>
	/// Ejects at most once per take, because m_ejected is set before any work. The stunt man is
	/// spawned with the vehicle's current velocity and up vector. Ejected controls appear only
	/// while the outcome is not yet decided.
	/// </summary>
	private void Eject (bool applyBrakes)
	{
		if (null == m_vehicleRB)
		{
			Debug.LogError ("Vehicle RB is null in eject");
		}
		if (m_ejected)
		{
			return;
		}
		m_ejected = true;
		DisableCarUI ();
		if (State.Failed != m_state && State.Won != m_state && State.WaitingForRewards != m_state && 
			State.Rewards != m_state && State.WaitingForNextLevelSelect != m_state && State.GoingToCredits != m_state)
		{
			m_carControls.EnableEjectedUI ();
		}
		m_car.Eject (applyBrakes);
		m_stuntManSpawner.SpawnStuntManEject (m_vehicleRB.velocity, m_vehicleRB.transform.up, m_vehicleUpgrades.m_bailout);
	}

	/// <summary>
	/// Priority: ejected stunt man, then parachuting stunt man, then the car. Returns false with a
	/// zero position when none exist.
	/// </summary>
	public bool GetPickupTargetPos (out Vector3 pos)
	{
		if (m_stuntManSpawner.IsEjectSpawned ())
		{
			Rigidbody ejectedStuntMan = m_stuntManSpawner.GetEjectedStuntManRB ();
			pos = ejectedStuntMan.transform.position;
		}
		else if (m_stuntManSpawner.IsParachuteSpawned ())
		{
			Rigidbody parachutingStuntMan = m_stuntManSpawner.GetParachutingStuntManRB ();
			pos = parachutingStuntMan.transform.position;
		}
		else if (m_car)
		{
			pos = m_car.transform.position;
		}
		else
		{
			pos = Vector3.zero;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same priority as GetPickupTargetPos. When no target exists, it logs an error and falls back
	/// to the vehicle spawn position.
	/// </summary>
	public Vector3 GetCameraTargetPos ()
	{
		if (m_stuntManSpawner.IsEjectSpawned ())
		{
			Rigidbody ejectedStuntMan = m_stuntManSpawner.GetEjectedStuntManRB ();
			return ejectedStuntMan.transform.position;
		}

		if (m_stuntManSpawner.IsParachuteSpawned ())
		{
			Rigidbody parachutingStuntMan = m_stuntManSpawner.GetParachutingStuntManRB ();
			return parachutingStuntMan.transform.position;
		}

		if (m_car)
		{
			return m_car.transform.position;
		}

		Debug.LogError ("GetCameraTargetPos called when there is no camera target!");
		return m_vehicleSpawnT.position;
	}
	
	private void UpdateWaitingForLoadingScreen ()
	{
		if (LoadingScreen.m_singleton.IsActive ())
		{
			return;
		}
		
		// With a DirectorSpeech component the speech is shown first. Otherwise the intro cameras
		// start directly.
		if (m_directorSpeech)
		{
			m_state = State.DirectorsSpeech;
		}
		else
		{
			m_state = State.IntroCams;
			m_cameraController.StartIntro ();
		}
	}
	
	private bool IsCutsceneActive ()
	{
		return null != m_cutsceneController;
	}
	
	private void UpdateDirectorsSpeech ()
	{
		// The next button or the enter key dismisses the speech and starts the intro cameras.
		if (m_directorSpeech.GetNextPressed () || Utils.IsEnterPressed ())
		{
			m_directorSpeech.Hide ();
			SoundSystem.m_singleton.StartEvent (SoundSystem.GroupType.Singleton, "Confirm");
			
			m_state = State.IntroCams;
			m_cameraController.StartIntro ();
		}
	}
	
	/// <summary>
	/// Ramp levels leave the intro when the camera reaches the swipe view. Levels without ramps go
	/// straight into the run once the camera reports running. The tutorial takes over instead of
	/// enabling restart.
	/// </summary>
	private void UpdateIntroCamsState ()
	{
		if (m_appPausedScreen.IsActive ())
		{
			return;
		}
		
		if (HasRampZone ())
		{
			if (m_cameraController.IsInSwipeState ())
			{
				m_state = State.WaitingForTouch;
				m_carControls.EnablePauseButton ();
				// The automatic pause happens once per arrival at the swipe view and is skipped
				// for completed levels.
				if (m_pauseOnSwipeArea && ! SaveGame.m_singleton.m_saveGameData.HasLevelBeenCompleted (Application.loadedLevelName))
				{
					Pause (true, false);
				}
			}
		}
		else if (m_cameraController.IsRunning ())
		{
			GoToRunningState ();
			
			if (IsInGameTutorial ())
			{
				GoToInGameTutorial ();
			}
			else
			{
				m_carControls.EnableRestartButton ();
			}
			
			m_carControls.EnablePauseButton ();
		}
	}
	
	private void UpdateInGameTutorialState ()
	{	
		if (m_paused || m_appPausedScreen.IsActive ())
		{
			return;
		}
		
		UpdateCarInput ();
		
		m_GUIScore.UpdateScore (m_score.GetTotalScore (), m_score.GetLastScoreColor ());
		m_score.UpdateScore ();
		
		if (m_inGameTutorial.UpdateState ())
		{
			Physics.gravity = m_defaultGravity;
			
			m_state = State.Running;
			m_carControls.EnableRestartButton ();
			
			m_GUITimer.Enable (m_finishTimer, m_finishTime);
			m_GUIScore.Enable (this, m_score.GetTotalScore (), m_score.GetLastScoreColor ());
		}
	}
	
	/// <summary>
	/// While the swipe camera is active, the objectives and restart stay shown. Go becomes
	/// pressable only when every ramp is active. A Go press starts the run; otherwise the frame is
	/// treated as a possible new touch.
	/// </summary>
	private void UpdateWaitingForTouchState ()
	{
		if (m_paused || m_appPausedScreen.IsActive ())
		{
			return;
		}
		
		if (m_cameraController.IsInSwipeState ())
		{
			m_inGameObjectives.Show ();
			m_carControls.EnableRestartButton ();

			bool allRampsActive = AreAllRampsActive ();
			if (allRampsActive)
			{
				m_inGameObjectives.EnableGoButton ();
			}
			if (allRampsActive && m_inGameObjectives.UpdateUpdateGoButton ())
			{
				StartRunning ();
			}
			else
			{
				CheckStartTouch ();
			}
		}
	}
	
	/// <summary>
	/// An empty ramp array counts as all active.
	/// </summary>
	private bool AreAllRampsActive ()
	{
		for (int i = 0; i < m_ramps.Length; i++)
		{
			if (! m_ramps[i].IsRampActive ())
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// An app pause ends the drag at once. A finished drag moves on to WaitingForGoPress only if
	/// the touched ramp and every other ramp are active; otherwise the drag is cancelled and the
	/// ramp can be touched again.
	/// </summary>
	private void UpdateTouchingState ()
	{
		if (m_appPausedScreen.IsActive () || m_activeRamp.UpdateTouching ())
		{
			if (m_activeRamp.IsRampActive () && AreAllRampsActive ())
			{
				m_activeRamp.PrepareForGo ();
				m_state = State.WaitingForGoPress;
				m_waitForGOTimer = waitBeforeFlashTime;
				if (! m_appPausedScreen.IsActive ())
				{
					// If paused this is called on resume
					m_inGameObjectives.EnableGoButton ();
				}
			}
			else
			{
				m_activeRamp.CancelDragging ();
				m_state = State.WaitingForTouch;
			}
			m_cameraController.SetMovementEnabled (true);
		}
	}
	
	/// <summary>
	/// Any new press resets the 2 second idle timer and stops the Go flash. After 2 seconds without
	/// a press, Go starts flashing. A CarControlScript starts the run on the first unpaused frame.
	/// </summary>
	private void UpdateWaitingForGoPressState ()
	{
		if (m_paused || m_appPausedScreen.IsActive ())
		{
			return;
		}
		
		if (Utils.GetMouseButtonDown ())
		{
			m_waitForGOTimer = waitBeforeFlashTime;
			m_inGameObjectives.StopFlashingGoButton ();
		}
		else if (0.0f < m_waitForGOTimer)
		{
			m_waitForGOTimer -= Time.deltaTime;
			if (0.0f >= m_waitForGOTimer)
			{
				m_inGameObjectives.StartFlashingGoButton ();
			}
		}
		
		if (m_inGameObjectives.UpdateUpdateGoButton () || m_carControlScript)
		{
			m_inGameObjectives.StopFlashingGoButton ();
			StartRunning ();
		}
		else
		{
			CheckStartTouch ();
		}
	}

	/// <summary>
	/// Both speeds must be strictly below the RampZoneProperties thresholds. A body moving at
	/// exactly the threshold counts as moving.
	/// </summary>
	private bool AtRest (Rigidbody rb)
	{
		return RampZoneProperties.m_singleton.m_atRestLinearSpeed > rb.velocity.magnitude &&
			   RampZoneProperties.m_singleton.m_atRestAngularSpeed > rb.angularVelocity.magnitude;
	}
	
	/// <summary>
	/// The first fail of a take wins: later calls, or calls after a win, are ignored. It stops the
	/// rocket, releases parachute steering, logs analytics and refills the rest timers used by
	/// UpdateFailedState.
	/// </summary>
	private void Fail (bool delay, FailScreen.FailReason failReason)
	{
		if (State.Failed == m_state || State.Won == m_state || State.WaitingForRewards == m_state || 
			State.Rewards == m_state || State.WaitingForNextLevelSelect == m_state || 
			State.GoingToCredits == m_state)
		{
			return;
		}
		if (m_car)
		{
			m_car.DeactivateRocket ();
		}
		if (m_ejected && m_stuntManSpawner.IsParachuteSpawned ())
		{
			m_stuntManSpawner.ReleaseParachuteControls ();
		}
		
		DisableGameUI ();
		
		if (LoadingScreen.m_singleton.IsStadiumLevel ())
		{
			SoundSystem.m_singleton.StartEvent (SoundSystem.GroupType.Ambient, "Crowd_aww");
		}
		
		bool parachuteActivated = m_car && m_car.HasParachuteBeenActive ();
		Analytics.LevelFailed (failReason, LevelTime.m_singleton.GetLevelTimeInMins (), m_takeNum, m_finishTimer, m_vehicleDef.m_vehicleName, 
			m_vehicleUpgrades, parachuteActivated, m_stuntManSpawner.HasParachuteEverBeenSpawned ());
		m_state = State.Failed;
		m_carControls.DisableStuntManParchute ();
		m_carControls.StopFlashingBoost ();
		m_vehicleAtRestTimer = RampZoneProperties.m_singleton.m_atRestTime;
		m_stuntManAtRestTimer = RampZoneProperties.m_singleton.m_atRestTime;
		
		// The fail screen is given m_takeNum + 1. For example, failing on take 3 passes 4.
		m_failScreen.Show (delay, failReason, m_takeNum + 1);
	}
	
	/// <summary>
	/// The parachuting stunt man replaces the ejected one. The ejected one is disabled right after
	/// the parachute stunt man spawns.
	/// </summary>
	private void PullParachute ()
	{
		m_carControls.EnableStuntManParachutingUI ();
		m_stuntManSpawner.SpawnStuntManParachute ();
		m_stuntManSpawner.DisableEjectedStuntMan ();
	}
	
	/// <summary>
	/// Turns control input into actions. After ejection, input steers the falling, parachuting or
	/// landing stunt man. Before ejection it drives the car: boost, vehicle parachute, eject, then
	/// either the CarControlScript or manual throttle and brakes, with an automatic stop in the
	/// landing zone.
	/// </summary>
	private void UpdateCarInput ()
	{
		if (m_ejected)
		{
			// Check disable in advance to usurp everything else
			if (m_stuntManSpawner.WasKilledByImpact ())
			{
				m_carControls.DisableStuntManParchute ();
			}
			
			// Falling
			if (! m_stuntManSpawner.HasParachuteEverBeenSpawned () && m_stuntManSpawner.IsEjectedStuntManInAir () && 
				! m_stuntManSpawner.WasKilledByImpact ())
			{
				Vector3 ejectedStuntManPos = m_stuntManSpawner.GetEjectedStuntManRB ().transform.position;
				if (m_carControls.IsParachutePressed (ejectedStuntManPos, m_stuntManSpawner.GetEjectedStuntManColliders ()))
				{
					m_vehicleUpgrades.ConsumeUpgrade ("StuntManParachute");
					PullParachute ();
				}
			}
			// Parachuting
			else if (m_stuntManSpawner.IsParachuteSpawned ())
			{
				// Pressing both or neither parachute control releases them. Only a single pressed
				// control accelerates or brakes.
				bool acc = m_carControls.IsParachuteAcceleratorPressed ();
				bool brake = m_carControls.IsParachuteBrakePressed ();
				if (acc && ! brake)
				{
					m_stuntManSpawner.ApplyParachuteAccelerator ();
				}
				else if (brake && ! acc)
				{
					m_stuntManSpawner.ApplyParachuteBrake ();
				}
				else
				{
					m_stuntManSpawner.ReleaseParachuteControls ();
				}
			}
			// Landing
			else
			{
				Vector3 ejectedStuntManPos = m_stuntManSpawner.GetEjectedStuntManRB ().transform.position;
				if (m_carControls.IsParachutePressed (ejectedStuntManPos, m_stuntManSpawner.GetEjectedStuntManColliders ()))
				{
					m_carControls.DisableStuntManParchute ();
				}
				
				m_carControls.DisableStuntManParchuting ();
			}
		}
		else
		{
			bool boost = m_carControls.IsBoostPressed ();
			if (m_boostAvailable || m_vehicleUpgrades.m_unlimitedBoost)
			{
				// Toggle
				if (m_car.IsRocketActive ())
				{
					if (! boost)
					{	
						m_car.DeactivateRocket ();
					}
				}
				else if (boost)
				{
					m_car.ActivateRocket ();
				}
			}
			
			// For purposes of flashing otherwise boost button starts flashing if it's only tapped
			if (boost)
			{
				m_boostEverPressed = true;
			}
			
			// Vehicle Parachute
			if (m_vehicleUpgrades.m_vehicleParachute && ! m_car.HasParachuteBeenActive () && m_carControls.IsVehicleParachutePressed ())
			{
				m_vehicleUpgrades.ConsumeUpgrade ("VehicleParachute");
				m_car.ActivateParachute ();
				m_carControls.DisableVehicleParachute ();
			}

			// An eject press ends car input for this frame, so no throttle or brake is applied to
			// the emptied car.
			if (m_carControls.IsEjectPressed ())
			{
				Eject (false);
				m_cameraController.StartFalling ();
				if (m_flashEjectButton)
				{
					m_carControls.StartFlashingStuntManParachute ();
				}
				return;
			}
			
			// With a CarControlScript, the run counts as started on its first frame, and manual
			// throttle and brakes are skipped.
			if (m_carControlScript)
			{
				m_startedMoving = true;
				m_carControlScript.UpdateState ();
				return;
			}
			
			bool acc = m_carControls.IsAcceleratorPressed ();
			if (acc || boost)
			{
				m_startedMoving = true;
			}
			if (acc)
			{
				m_car.ApplyAccelerator ();
			}
			else
			{
				m_car.ReleaseAccelerator ();
			}
			
			bool isBrakePressed = m_carControls.IsBrakePressed ();
			// Outside the tutorial, the car is held on its brakes until the player first
			// accelerates or boosts, even without a brake press.
			if (isBrakePressed || (! m_startedMoving && ! IsInGameTutorial ()))
			{
				m_car.ApplyBrakes ();
			}
			else
			{
				m_car.ReleaseBrakes ();
			}
			if (isBrakePressed)
			{
				m_brakeEverPressed = true;
			}

			// Auto-stop applies in Stopping with no input, inside the zone, at under 2 units of z
			// speed. For example, z velocity 1.5 at z 102 with the zone at 100 has passed the
			// centre, so the car brakes if all wheels are down. At -1.5 from 102 it brakes only if
			// less than a second is left.
			bool notMovingFB = ! acc && ! isBrakePressed && ! boost;
			if (m_state == State.Stopping && notMovingFB && InStuntManLandingZone ())
			{
				float vehicleZVelocity = m_vehicleRB.velocity.z;
				if (2.0f > Mathf.Abs (vehicleZVelocity))
				{
					float pos = m_vehicleRB.transform.position.z;
					float zoneZ = m_stuntManTargetZone.transform.position.z;
					if ((vehicleZVelocity > 0.0f && pos > zoneZ) || 
						(vehicleZVelocity < 0.0f && pos < zoneZ) || 
						1.0f > m_finishTimer)
					{
						if (m_car.AreAllWheelsGrounded ())
						{
							m_car.ApplyBrakes ();
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Advances a run each unpaused frame. It applies input, consumes upgrades on the first move,
	/// flashes eject after 0.5s in the air, counts the timer only after moving or ejecting, and
	/// fails on timeout, a fatal impact or the stunt man resting here.
	/// </summary>
	private void UpdateRunningState ()
	{	
		if (m_paused || m_appPausedScreen.IsActive ())
		{
			return;
		}
		
		bool oldStartedMoving = m_startedMoving;		
		UpdateCarInput ();
		
		if (m_boostEverPressed)
		{
			m_carControls.StopFlashingBoost ();
		}

		// Upgrades are consumed on the frame m_startedMoving turns true, which is detected by
		// comparing with its value before UpdateCarInput.
		if (m_startedMoving && ! oldStartedMoving)
		{
			m_upgradesConsumed.FadeOut ();
			m_carControls.StopFlashingAcc ();
			// Consume upgrades
			m_vehicleUpgrades.ConsumeUpgrades ();
		}
		
		if (m_flashEjectButton && ! m_ejected)
		{
			if (m_car.IsInAir ())
			{
				m_airTime += Time.deltaTime;
				if (airTimeBeforeFlashEject <= m_airTime)
				{
					m_carControls.StartFlashingEject ();
				}
			}
			else
			{
				m_airTime = 0.0f;
			}
		}
		
		if (m_startedMoving || m_ejected)
		{
			// At 60 frames per second the timer drops by about 0.0167 each frame, so a 20 second
			// limit runs out after about 1200 moving frames.
			m_finishTimer -= Time.deltaTime;
			if (0.0f >= m_finishTimer)
			{
				Fail (false, FailScreen.FailReason.TimeOut);
				return;
			}

			bool stuntManEjected = m_ejected && m_stuntManSpawner.IsEjectSpawned ();
			if (stuntManEjected && m_stuntManSpawner.WasKilledByImpact ())
			{
				Fail (true, FailScreen.FailReason.HitHead);
				return;
			}
			// The stunt man coming to rest while still in Running means he never touched the
			// landing zone, so this fails as stopped outside the flags.
			if (stuntManEjected && AtRest (m_stuntManSpawner.GetEjectedStuntManRB ()))
			{
				m_stuntManAtRestTimer -= Time.deltaTime;
				if (0.0f >= m_stuntManAtRestTimer || m_stuntManSpawner.HasFinishedLanding ())
				{
					Fail (false, FailScreen.FailReason.StoppedOutOfFlags);
					return;
				}
			}
			else
			{
				m_stuntManAtRestTimer = RampZoneProperties.m_singleton.m_atRestTime;
			}
		}
		else if (0.0f < m_waitForGOTimer)
		{
			m_waitForGOTimer -= Time.deltaTime;
			if (0.0f >= m_waitForGOTimer)
			{
				m_carControls.StartFlashingAcc ();
			}
		}
		
		// During a cutscene, timer, score and GUI are not updated.
		if (m_cutsceneController)
		{
			UpdateCutscene ();
		}
		else
		{
			m_GUITimer.UpdateTimer (m_finishTimer, m_finishTime);
			m_GUIScore.UpdateScore (m_score.GetTotalScore (), m_score.GetLastScoreColor ());
			m_score.UpdateScore ();
		}
	}
	
	/// <summary>
	/// Decides the stop. A win comes from the ejected stunt man or the vehicle resting long enough
	/// inside the landing zone. The fail cases are a fatal impact, the stunt man resting outside
	/// the zone, or timeout with nothing settling or outside the zone.
	/// </summary>
	private void UpdateStoppingState ()
	{	
		if (m_paused || m_appPausedScreen.IsActive ())
		{
			return;
		}
		
		UpdateCarInput ();
		
		if (m_flashBrakeInTargetZone)
		{
			if (! m_brakeEverPressed)
			{
				m_carControls.StartFlashingBrake ();
			}
			else
			{
				m_carControls.StopFlashingBrake ();
			}
		}
		
		if (! m_ejected && AtRest (m_vehicleRB))
		{
			m_vehicleAtRestTimer -= Time.deltaTime;
		}
		else
		{
			m_vehicleAtRestTimer = RampZoneProperties.m_singleton.m_atRestTime;
		}

		bool stuntManEjected = m_ejected && m_stuntManSpawner.IsEjectSpawned ();
		if (stuntManEjected && m_stuntManSpawner.WasKilledByImpact ())
		{
			Fail (true, FailScreen.FailReason.HitHead);
			return;
		}
		bool hasStuntManTriggeredWin = false;
		if (stuntManEjected && AtRest (m_stuntManSpawner.GetEjectedStuntManRB ()))
		{
			m_stuntManAtRestTimer -= Time.deltaTime;
			if (0.0f >= m_stuntManAtRestTimer || m_stuntManSpawner.HasFinishedLanding ())
			{
				if (InStuntManLandingZone ())
				{
					hasStuntManTriggeredWin = true;
				}
				else
				{
					Fail (false, FailScreen.FailReason.StoppedOutOfFlags);
					return;
				}
			}
		}
		else
		{
			m_stuntManAtRestTimer = RampZoneProperties.m_singleton.m_atRestTime;
		}
		
		m_finishTimer -= Time.deltaTime;
		if (0.0f >= m_finishTimer)
		{
			// Equal timers mean both were refilled this frame, so nothing is settling. For
			// example, with m_atRestTime 1 and the car resting for 0.4s inside the zone, the
			// vehicle timer is 0.6. The finish timer is then clamped to 0 so the stop can
			// complete.
			if (RampZoneProperties.m_singleton.m_atRestTime == m_vehicleAtRestTimer && 
				RampZoneProperties.m_singleton.m_atRestTime == m_stuntManAtRestTimer || 
				! InStuntManLandingZone ())
			{
				Fail (false, FailScreen.FailReason.TimeOut);
				return;
			}
			else
			{
				// Clamp and keep driving to win
				m_finishTimer = 0.0f;
			}
		}

		// Win when vehicle stops moving within the winning zone
		if (! m_ejected && 0.0f >= m_vehicleAtRestTimer && InStuntManLandingZone ())
		{
			hasStuntManTriggeredWin = true;
		}

		// On a win, the state changes first. Then achievements and trick completions are reported,
		// the car is stopped, the final score is computed, and the win stunt man is spawned. The
		// save and the win screen come last.
		if (hasStuntManTriggeredWin)
		{
			m_state = State.Won;

			// Store level bonuses
			string vehicleName = m_vehicleDef.m_vehicleName;
			bool parachuteActivated = m_car && m_car.HasParachuteBeenActive ();
			bool parachuteSpawned = m_stuntManSpawner.HasParachuteEverBeenSpawned ();
			m_vehicleUpgrades.ReportAchievementProgress (m_boostEverPressed, parachuteActivated, parachuteSpawned, vehicleName);
			m_score.ReportAchievementProgress (vehicleName);
			
			SocialManager socialManager = SocialManager.m_singleton;
			// Backflip
			if (! m_ejected && m_car.AreAllWheelsInAir ())
			{
				socialManager.ReportCompleted ("grp.TrickUpsideDown", vehicleName);
			}
			// Destroy vehicle
			if (m_ejected && null == m_car)
			{
				socialManager.ReportCompleted ("grp.TrickExplode", vehicleName);
			}
			// Free falling
			if (m_ejected && ! m_stuntManSpawner.HasParachuteEverBeenSpawned ())
			{
				socialManager.ReportCompleted ("grp.TrickFreefall", vehicleName);
			}
			// Time left
			if (0.01f > m_finishTimer)
			{
				socialManager.ReportCompleted ("grp.TrickTimeLeft", vehicleName);
			}
			// No parachute
			if (! m_stuntManSpawner.HasParachuteEverBeenSpawned () && LoadingScreen.m_singleton.IsUpgradeFree ("StuntManParachute"))
			{
				socialManager.ReportCompleted ("grp.TrickNoParachute", vehicleName);
			}
			// One broken helicopter is enough to report the trick, and the loop stops at the first
			// one found.
			for (int i = 0; i < m_helicopters.Length; i++)
			{
				if (m_helicopters[i].IsBroken())
				{
					socialManager.ReportCompleted ("grp.TrickDestroyedHelicopter", vehicleName);
					break;
				}
			}

			if (m_car)
			{
				m_car.DeactivateRocket ();
				m_car.ApplyBrakes ();
			}

			// Score
			Vector3 contactPos;
			if (m_ejected)
			{
				contactPos = m_stuntManSpawner.GetEjectedStuntManRB ().position;
			}
			else
			{
				contactPos = m_vehicleRB.position;
			}
			Transform zoneT = m_stuntManTargetZone.transform;
			// The score is given the resting body's position, the zone centre and its z scale, the
			// time left, and the damage and grounding flags. A destroyed car counts as damaged and
			// not grounded.
			m_score.Stopped (contactPos, zoneT.position, zoneT.localScale.z, m_finishTimer, m_car ? m_car.IsDamaged () : true, 
				m_car ? m_car.AreAllWheelsGrounded () : false);

			DisableGameUI ();
			m_carControls.DisablePauseButton ();
			
			// If a win stunt man is spawned, the body it replaces is removed: the ejected stunt
			// man is disabled, or the car ejects with brakes and stops its engine.
			if (m_stuntManSpawner.SpawnStuntManWin ())
			{
				if (m_ejected)
				{
					m_stuntManSpawner.DisableEjectedStuntMan ();
				}
				else
				{
					m_car.Eject (true);
					m_car.StopEngine ();
				}
			}

			m_cameraController.Disconnect ();
			
			SoundSystem.m_singleton.StartEvent (SoundSystem.GroupType.Singleton, "power_chord");
			SoundSystem.m_singleton.StartEvent (SoundSystem.GroupType.Ambient, "Crowd_Cheer");
			
			// Save Data
			LoadingScreen.LevelCompletion levelCompletion = LoadingScreen.LevelCompletion.Hidden;
			bool justCompletedLevel = false;
			int outNewScore = 0;
			int outNextNumStars = 0;
			string outNewBonusLevelName = string.Empty;
			LoadingScreen loadingScreen = LoadingScreen.m_singleton;
			// Rewards are checked before CompletedLevel records this win, and ORed into the
			// level-wide flag.
			m_anyRewards |= loadingScreen.AnyRewards ();
			loadingScreen.CompletedLevel (m_score.GetTotalScore (), LevelTime.m_singleton.GetLevelTimeInMins (), 
				m_takeNum, m_finishTimer, vehicleName, m_vehicleUpgrades, parachuteActivated, parachuteSpawned, contactPos, 
				out levelCompletion, out justCompletedLevel, out outNewScore, out outNextNumStars, out outNewBonusLevelName);
			// An empty name from this win does not clear a bonus level reported by an earlier win
			// in this scene.
			if (string.Empty != outNewBonusLevelName)
			{
				bonusLevelUnlocked = outNewBonusLevelName;
			}
			m_winScreen.Show (justCompletedLevel, outNewScore, levelCompletion, outNextNumStars);
			
			SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
			// The ad singleton caches an ad only for saves without the IAP flag that have
			// completed "FarmLevel6", when no rewards or bonus level screens are about to be
			// shown.
			if (! saveGameData.GetMadeIAP () && saveGameData.HasLevelBeenCompleted ("FarmLevel6")
				&& ! m_anyRewards && string.Empty == bonusLevelUnlocked)
			{
				Chartboost.m_singleton.CacheAd ();
			}
		}
		else
		{
			// Don't update this when completed, as otherwise the timer will not display completed and the score will not apply to the time left bonus
			m_GUITimer.UpdateTimer (m_finishTimer, m_finishTime);
			
			m_GUIScore.UpdateScore (m_score.GetTotalScore (), m_score.GetLastScoreColor ());
			m_score.UpdateScore ();
		}
	}
	
	public bool IsEjected ()
	{
		return m_ejected;
	}
	
	public string GetVehicleName ()
	{
		return m_vehicleDef.m_vehicleName;
	}

	public Rigidbody GetVehicleRB ()
	{
		return m_vehicleRB;
	}
	
	/// <summary>
	/// Play saves the next level name, or the unlocked bonus level when credits follow this level.
	/// It then goes to the rewards flow if there are rewards or a bonus level, and to level select
	/// otherwise.
	/// </summary>
	private void UpdateWonState ()
	{
		if (m_appPausedScreen.IsActive ())
		{
			return;
		}
		
		if (m_winScreen.PlayPressed ())
		{
			LoadingScreen loadingScreen = LoadingScreen.m_singleton;
			string nextLevelName = loadingScreen.GetNextLevelName ();
			if (loadingScreen.IsCreditsAfter () && string.Empty != bonusLevelUnlocked)
			{
				nextLevelName = bonusLevelUnlocked;
			}
			SaveGame.m_singleton.TriggerSave (false, nextLevelName);
			
			m_winScreen.Hide ();
			m_cameraController.SetMovementEnabled (false);
			m_carControls.DisableRestartButton ();
			SoundSystem.m_singleton.StartEvent (SoundSystem.GroupType.Singleton, "Confirm");
			
			if (m_anyRewards || string.Empty != bonusLevelUnlocked)
			{
				m_state = State.WaitingForRewards;
				m_cameraController.AnimateBlackBarsIn ();
			}
			else
			{
				m_state = State.WaitingForNextLevelSelect;
				// In this branch bonusLevelUnlocked is empty, so the highlight falls through to
				// the loading screen's next level.
				string highlightedLevel = bonusLevelUnlocked;
				if (string.Empty == highlightedLevel)
				{
					highlightedLevel = loadingScreen.GetNextLevelName ();
				}
				m_levelSelectScreen.Show (false, true, true, highlightedLevel);
				SoundSystem.m_singleton.StartEvent (SoundSystem.GroupType.Singleton, "Swoosh");
			}
		}
	}
	
	/// <summary>
	/// The reward screen opens only after the camera reports the black bars, started on leaving the
	/// win screen, are fully in.
	/// </summary>
	private void UpdateWaitingForRewardsState ()
	{
		if (m_appPausedScreen.IsActive ())
		{
			return;
		}
		
		if (m_cameraController.AreBlackBarsIn ())
		{
			m_state = State.Rewards;
			m_rewardScreen.Show (bonusLevelUnlocked);
		}
	}
	
	private void UpdateRewardsState ()
	{
		if (m_appPausedScreen.IsActive ())
		{
			return;
		}

		// After rewards, credits take precedence over level select when the loading screen says
		// credits follow this level.
		if (m_rewardScreen.IsDone ())
		{
			LoadingScreen loadingScreen = LoadingScreen.m_singleton;
			if (loadingScreen.IsCreditsAfter ())
			{
				m_state = State.GoingToCredits;
				GoToCredits ();
			}
			else
			{
				m_state = State.WaitingForNextLevelSelect;
				string highlightedLevel = bonusLevelUnlocked;
				if (string.Empty == highlightedLevel)
				{
					highlightedLevel = loadingScreen.GetNextLevelName ();
				}
				m_levelSelectScreen.Show (false, true, true, highlightedLevel);
				SoundSystem.m_singleton.StartEvent (SoundSystem.GroupType.Singleton, "Swoosh");
			}
		}
	}
	
	private void UpdateWaitingForNextLevelSelect ()
	{
		if (m_appPausedScreen.IsActive ())
		{
			return;
		}

		// Leaving through level select shows an ad before the next level loads.
		if (LevelSelectScreen.Result.Play == m_levelSelectScreen.GetResult ())
		{
			Chartboost.m_singleton.ShowAd ();
			LoadingScreen.m_singleton.NextLevel ();
		}
	}
	
	public float GetPickupAttractSizeMultiplier ()
	{
		return m_vehicleUpgrades.GetPickupAttractSizeMultiplier ();
	}
	
	public bool IsVehicleParachuteDeployed ()
	{
		if (m_car)
		{
			return m_car.HasParachuteBeenActive ();
		}
		return false;
	}

	public VehicleUpgrades GetVehicleUpgrades ()
	{
		return m_vehicleUpgrades;
	}
	
	/// <summary>
	/// The null case is only logged. The call on m_car follows regardless.
	/// </summary>
	public void SwapRoadNoise ()
	{
		if (null == m_car)
		{
			Debug.LogError ("SwapRoadNoise called when car is null!");
		}
		m_car.SwapRoadNoise ();
	}
	
	/// <summary>
	/// Counts the configured ramp zone objects, not m_ramps, which stays null on levels without
	/// ramps.
	/// </summary>
	private bool HasRampZone ()
	{
		return 0 < m_rampZoneGOs.Length;
	}
}
