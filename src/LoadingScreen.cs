/*
 * A singleton MonoBehaviour that holds the chapter, vehicle and upgrade tables and moves the game
 * between scenes through a small state machine. LoadLevel shows the loading text, records play
 * statistics, fades out sound and starts an async scene load; LateUpdate then steps Loading to
 * Loaded or GamebotWaiting and on to Waiting, disabling the component once idle. CompletedLevel
 * posts the score, unlocks follow-on levels, vehicles and upgrades, and reports achievements and
 * leaderboard totals. The last level of each chapter is treated as its bonus level, revealed when
 * every non-cutscene level before it is gold. Gamebot mode plays levels unattended along each
 * level's next-level chain and then through an extra list.
 */
using System;
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
	/// <summary>
	/// One chapter's ordered levels; throughout this class the final entry of m_levelDefs is
	/// treated as the chapter's bonus level.
	/// </summary>
	[Serializable]
	public class ChapterDef
	{
		public string m_chapterName;

		public string m_chapterDisplayName;

		public LevelDefinition[] m_levelDefs;
	}

	[Serializable]
	public class VehicleDef
	{
		public string m_vehicleName;

		public string m_displayName;

		public string m_description;

		public GameObject m_iconPrefab;

		public GameObject m_vehiclePrefab;

		public GameObject m_bestWithIconPrefab1;

		public GameObject m_bestWithIconPrefab2;

		public GameObject m_bestWithIconPrefab3;

		public int m_cost;

		/// <summary>
		/// Defaults to -1; only vehicles with a value above 0 count toward the used-every-vehicle
		/// achievement in CompletedLevel.
		/// </summary>
		public int m_unlockedWithChpt = -1;
	}

	[Serializable]
	public class UpgradeDef
	{
		public string m_upgradeName;

		public string m_displayName;

		public string m_description;

		public string m_descriptionAndroid;

		public GameObject m_iconPrefab;

		public Pack[] m_packs;

		public StoreManager.IAPID m_iapID = StoreManager.IAPID.None;

		/// <summary>
		/// An upgrade with an empty pack array counts as bought through the store rather than with
		/// credits.
		/// </summary>
		public bool IsIAPUpgrade()
		{
			return 0 == m_packs.Length;
		}

		/// <summary>
		/// Exactly one pack means a single purchase; two or more packs are neither IAP nor one-off
		/// by these tests.
		/// </summary>
		public bool IsOneOffUpgrade()
		{
			return 1 == m_packs.Length;
		}
	}

	[Serializable]
	public class Pack
	{
		public int m_amount;

		public int m_cost;
	}

	/// <summary>
	/// Waiting is idle. Loading covers the async scene load. Loaded keeps the screen up until the
	/// minimum time passes. GamebotWaiting counts down before the bot moves on. Unloading waits for
	/// a pending operation and then loads m_levelToLoad.
	/// </summary>
	private enum State
	{
		Unloading,
		Loading,
		Loaded,
		Waiting,
		GamebotWaiting
	}

	/// <summary>
	/// RegularLevels follows each level's m_nextLevel chain; ExtraLevels walks m_gamebotExtraLevels
	/// by m_gamebotExtraLevelsIdx.
	/// </summary>
	private enum GamebotState
	{
		Off,
		RegularLevels,
		ExtraLevels
	}

	/// <summary>
	/// GetTrophyForScore returns these values, and CompletedLevel maps Unlocked, Bronze and Silver
	/// to m_scoreForTrophies indices 0, 1 and 2 to find the next target score.
	/// </summary>
	public enum LevelCompletion
	{
		Hidden,
		Locked,
		Unlocked,
		Bronze,
		Silver,
		Gold
	}

	/// <summary>
	/// Set by Awake only when empty, but OnEnable reassigns it on every enable.
	/// </summary>
	public static LoadingScreen m_singleton = null;

	public ChapterDef[] m_chapterDefinitions;

	public VehicleDef[] m_vehicleDefinitions;

	public UpgradeDef[] m_upgradeDefinitions;

	public int[] m_creditsPackAmounts;

	/// <summary>
	/// Scene names the gamebot plays, in order, after the regular chain ends.
	/// </summary>
	public string[] m_gamebotExtraLevels;

	public LoadingScreenText m_loadingScreenText;

	/// <summary>
	/// Starts as Waiting so the first LoadLevel call passes its state check without logging an
	/// error.
	/// </summary>
	private State m_state = State.Waiting;

	private AsyncOperation m_asyncLoading;

	private LevelDefinition m_loadingLevel;

	/// <summary>
	/// Doubled in Awake on retina displays.
	/// </summary>
	private int m_buttonSize = 64;

	private GamebotState m_gamebotState;

	private int m_gamebotExtraLevelsIdx;

	/// <summary>
	/// Seconds the gamebot lingers on each loaded level before calling NextLevel.
	/// </summary>
	private float m_gamebotWaitTime = 6f;

	private float m_gamebotTimer;

	/// <summary>
	/// Reset by LoadLevel and advanced in both Loading and Loaded, so load time counts toward the
	/// minimum. For example, a 1.0 s load leaves 0.5 s in Loaded against the 1.5 s minimum.
	/// </summary>
	private float m_loadTimer;

	private Color m_backgroundColor = Color.black;

	/// <summary>
	/// Copied from LoadLevel; when false, LateUpdate skips the Loaded hold and goes straight to
	/// Waiting.
	/// </summary>
	private bool m_displayLoadingScreen = true;

	private float m_minLoadscreenTime = 1.5f;

	/// <summary>
	/// A one-shot redirect set when a bonus level is unlocked; NextLevel prefers it over the normal
	/// chain, and LoadLevel clears it.
	/// </summary>
	private string m_nextLevel = string.Empty;

	private string m_levelToLoad = string.Empty;

	/// <summary>
	/// Passed to SoundSystem.FadeOut at the start of each load.
	/// </summary>
	public float m_soundFadeOutLength = 0.5f;

	/// <summary>
	/// Only the first instance sets the frame rate, the GUI layout flag and the button size. Unity
	/// runs OnEnable right after Awake, though, so the singleton ends up being the instance enabled
	/// most recently.
	/// </summary>
	private void Awake()
	{
		if (m_singleton)
		{
			return;
		}
		Application.targetFrameRate = 60;
		useGUILayout = false;
		if (Platforms.IsRetina)
		{
			m_buttonSize *= 2;
		}
		m_singleton = this;
	}

	private void Start()
	{
		// Relies on SaveGame.m_singleton already holding save data; the first level of the first
		// chapter is unlocked on every start, so a fresh save always has something playable.
		Analytics.Init();
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		saveGameData.UnlockLevel(m_chapterDefinitions[0].m_levelDefs[0].m_levelName);
	}

	private void OnEnable()
	{
		m_singleton = this;
	}

	/// <summary>
	/// Runs only while the component is enabled. LoadLevel enables it, and GoToWaiting and
	/// GamebotDone disable it.
	/// </summary>
	private void LateUpdate()
	{
		switch (m_state)
		{
		case State.Unloading:
			if (m_asyncLoading.isDone)
			{
				m_state = State.Loading;
				// Collects garbage between the end of the unload and the start of the new scene
				// load.
				GC.Collect();
				m_asyncLoading = Application.LoadLevelAsync(m_levelToLoad);
			}
			break;
		case State.Loading:
		{
			m_loadTimer += Time.deltaTime;
			if (!m_asyncLoading.isDone)
			{
				break;
			}
			// In gamebot mode the minimum display time is skipped: sound fades back in, the text
			// hides and the countdown starts at once.
			if (GamebotState.Off != m_gamebotState)
			{
				SoundSystem.m_singleton.FadeIn();
				m_state = State.GamebotWaiting;
				m_gamebotTimer = m_gamebotWaitTime;
				m_loadingScreenText.Hide();
			}
			else if (m_displayLoadingScreen && null != m_loadingLevel && (m_loadingLevel.m_loadingScreenTexture || 0 < m_loadingLevel.m_loadingScreenTextKey.Length))
			{
				// The screen stays up only if it was asked for and the target level has a texture
				// or a non-empty text key; otherwise there is nothing to show and the load
				// finishes at once.
				m_state = State.Loaded;
			}
			else
			{
				GoToWaiting();
			}
			break;
		}
		case State.Loaded:
			m_loadTimer += Time.deltaTime;
			// Time.deltaTime is scaled, so with timeScale at 0 the timer would never advance; this
			// test releases the screen immediately in that case.
			if (m_loadTimer >= m_minLoadscreenTime || Time.timeScale == 0f)
			{
				GoToWaiting();
			}
			break;
		case State.GamebotWaiting:
			m_gamebotTimer -= Time.deltaTime;
			if (0f >= m_gamebotTimer)
			{
				// NextLevel either calls LoadLevel, which sets state to Loading, or GamebotDone,
				// which sets Waiting, so this fires once per countdown.
				NextLevel();
			}
			break;
		}
	}

	/// <summary>
	/// Normal end of a load: hides the text, restores sound and disables the component so
	/// LateUpdate stops running.
	/// </summary>
	private void GoToWaiting()
	{
		m_state = State.Waiting;
		m_loadingScreenText.Hide();
		SoundSystem.m_singleton.FadeIn();
		base.enabled = false;
	}

	/// <summary>
	/// Logs an error when called mid-load but carries on, restarting the bot on the first level of
	/// the given chapter with zero previous level time.
	/// </summary>
	public void StartGamebot(int chapterIdx)
	{
		if (m_state != State.Waiting)
		{
			Debug.LogError("Loading screen not waiting " + m_state);
		}
		m_gamebotState = GamebotState.RegularLevels;
		ChapterDef chapterDef = m_chapterDefinitions[chapterIdx];
		LevelDefinition[] levelDefs = chapterDef.m_levelDefs;
		LoadLevel(levelDefs[0].m_levelName, 0f);
	}

	/// <summary>
	/// True only during Loading and Loaded; Waiting, GamebotWaiting and Unloading all report
	/// inactive.
	/// </summary>
	public bool IsActive()
	{
		return m_state == State.Loading || State.Loaded == m_state;
	}

	/// <summary>
	/// Uses the loaded scene; returns false when the scene is not a known level. The level index is
	/// the position within its own chapter, matching the chapter looked up just before.
	/// </summary>
	public bool IsUpgradeFree(string upgradeName)
	{
		int currentChapterIdx = GetCurrentChapterIdx();
		if (currentChapterIdx == -1)
		{
			return false;
		}
		ChapterDef chapterDef = m_chapterDefinitions[currentChapterIdx];
		LevelDefinition[] levelDefs = chapterDef.m_levelDefs;
		int currentLevelIdx = GetCurrentLevelIdx();
		string[] freeUpgrades = levelDefs[currentLevelIdx].m_freeUpgrades;
		foreach (string freeUpgrade in freeUpgrades)
		{
			if (freeUpgrade == upgradeName)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The early return on a non-hidden bonus level keeps an already revealed bonus from being
	/// unlocked and reported again.
	/// </summary>
	private void UpdateUnlockBonus(ChapterDef chapterDef, int chapterIdx, string vehicleName, out string bonusLevelUnlocked)
	{
		bonusLevelUnlocked = string.Empty;
		int numLevels = chapterDef.m_levelDefs.Length;
		LevelDefinition levelDefinition = chapterDef.m_levelDefs[numLevels - 1];
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		if (SaveGameData.LevelStatus.Hidden != saveGameData.GetLevelStatus(levelDefinition.m_levelName))
		{
			return;
		}
		// The loop stops at numLevels - 1 so the bonus level's own trophy never counts. A chapter with
		// one level has no normal levels and unlocks its bonus level right away.
		for (int i = 0; i < numLevels - 1; i++)
		{
			if (!chapterDef.m_levelDefs[i].m_cutsceneLevel && GetLevelCompletion(chapterDef, i) != LevelCompletion.Gold)
			{
				return;
			}
		}
		string levelName = levelDefinition.m_levelName;
		saveGameData.UnlockLevel(levelName);
		// Setting m_nextLevel makes the following NextLevel call go to the new bonus level instead
		// of the normal next level.
		m_nextLevel = levelName;
		bonusLevelUnlocked = levelName;
		// Achievement ids use 1-based chapter numbers; for example, chapterIdx 2 reports
		// "grp.GoldChpt3".
		SocialManager.m_singleton.ReportCompleted("grp.GoldChpt" + (chapterIdx + 1), vehicleName);
	}

	/// <summary>
	/// Same rule as the loop in UpdateUnlockBonus: cutscene levels are skipped and the last level,
	/// the bonus, is excluded.
	/// </summary>
	private bool GotGoldInAllNormalLevels(ChapterDef chapterDef)
	{
		int numLevels = chapterDef.m_levelDefs.Length;
		for (int i = 0; i < numLevels - 1; i++)
		{
			if (!chapterDef.m_levelDefs[i].m_cutsceneLevel && GetLevelCompletion(chapterDef, i) != LevelCompletion.Gold)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Sweeps every chapter and reveals any hidden bonus level whose chapter is already all gold.
	/// It returns the name of the last level unlocked by that sweep, or else the first ReShoots
	/// level unlocked, or else an empty string. Unlike the private overload, it reports with an
	/// empty vehicle name and does not set m_nextLevel.
	/// </summary>
	public string UpdateUnlockBonus()
	{
		string result = string.Empty;
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		for (int i = 0; i < m_chapterDefinitions.Length; i++)
		{
			ChapterDef chapterDef = m_chapterDefinitions[i];
			int numLevels = chapterDef.m_levelDefs.Length;
			LevelDefinition levelDefinition = chapterDef.m_levelDefs[numLevels - 1];
			if (SaveGameData.LevelStatus.Hidden == saveGameData.GetLevelStatus(levelDefinition.m_levelName) && GotGoldInAllNormalLevels(chapterDef))
			{
				result = levelDefinition.m_levelName;
				saveGameData.UnlockLevel(result);
				SocialManager.m_singleton.ReportCompleted("grp.GoldChpt" + (i + 1), string.Empty);
			}
		}
		// After StadiumLevel15 is completed, the ReShoots levels open in two tiers. If
		// ReShootsLevel1 is still locked, the whole set unlocks; if only
		// ReShootsLevelBumpyLoopBack is still locked, just the second group does.
		if (saveGameData.HasLevelBeenCompleted("StadiumLevel15"))
		{
			if (saveGameData.GetLevelStatus("ReShootsLevel1") == SaveGameData.LevelStatus.Locked)
			{
				saveGameData.UnlockLevel("ReShootsLevel1");
				saveGameData.UnlockLevel("ReShootsLevel2");
				saveGameData.UnlockLevel("ReShootsLevel3");
				saveGameData.UnlockLevel("ReShootsLevel4");
				saveGameData.UnlockLevel("ReShootsLevel5");
				saveGameData.UnlockLevel("ReShootsLevelBumpyLoopBack");
				saveGameData.UnlockLevel("ReShootsLevelCaveEscape");
				saveGameData.UnlockLevel("ReShootsLevelMXTrack");
				saveGameData.UnlockLevel("ReShootsLevelThreadTheNeedle");
				saveGameData.UnlockLevel("ReShootsLevel-Loop");
				saveGameData.UnlockLevel("ReShootsLevelFarmHills");
				// A bonus level unlocked in the chapter sweep takes priority as the returned name.
				if (string.Empty == result)
				{
					result = "ReShootsLevel1";
				}
			}
			else if (saveGameData.GetLevelStatus("ReShootsLevelBumpyLoopBack") == SaveGameData.LevelStatus.Locked)
			{
				saveGameData.UnlockLevel("ReShootsLevelBumpyLoopBack");
				saveGameData.UnlockLevel("ReShootsLevelCaveEscape");
				saveGameData.UnlockLevel("ReShootsLevelMXTrack");
				saveGameData.UnlockLevel("ReShootsLevelThreadTheNeedle");
				saveGameData.UnlockLevel("ReShootsLevel-Loop");
				saveGameData.UnlockLevel("ReShootsLevelFarmHills");
				if (string.Empty == result)
				{
					result = "ReShootsLevelBumpyLoopBack";
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The level is identified by the loaded scene name. firstTimeCompleted is read before
	/// PostScore records the new score, because a stored highscore of -1 marks a level never
	/// completed.
	/// </summary>
	public void CompletedLevel(int score, int levelTime, int takeNum, float timeLeft, string vehicleName, VehicleUpgrades vehicleUpgrades, bool vehicleParachuteUsed, bool stuntManParachuteUsed, Vector3 winPos, out LevelCompletion levelCompletion, out bool newHighScore, out int highscore, out int nextTrophyScore, out string bonusLevelUnlocked)
	{
		bonusLevelUnlocked = string.Empty;
		string levelName = Application.loadedLevelName;
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		bool firstTimeCompleted = -1 == saveGameData.GetLevelHighscore(levelName);
		VehicleDef vehicleDef = GetVehicleDef(vehicleName);
		// The every-vehicle check runs only when FinishedLevelWithVehicle returns true for the
		// vehicle just used and that vehicle has m_unlockedWithChpt above 0. It then requires
		// every such vehicle in the table to have finished a level.
		if (saveGameData.FinishedLevelWithVehicle(vehicleName) && 0 < vehicleDef.m_unlockedWithChpt)
		{
			bool usedEveryVehicle = true;
			foreach (VehicleDef vehicleDefinition in m_vehicleDefinitions)
			{
				if (0 < vehicleDefinition.m_unlockedWithChpt && !saveGameData.HasVehicleFinishedALevel(vehicleDefinition.m_vehicleName))
				{
					usedEveryVehicle = false;
					break;
				}
			}
			if (usedEveryVehicle)
			{
				SocialManager.m_singleton.ReportCompleted("grp.UsedEveryVehicle", vehicleName);
			}
		}
		saveGameData.PostScore(levelName, score, out newHighScore, out highscore);
		// Stays -1 for a gold run, for any result outside the switch below, and when the scene is
		// in no chapter.
		nextTrophyScore = -1;
		if (firstTimeCompleted)
		{
			CheckFinishedReshootLevels(levelName, vehicleName);
		}
		for (int j = 0; j < m_chapterDefinitions.Length; j++)
		{
			ChapterDef chapterDef = m_chapterDefinitions[j];
			foreach (LevelDefinition levelDefinition in chapterDef.m_levelDefs)
			{
				if (levelName != levelDefinition.m_levelName)
				{
					continue;
				}
				// The trophy comes from this run's score, not from the stored highscore.
				levelCompletion = levelDefinition.GetTrophyForScore(score);
				if (levelCompletion == LevelCompletion.Gold)
				{
					UpdateUnlockBonus(chapterDef, j, vehicleName, out bonusLevelUnlocked);
				}
				else
				{
					// Picks the threshold of the next trophy up; for example, a Bronze run reports
					// m_scoreForTrophies[1] as the score still to beat.
					switch (levelCompletion)
					{
					case LevelCompletion.Unlocked:
						nextTrophyScore = levelDefinition.m_scoreForTrophies[0];
						break;
					case LevelCompletion.Bronze:
						nextTrophyScore = levelDefinition.m_scoreForTrophies[1];
						break;
					case LevelCompletion.Silver:
						nextTrophyScore = levelDefinition.m_scoreForTrophies[2];
						break;
					}
				}
				LevelDefinition nextLevel = levelDefinition.m_nextLevel;
				// With no next level, UnlockLevel receives an empty name.
				saveGameData.UnlockLevel((null == nextLevel) ? string.Empty : nextLevel.m_levelName);
				LevelDefinition[] levelsToUnlock = levelDefinition.m_levelsToUnlock;
				for (int j2 = 0; j2 < levelsToUnlock.Length; j2++)
				{
					saveGameData.UnlockLevel(levelsToUnlock[j2].m_levelName);
				}
				string vehicleToUnlockOnCompletion = levelDefinition.m_vehicleToUnlockOnCompletion;
				if (string.Empty != vehicleToUnlockOnCompletion)
				{
					saveGameData.UnlockVehicle(levelDefinition.m_vehicleToUnlockOnCompletion, 0);
				}
				saveGameData.UnhideVehicles(levelDefinition.m_vehiclesToUnhideOnCompletion);
				saveGameData.UnlockUpgrades(levelDefinition.m_upgradeToUnlockOnCompletion, 10);
				// Analytics are sent for every completion, but the social level-completed report
				// and the done-it-all check below run only on the first.
				Analytics.LevelCompleted(levelName, levelTime, firstTimeCompleted, score, takeNum, timeLeft, vehicleName, vehicleUpgrades, vehicleParachuteUsed, stuntManParachuteUsed, levelCompletion);
				ReportChapterTotalScores();
				if (firstTimeCompleted)
				{
					SocialManager.m_singleton.LevelCompleted(levelName, vehicleName);
					UpdateAllDoneAchievement(vehicleName);
				}
				// Returns after the first matching level; levelCompletion is only set to Unlocked
				// when the scene matched no level at all.
				return;
			}
		}
		levelCompletion = LevelCompletion.Unlocked;
	}

	/// <summary>
	/// Only chapter index 3 is checked, and completing its bonus level does not count. The
	/// achievement is reported once every level before the bonus has been completed; it is called
	/// only on a level's first completion.
	/// </summary>
	private void CheckFinishedReshootLevels(string levelName, string vehicleName)
	{
		int levelChapterIdx = GetLevelChapterIdx(levelName);
		if (3 != levelChapterIdx)
		{
			return;
		}
		LevelDefinition[] levelDefs = m_chapterDefinitions[levelChapterIdx].m_levelDefs;
		int bonusLevelIdx = levelDefs.Length - 1;
		if (GetLevelIdx(levelName) == bonusLevelIdx)
		{
			return;
		}
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		for (int i = 0; i < bonusLevelIdx; i++)
		{
			if (!saveGameData.HasLevelBeenCompleted(levelDefs[i].m_levelName))
			{
				return;
			}
		}
		SocialManager.m_singleton.ReportCompleted("grp.ReShootsLevel5", vehicleName);
	}

	/// <summary>
	/// Sums positive highscores per chapter, so unplayed levels at -1 add nothing, and reports each
	/// chapter and then the total. A highscore above 9000 aborts the whole method: chapters already
	/// reported stay reported, but Total is not sent.
	/// </summary>
	private void ReportChapterTotalScores()
	{
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		int totalScore = 0;
		foreach (ChapterDef chapterDef in m_chapterDefinitions)
		{
			int chapterScore = 0;
			foreach (LevelDefinition levelDefinition in chapterDef.m_levelDefs)
			{
				int levelHighscore = saveGameData.GetLevelHighscore(levelDefinition.m_levelName);
				if (9000 < levelHighscore)
				{
					return;
				}
				if (0 < levelHighscore)
				{
					chapterScore += levelHighscore;
					string levelDisplayName = levelDefinition.m_levelDisplayName;
					levelDisplayName = levelDisplayName.TrimStart();
					// A per-level score is reported only for levels whose trimmed display name is
					// exactly "B".
					if ("B" == levelDisplayName)
					{
						SocialManager.m_singleton.ReportLevelScore(chapterDef.m_chapterName, levelDisplayName, levelHighscore);
					}
				}
			}
			SocialManager.m_singleton.ReportScore("Chapter_" + chapterDef.m_chapterName, chapterScore);
			totalScore += chapterScore;
		}
		SocialManager.m_singleton.ReportScore("Total", totalScore);
	}

	public void NextLevel()
	{
		NextLevel(Color.black);
	}

	/// <summary>
	/// Finds the loaded scene and picks the target in this order: the gamebot extra list, a pending
	/// m_nextLevel, the level's own next level, a gamebot switch to the extra list, and finally the
	/// first level of the first chapter. A scene that is in no chapter also falls back to the first
	/// level.
	/// </summary>
	public void NextLevel(Color backgroundColor)
	{
		for (int i = 0; i < m_chapterDefinitions.Length; i++)
		{
			LevelDefinition[] levelDefs = m_chapterDefinitions[i].m_levelDefs;
			foreach (LevelDefinition levelDefinition in levelDefs)
			{
				if (Application.loadedLevelName != levelDefinition.m_levelName)
				{
					continue;
				}
				if (m_gamebotState == GamebotState.ExtraLevels)
				{
					// The index advances before the check; for example, with 3 extras, index 2
					// becomes 3, equals the length, and ends the bot.
					m_gamebotExtraLevelsIdx++;
					if (m_gamebotExtraLevels.Length == m_gamebotExtraLevelsIdx)
					{
						GamebotDone();
					}
					else
					{
						// Extra-list loads pass 0 as the previous level time, so that time is not
						// added to the save's game time.
						LoadLevel(m_gamebotExtraLevels[m_gamebotExtraLevelsIdx], backgroundColor, displayLoadingScreen: true, fromBoot: false, 0f);
					}
				}
				else if (m_nextLevel.Length != 0)
				{
					LoadLevel(m_nextLevel, backgroundColor, displayLoadingScreen: true, fromBoot: false, LevelTime.m_singleton.GetLevelTime());
				}
				else
				{
					LevelDefinition nextLevel = levelDefinition.m_nextLevel;
					if (nextLevel)
					{
						LoadLevel(nextLevel.m_levelName, backgroundColor, displayLoadingScreen: true, fromBoot: false, LevelTime.m_singleton.GetLevelTime());
					}
					else if (m_gamebotState == GamebotState.RegularLevels)
					{
						if (m_gamebotExtraLevels.Length == 0)
						{
							GamebotDone();
						}
						else
						{
							m_gamebotState = GamebotState.ExtraLevels;
							m_gamebotExtraLevelsIdx = 0;
							LoadLevel(m_gamebotExtraLevels[0], backgroundColor, displayLoadingScreen: true, fromBoot: false, LevelTime.m_singleton.GetLevelTime());
						}
					}
					else
					{
						LoadLevel(m_chapterDefinitions[0].m_levelDefs[0].m_levelName, backgroundColor, displayLoadingScreen: true, fromBoot: false, LevelTime.m_singleton.GetLevelTime());
					}
				}
				return;
			}
		}
		LoadLevel(m_chapterDefinitions[0].m_levelDefs[0].m_levelName, backgroundColor, displayLoadingScreen: true, fromBoot: false, LevelTime.m_singleton.GetLevelTime());
	}

	/// <summary>
	/// Unlike GoToWaiting, this does not hide the loading text or fade sound back in; it only stops
	/// the bot and disables the component.
	/// </summary>
	private void GamebotDone()
	{
		m_gamebotState = GamebotState.Off;
		m_state = State.Waiting;
		base.enabled = false;
		print("Gamebot done.");
	}

	public int GetNumberLevels(int chapterIdx)
	{
		ChapterDef chapterDef = m_chapterDefinitions[chapterIdx];
		LevelDefinition[] levelDefs = chapterDef.m_levelDefs;
		return levelDefs.Length;
	}

	public string GetLevelDisplayName(int chapterIdx, int levelIdx)
	{
		ChapterDef chapterDef = m_chapterDefinitions[chapterIdx];
		LevelDefinition[] levelDefs = chapterDef.m_levelDefs;
		return levelDefs[levelIdx].m_levelDisplayName;
	}

	public GameObject GetLevelIcon(int chapterIdx, int levelIdx)
	{
		ChapterDef chapterDef = m_chapterDefinitions[chapterIdx];
		LevelDefinition[] levelDefs = chapterDef.m_levelDefs;
		return levelDefs[levelIdx].m_iconPrefab;
	}

	/// <summary>
	/// Returns 0 when the loaded scene is not a known level.
	/// </summary>
	public int GetLevelBonus()
	{
		for (int i = 0; i < m_chapterDefinitions.Length; i++)
		{
			LevelDefinition[] levelDefs = m_chapterDefinitions[i].m_levelDefs;
			foreach (LevelDefinition levelDefinition in levelDefs)
			{
				if (Application.loadedLevelName == levelDefinition.m_levelName)
				{
					return levelDefinition.m_bonusScore;
				}
			}
		}
		return 0;
	}

	public LevelCompletion GetLevelCompletion(int chapterIdx, int levelIdx)
	{
		ChapterDef chapterDef = m_chapterDefinitions[chapterIdx];
		return GetLevelCompletion(chapterDef, levelIdx);
	}

	/// <summary>
	/// Hidden and Locked come straight from the save status; any other status maps the stored
	/// highscore through the level's trophy thresholds.
	/// </summary>
	private LevelCompletion GetLevelCompletion(ChapterDef chapterDef, int levelIdx)
	{
		LevelDefinition[] levelDefs = chapterDef.m_levelDefs;
		LevelDefinition levelDefinition = levelDefs[levelIdx];
		string levelName = levelDefinition.m_levelName;
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		SaveGameData.LevelStatus levelStatus = saveGameData.GetLevelStatus(levelName);
		switch (levelStatus)
		{
		case SaveGameData.LevelStatus.Hidden:
			return LevelCompletion.Hidden;
		case SaveGameData.LevelStatus.Locked:
			return LevelCompletion.Locked;
		default:
		{
			int levelHighscore = saveGameData.GetLevelHighscore(levelName);
			return levelDefinition.GetTrophyForScore(levelHighscore);
		}
		}
	}

	public void LoadLevel(int chapterIdx, int levelIdx, float previousLevelTime)
	{
		ChapterDef chapterDef = m_chapterDefinitions[chapterIdx];
		LevelDefinition[] levelDefs = chapterDef.m_levelDefs;
		LoadLevel(levelDefs[levelIdx].m_levelName, previousLevelTime);
	}

	public void LoadLevel(string level, float previousLevelTime)
	{
		LoadLevel(level, Color.black, displayLoadingScreen: true, fromBoot: false, previousLevelTime);
	}

	/// <summary>
	/// A call made while not Waiting or GamebotWaiting only logs an error and proceeds. Clearing
	/// m_nextLevel makes a bonus redirect a one-shot. The order of steps is: set up the screen,
	/// update the save, fade sound, then start the async load and enter Loading.
	/// </summary>
	public void LoadLevel(string levelName, Color backgroundColor, bool displayLoadingScreen, bool fromBoot, float previousLevelTime)
	{
		if (m_state != State.Waiting && m_state != State.GamebotWaiting)
		{
			Debug.LogError("Loading screen not waiting " + m_state);
		}
		m_backgroundColor = backgroundColor;
		m_displayLoadingScreen = displayLoadingScreen;
		m_nextLevel = string.Empty;
		m_loadTimer = 0f;
		base.enabled = true;
		m_loadingLevel = null;
		// The break leaves only the inner loop, so if the same name appears in more than one
		// chapter, the match in the last chapter wins.
		for (int i = 0; i < m_chapterDefinitions.Length; i++)
		{
			LevelDefinition[] levelDefs = m_chapterDefinitions[i].m_levelDefs;
			foreach (LevelDefinition levelDefinition in levelDefs)
			{
				if (levelName == levelDefinition.m_levelName)
				{
					m_loadingLevel = levelDefinition;
					break;
				}
			}
		}
		if (displayLoadingScreen)
		{
			m_loadingScreenText.Show(m_backgroundColor, (null != m_loadingLevel) ? m_loadingLevel.m_loadingScreenTextKey : string.Empty);
		}
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		// The started event and the played flag are recorded only on a level's first load.
		if (!saveGameData.HasLevelBeenPlayed(levelName))
		{
			Analytics.LevelStarted(levelName);
			saveGameData.PlayedLevel(levelName);
		}
		// The time of the level being left is added to the save before the new scene loads.
		saveGameData.AddGameTime(previousLevelTime);
		if (GamebotState.Off != m_gamebotState)
		{
			print("Gamebot loading: " + levelName);
		}
		SoundSystem.m_singleton.FadeOut(m_soundFadeOutLength);
		m_state = State.Loading;
		m_asyncLoading = Application.LoadLevelAsync(levelName);
	}

	public Color GetBackgroundColor()
	{
		return m_backgroundColor;
	}

	/// <summary>
	/// Resets the save and then rebuilds a starting state: the first level is unlocked, each
	/// chapter's last level is hidden, three upgrades and the named vehicles are relocked or
	/// hidden, and PickupTruck is left unlocked.
	/// </summary>
	public void DebugLockAll()
	{
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		saveGameData.DebugLockAll();
		saveGameData.UnlockLevel(m_chapterDefinitions[0].m_levelDefs[0].m_levelName);
		saveGameData.DebugLockUpgrade("DanceMoves");
		saveGameData.DebugLockUpgrade("Bailout");
		saveGameData.DebugLockUpgrade("Sponsored");
		foreach (ChapterDef chapterDef in m_chapterDefinitions)
		{
			saveGameData.DebugHideLevel(chapterDef.m_levelDefs[chapterDef.m_levelDefs.Length - 1].m_levelName);
		}
		saveGameData.DebugHideVehicle("4WD");
		saveGameData.DebugHideVehicle("WRX");
		saveGameData.DebugHideVehicle("DuneBuggy");
		saveGameData.DebugHideVehicle("StadiumRacer");
		saveGameData.DebugHideVehicle("BigWheel");
		saveGameData.DebugHideVehicle("BusMonsterTruck");
		saveGameData.DebugHideVehicle("Caddy");
		saveGameData.DebugHideVehicle("GeneralLee");
		saveGameData.DebugHideVehicle("MoonBuggy");
		saveGameData.DebugHideVehicle("BatMobile");
		saveGameData.DebugHideVehicle("Truckasaurus");
		saveGameData.DebugHideVehicle("Ambo");
		saveGameData.UnlockVehicle("PickupTruck", 0);
	}

	/// <summary>
	/// Unlocks every non-bonus level and gives each one a huge score, except the first level of
	/// every chapter and the second level of chapter 0. Bonus levels are left as they were.
	/// </summary>
	public void DebugAllGold()
	{
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		for (int i = 0; i < m_chapterDefinitions.Length; i++)
		{
			ChapterDef chapterDef = m_chapterDefinitions[i];
			for (int j = 0; j < chapterDef.m_levelDefs.Length - 1; j++)
			{
				LevelDefinition levelDefinition = chapterDef.m_levelDefs[j];
				string levelName = levelDefinition.m_levelName;
				saveGameData.UnlockLevel(levelName);
				if (j == 0)
				{
					continue;
				}
				if (j == 1 && i == 0)
				{
					continue;
				}
				saveGameData.DebugGiveHugeScore(levelName);
			}
		}
	}

	public bool IsGamebotActive()
	{
		return !(GamebotState.Off == m_gamebotState);
	}

	/// <summary>
	/// Makes two passes: the first counts owned vehicles, the second returns the one at a random
	/// position among them in table order. With 3 owned, Range gives 0 to 2, and 1 picks the second
	/// owned entry. With none owned, Range(0, 0) gives 0, nothing matches, and the PickupTruck
	/// definition is returned.
	/// </summary>
	public VehicleDef GetRandomOwnedVehicle()
	{
		VehicleDef vehicleDef = GetVehicleDef("PickupTruck");
		int ownedCount = 0;
		for (int i = 0; i < m_vehicleDefinitions.Length; i++)
		{
			if (SaveGame.m_singleton.m_saveGameData.IsVehicleOwned(m_vehicleDefinitions[i].m_vehicleName))
			{
				ownedCount++;
			}
		}
		int randomIdx = UnityEngine.Random.Range(0, ownedCount);
		ownedCount = 0;
		foreach (VehicleDef vehicleDefinition in m_vehicleDefinitions)
		{
			if (SaveGame.m_singleton.m_saveGameData.IsVehicleOwned(vehicleDefinition.m_vehicleName))
			{
				if (ownedCount == randomIdx)
				{
					return vehicleDefinition;
				}
				ownedCount++;
			}
		}
		return vehicleDef;
	}

	/// <summary>
	/// Linear search by name; returns null when no entry matches, including for an empty name.
	/// </summary>
	public VehicleDef GetVehicleDef(string vehicleName)
	{
		foreach (VehicleDef vehicleDef in m_vehicleDefinitions)
		{
			if (vehicleName == vehicleDef.m_vehicleName)
			{
				return vehicleDef;
			}
		}
		return null;
	}

	public UpgradeDef GetUpgradeDef(string upgradeName)
	{
		foreach (UpgradeDef upgradeDef in m_upgradeDefinitions)
		{
			if (upgradeName == upgradeDef.m_upgradeName)
			{
				return upgradeDef;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null both when the scene is not a known level and when its m_vehicleUntilCompleted
	/// is empty.
	/// </summary>
	public VehicleDef GetVehicleUntilCompleted()
	{
		for (int i = 0; i < m_chapterDefinitions.Length; i++)
		{
			LevelDefinition[] levelDefs = m_chapterDefinitions[i].m_levelDefs;
			foreach (LevelDefinition levelDefinition in levelDefs)
			{
				if (Application.loadedLevelName == levelDefinition.m_levelName)
				{
					string vehicleUntilCompleted = levelDefinition.m_vehicleUntilCompleted;
					if (string.Empty != vehicleUntilCompleted)
					{
						return GetVehicleDef(vehicleUntilCompleted);
					}
					return null;
				}
			}
		}
		return null;
	}

	public bool IsStadiumLevel()
	{
		LevelDefinition currentLevelDef = GetCurrentLevelDef();
		if (currentLevelDef)
		{
			return currentLevelDef.IsStadiumLevel();
		}
		return false;
	}

	public bool IsDesertLevel()
	{
		LevelDefinition currentLevelDef = GetCurrentLevelDef();
		if (currentLevelDef)
		{
			return currentLevelDef.IsDesertLevel();
		}
		return false;
	}

	public bool IsMarsLevel()
	{
		LevelDefinition currentLevelDef = GetCurrentLevelDef();
		if (currentLevelDef)
		{
			return currentLevelDef.IsMarsLevel();
		}
		return false;
	}

	/// <summary>
	/// True when the loaded level's index within its chapter is that chapter's last index.
	/// </summary>
	public bool IsBonusLevel()
	{
		int currentChapterIdx = GetCurrentChapterIdx();
		int currentLevelIdx = GetCurrentLevelIdx();
		return currentLevelIdx == m_chapterDefinitions[currentChapterIdx].m_levelDefs.Length - 1;
	}

	public int GetCurrentChapterIdx()
	{
		return GetLevelChapterIdx(Application.loadedLevelName);
	}

	public string GetCurrentChapterDisplayName()
	{
		int currentChapterIdx = GetCurrentChapterIdx();
		if (currentChapterIdx == -1)
		{
			return string.Empty;
		}
		return Language.Get(m_chapterDefinitions[currentChapterIdx].m_chapterDisplayName);
	}

	public string GetCurrentLevelDisplayName()
	{
		LevelDefinition currentLevelDef = GetCurrentLevelDef();
		if (null == currentLevelDef)
		{
			return string.Empty;
		}
		string levelDisplayName = currentLevelDef.m_levelDisplayName;
		levelDisplayName = levelDisplayName.TrimStart();
		return levelDisplayName;
	}

	/// <summary>
	/// Returns the index of the first chapter containing the name, or -1 when none does.
	/// </summary>
	public int GetLevelChapterIdx(string levelName)
	{
		for (int i = 0; i < m_chapterDefinitions.Length; i++)
		{
			LevelDefinition[] levelDefs = m_chapterDefinitions[i].m_levelDefs;
			for (int j = 0; j < levelDefs.Length; j++)
			{
				if (levelName == levelDefs[j].m_levelName)
				{
					return i;
				}
			}
		}
		return -1;
	}

	private LevelDefinition GetCurrentLevelDef()
	{
		return GetLevelDef(Application.loadedLevelName);
	}

	private LevelDefinition GetLevelDef(string levelName)
	{
		for (int i = 0; i < m_chapterDefinitions.Length; i++)
		{
			LevelDefinition[] levelDefs = m_chapterDefinitions[i].m_levelDefs;
			foreach (LevelDefinition levelDefinition in levelDefs)
			{
				if (levelName == levelDefinition.m_levelName)
				{
					return levelDefinition;
				}
			}
		}
		return null;
	}

	public bool IsCreditsAfter()
	{
		LevelDefinition currentLevelDef = GetCurrentLevelDef();
		if (null == currentLevelDef)
		{
			return false;
		}
		return currentLevelDef.m_showCreditsAfter;
	}

	/// <summary>
	/// Falls back to the first level of the first chapter when the scene is unknown or has no next
	/// level.
	/// </summary>
	public string GetNextLevelName()
	{
		LevelDefinition currentLevelDef = GetCurrentLevelDef();
		if (null == currentLevelDef)
		{
			return m_chapterDefinitions[0].m_levelDefs[0].m_levelName;
		}
		LevelDefinition nextLevel = currentLevelDef.m_nextLevel;
		if (null == nextLevel)
		{
			return m_chapterDefinitions[0].m_levelDefs[0].m_levelName;
		}
		return currentLevelDef.m_nextLevel.m_levelName;
	}

	/// <summary>
	/// The index returned is the position within the level's chapter, not a global position; -1
	/// when the name is absent.
	/// </summary>
	public int GetLevelIdx(string levelName)
	{
		for (int i = 0; i < m_chapterDefinitions.Length; i++)
		{
			LevelDefinition[] levelDefs = m_chapterDefinitions[i].m_levelDefs;
			for (int j = 0; j < levelDefs.Length; j++)
			{
				if (levelName == levelDefs[j].m_levelName)
				{
					return j;
				}
			}
		}
		return -1;
	}

	public int GetCurrentLevelIdx()
	{
		return GetLevelIdx(Application.loadedLevelName);
	}

	/// <summary>
	/// Reports the achievement only when all three save-wide checks hold at once.
	/// </summary>
	public void UpdateAllDoneAchievement(string vehicleName)
	{
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		if (saveGameData.HasEveryLevelBeenCompleted() && saveGameData.IsEveryVehicleOwned() && saveGameData.IsEveryUpgradeUnlocked())
		{
			SocialManager.m_singleton.ReportCompleted("grp.DoneItAll", vehicleName);
		}
	}

	/// <summary>
	/// True when finishing the current level would still change the save: a vehicle to unlock that
	/// is not yet owned, a listed vehicle still hidden, or a listed upgrade still hidden.
	/// </summary>
	public bool AnyRewards()
	{
		LevelDefinition currentLevelDef = GetCurrentLevelDef();
		if (null == currentLevelDef)
		{
			return false;
		}
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		string vehicleToUnlockOnCompletion = currentLevelDef.m_vehicleToUnlockOnCompletion;
		if (string.Empty != vehicleToUnlockOnCompletion && !saveGameData.IsVehicleOwned(vehicleToUnlockOnCompletion))
		{
			return true;
		}
		string[] vehiclesToUnhideOnCompletion = currentLevelDef.m_vehiclesToUnhideOnCompletion;
		if (0 < vehiclesToUnhideOnCompletion.Length)
		{
			for (int i = 0; i < vehiclesToUnhideOnCompletion.Length; i++)
			{
				if (saveGameData.IsVehicleHidden(vehiclesToUnhideOnCompletion[i]))
				{
					return true;
				}
			}
		}
		string[] upgradeToUnlockOnCompletion = currentLevelDef.m_upgradeToUnlockOnCompletion;
		if (0 < upgradeToUnlockOnCompletion.Length)
		{
			for (int j = 0; j < upgradeToUnlockOnCompletion.Length; j++)
			{
				if (saveGameData.IsUpgradeHidden(upgradeToUnlockOnCompletion[j]))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// vehicleDef comes back null when the level names no vehicle or an unknown one.
	/// </summary>
	public void GetVehicleToUnlockOnCompletion(out VehicleDef vehicleDef, out string message, out DirectorBubbles.Size bubbleSize)
	{
		LevelDefinition currentLevelDef = GetCurrentLevelDef();
		if (null == currentLevelDef)
		{
			vehicleDef = null;
			message = string.Empty;
			bubbleSize = DirectorBubbles.Size.Small;
		}
		else
		{
			vehicleDef = GetVehicleDef(currentLevelDef.m_vehicleToUnlockOnCompletion);
			message = currentLevelDef.m_vehicleUnlockMessage;
			bubbleSize = currentLevelDef.m_vehicleUnlockBubbleSize;
		}
	}

	/// <summary>
	/// Outputs stay null, empty and Small unless the level lists vehicles; entries for unknown
	/// names are null.
	/// </summary>
	public void GetVehiclesToUnhideOnCompletion(out VehicleDef[] vehicleDefs, out string message, out DirectorBubbles.Size bubbleSize)
	{
		vehicleDefs = null;
		message = string.Empty;
		bubbleSize = DirectorBubbles.Size.Small;
		LevelDefinition currentLevelDef = GetCurrentLevelDef();
		if (null == currentLevelDef)
		{
			return;
		}
		string[] vehiclesToUnhideOnCompletion = currentLevelDef.m_vehiclesToUnhideOnCompletion;
		int numVehicles = vehiclesToUnhideOnCompletion.Length;
		if (numVehicles != 0)
		{
			vehicleDefs = new VehicleDef[numVehicles];
			for (int i = 0; i < numVehicles; i++)
			{
				vehicleDefs[i] = GetVehicleDef(vehiclesToUnhideOnCompletion[i]);
			}
			message = currentLevelDef.m_vehicleUnhideMessage;
			bubbleSize = currentLevelDef.m_vehicleUnhideBubbleSize;
		}
	}

	/// <summary>
	/// Same pattern as the vehicle version: the array is null when nothing is listed, and unknown
	/// upgrade names become null entries.
	/// </summary>
	public void GetUpgradesToUnlockOnCompletion(out UpgradeDef[] upgradeDefs, out string message, out DirectorBubbles.Size bubbleSize)
	{
		upgradeDefs = null;
		message = string.Empty;
		bubbleSize = DirectorBubbles.Size.Small;
		LevelDefinition currentLevelDef = GetCurrentLevelDef();
		if (null == currentLevelDef)
		{
			return;
		}
		string[] upgradeToUnlockOnCompletion = currentLevelDef.m_upgradeToUnlockOnCompletion;
		int numUpgrades = upgradeToUnlockOnCompletion.Length;
		if (numUpgrades != 0)
		{
			upgradeDefs = new UpgradeDef[numUpgrades];
			for (int i = 0; i < numUpgrades; i++)
			{
				upgradeDefs[i] = GetUpgradeDef(upgradeToUnlockOnCompletion[i]);
			}
			message = currentLevelDef.m_upgradeUnlockMessage;
			bubbleSize = currentLevelDef.m_upgradeUnlockBubbleSize;
		}
	}

	/// <summary>
	/// For an unknown level name, this returns an empty message with a Small bubble.
	/// </summary>
	public void GetLevelUnlockedMessage(string levelName, out string message, out DirectorBubbles.Size bubbleSize)
	{
		message = string.Empty;
		bubbleSize = DirectorBubbles.Size.Small;
		LevelDefinition levelDef = GetLevelDef(levelName);
		if (null != levelDef)
		{
			message = levelDef.m_unlockedMessage;
			bubbleSize = levelDef.m_unlockedMessageBubbleSize;
		}
	}

	/// <summary>
	/// False when the loaded scene is not a known level.
	/// </summary>
	public bool GetLevelRateUs()
	{
		LevelDefinition currentLevelDef = GetCurrentLevelDef();
		if (null == currentLevelDef)
		{
			return false;
		}
		return currentLevelDef.m_askToRate;
	}
}
