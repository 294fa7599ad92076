using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one world of static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The first level loads through the start, the singletons come up, the save is read and the
// level goes through the director's speech and the intro cameras to ramp placement.
public class StartTests
{
	public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "stunt-game-tests", Path.GetRandomFileName());

	// Starts the game on a fresh data folder at the scene (the first level by default).
	public static GameController StartGame(string scene = null)
	{
		Program.Start(NewDataFolder(), scene);
		GameObject gc = GameObject.Find("Game Controller");
		return gc ? gc.GetComponent<GameController>() : null;
	}

	// From ramp placement: the ramp laid and Go pressed; then the truck at rest in the landing zone.
	public static readonly string[] RampAndGo = { "wheels PickupTruck(Clone) 0 Ground", "drag \"Ramp Zone\" 747 347", "drag \"Control Point 2\" 213 160", "tap Go", "frames 60" };
	public static readonly string[] Land = { "move PickupTruck(Clone) 0 1 70", "velocity PickupTruck(Clone) 0 0 0", "trigger PickupTruck(Clone)/Sprite \"Landing Zone\"" };

	public static void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			Program.Run(line);
		}
	}

	[Fact]
	public void FirstLevelGoesThroughTheDirectorAndIntroToRampPlacement()
	{
		GameController gc = StartGame();
		Program.Run("frames 5");
		Assert.Equal("DirectorsSpeech", gc.GetState());
		Assert.True(SaveGame.m_singleton && LoadingScreen.m_singleton && StoreManager.m_singleton && SocialManager.m_singleton);
		Assert.True(Scoreoid.m_singleton && AlertManager.m_singleton && SoundSystem.m_singleton);
		Assert.Equal(SaveGameData.LevelStatus.Unlocked, SaveGame.m_singleton.m_saveGameData.GetLevelStatus(Scenes.FirstLevel));

		Program.Run("tap Next");
		Assert.Equal("IntroCams", gc.GetState());
		Program.Run("frames 310");
		Assert.Equal("WaitingForTouch", gc.GetState());
	}

	[Fact]
	public void PersistentAndGameScriptsSurviveALevelLoadAndASecondCopyDestroysItself()
	{
		StartGame();
		Persistent persistent = Persistent.m_singleton;
		GameScripts gameScripts = GameScripts.m_singleton;
		Object.Instantiate(Prefabs.Persistent);
		Application.LoadLevel(Scenes.FirstLevel);
		EngineHost.Frames(2);
		Assert.Same(persistent, Persistent.m_singleton);
		Assert.Same(gameScripts, GameScripts.m_singleton);
		Assert.Single(Object.FindObjectsOfType(typeof(Persistent)));
		Assert.Single(Object.FindObjectsOfType(typeof(GameScripts)));
	}

	// The options chosen in one run (German, km/h, sound off) are what the next start on the same
	// data folder switches to, once the save has been read, the first speech too.
	[Fact]
	public void ASecondStartKeepsTheLanguageUnitsAndSoundChosenInOptions()
	{
		string data = NewDataFolder();
		Program.Start(data, null);
		Run("frames 5", "tap Next", "frames 310", "tap Pause", "frames 30", "tap OptionsButton", "frames 10", "tap LangButton", "frames 10", "tap DEButton",
			"frames 10", "tap SpeedToggle", "frames 30", "tap SoundToggle", "frames 30", "tap BackButton", "frames 10", "tap BackButton", "frames 10", "tap LevelButton(Clone)#1", "frames 30");
		Language.SwitchLanguage(LanguageCode.EN);
		Program.Start(data, null);
		Run("frames 5");
		Assert.Equal(LanguageCode.DE, Language.CurrentLanguage());
		Assert.Equal(Language.Get("DIRECTOR_RAMPS"), GameObject.Find("Small Bubble/Text").GetComponent<TextMesh>().text);
		Assert.False(SaveGame.m_singleton.m_saveGameData.GetMPH());
		Assert.True(SoundSystem.m_singleton.GetMute());
		Language.SwitchLanguage(LanguageCode.EN);
	}
}
