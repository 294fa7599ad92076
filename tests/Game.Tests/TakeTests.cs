using UnityEngine;
using Xunit;
using static StartTests;

// Through the example's commands: place ramps and go, drive, win, fail, obstacles, the
// tutorial and cutscene levels, the sponsor's bonus; then the unlocks a completed level gives.
public class TakeTests
{
	/// <summary>
	/// Body is the truck's child, addressed by path; trigger and collide commands name it, while
	/// move, velocity and wheels name the truck itself.
	/// </summary>
	const string Car = "PickupTruck(Clone)", Body = "PickupTruck(Clone)/Sprite";

	/// <summary>
	/// A name that finds nothing throws a null reference here instead of failing an assertion.
	/// </summary>
	static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

	// The first level to ramp placement (then the commands given first), the ramp dragged up out of the zone's middle and its back end down to the ground, Go.
	static GameController Go(string level = null, params string[] first)
	{
		// Five frames reach the director's speech, Next starts the intro cameras, and 310 frames
		// end them at WaitingForTouch.
		GameController gc = StartGame(level);
		Run("frames 5", "tap Next", "frames 310");
		// These commands run during ramp placement, before the ramp exists, so shop and pause
		// screens opened here can still change the take.
		Run(first);
		Run(RampAndGo);
		return gc;
	}

	[Fact]
	public void DraggedRampSnapsToTheGroundAndGoStartsTheTake()
	{
		GameController gc = Go();
		Assert.Equal("Running", gc.GetState());
		Transform ramp = GameObject.Find("Ramp(Clone)").transform;
		// Each end of the ramp lies half its z scale along forward from its centre; with a scale
		// of 8, the ends sit 4 units either way.
		Vector3 low = ramp.position - ramp.forward * ramp.localScale.z * 0.5f, high = ramp.position + ramp.forward * ramp.localScale.z * 0.5f;
		Assert.True(ramp.collider.enabled);
		// The low end snapped to just under the ground at z 20 and the high end rose about 3.5, so
		// the drag both tilted the ramp and placed it.
		Assert.Equal(-0.1f, Mathf.Min(low.y, high.y), 2);
		Assert.Equal(20.0f, Mathf.Min(low.z, high.z), 0);
		Assert.Equal(3.5f, Mathf.Max(low.y, high.y), 0);
		Assert.Null(GameObject.Find("Control Point 1"));
		Assert.Equal("Running Camera", CameraController.m_sSingleton.GetCamera().name);
	}

	[Fact]
	public void DraggingTheGroundWhilePlacingRampsPansTheCameraUnderTheFinger()
	{
		StartGame();
		Run("frames 5", "tap Next", "frames 310", "drag Ground 480 100");
		// The ground's origin projected back through the same camera lands under the drag's end
		// point, within one decimal place.
		Vector3 ground = CameraController.m_sSingleton.GetCamera().WorldToScreenPoint(GameObject.Find("Ground").transform.position);
		Assert.Equal(480.0f, ground.x, 1);
		Assert.Equal(100.0f, ground.y, 1);
	}

	[Fact]
	public void ControlsAndTouchesScore()
	{
		GameController gc = Go("FarmLevel2");
		// The Metal Track trigger swaps road noise for the crush sound, and the Zoom Zone widens
		// the view to an orthographic size of 12.
		Run("wheels " + Car + " 300 Ground", "trigger " + Body + " \"Metal Track\"", "trigger " + Body + " \"Zoom Zone\"", "frames 60");
		Assert.Equal("57km/h", OtherScenes.Text("GUISpeed"));
		Assert.Contains("1Metal_track_crush", OtherScenes.Sounds());
		Assert.DoesNotContain("1Road_Noise", OtherScenes.Sounds());
		Assert.Equal(12.0f, CameraController.m_sSingleton.GetCamera().orthographicSize);
		Score score = Get<Score>("Score");
		// The truck is lifted with its wheels off the ground, and the held accelerator turns it in
		// the air until a backflip scores.
		Run("move " + Car + " 0 10 30", "wheels " + Car + " 0", "velocity " + Car + " 0 0 0", "hold Accelerator 170");
		Assert.Equal(500, score.GetScore(Score.ScoreType.BackFlip));
		float fuel = gc.GetCar().GetRocketTimeLeft();
		// Boost burns rocket fuel; the star scores a pickup, the crate on the truck a collision,
		// and the crate on the helicopter the helicopter bonus.
		Run("hold Boost 10", "trigger " + Body + " Star", "collide " + Body + " Crate 10", "collide Crate Helicopter/Sprite 10");
		Assert.True(gc.GetCar().GetRocketTimeLeft() < fuel);
		Assert.True(gc.GetFinishTimer() < 20.0f);
		Assert.Equal(100, score.GetScore(Score.ScoreType.Pickup));
		Assert.Equal(100, score.GetScore(Score.ScoreType.Collision));
		Assert.Equal(1000, score.GetScore(Score.ScoreType.Helicopter));
		Run("tap \"Vehicle Parachute\"");
		Assert.True(gc.GetCar().HasParachuteBeenActive());
		Run("tap Eject", "frames 2", "tap \"Stunt Man Parachute\"");
		StuntManSpawner spawner = Get<StuntManSpawner>("StuntManSpawner");
		Assert.True(gc.IsEjected());
		Assert.True(spawner.IsParachuteSpawned());
	}

	[Fact]
	public void RestingInTheLandingZoneWinsTalliesBanksAndUnlocks()
	{
		GameController gc = Go();
		Run(Land);
		Run("frames 20");
		Assert.Equal("Won", gc.GetState());
		Score score = Get<Score>("Score");
		int total = score.GetTotalScore();
		// The tally is checked within 100 points, because the finish-time term is rounded; a
		// finish timer of 12.34 adds round(1234) = 1234.
		Assert.InRange(total - (2000 + 1000 + 500 + LoadingScreen.m_singleton.GetLevelBonus() + Mathf.RoundToInt(100 * gc.GetFinishTimer())), -100, 100);
		SaveGameData save = SaveGame.m_singleton.m_saveGameData;
		// Credits start at 1000, and the whole total is banked.
		Assert.Equal(1000 + total, save.GetCredits());
		Assert.Equal(total, save.GetLevelHighscore(Scenes.FirstLevel));
		Assert.Equal(SaveGameData.LevelStatus.Unlocked, save.GetLevelStatus(Prefabs.TutorialLevel));

		WinScreen win = Get<WinScreen>("WinScreen");
		// A thousand frames let the win screen count its total up; the shown text begins with the
		// total and a space.
		Run("frames 1000");
		Assert.StartsWith(total + " ", win.m_totalScore.text);
		Assert.True(win.m_trophies[2].activeSelf);
		Run("tap Play", "frames 60");
		Assert.Equal("WaitingForNextLevelSelect", gc.GetState());
		Assert.True(GameObject.Find("LevelSelectScreen") && GameObject.Find("LevelButton(Clone)/Gold") && GameObject.Find("LevelButton(Clone)/Locked"));
	}

	// Billing made paid by the test's own call: Sponsored bought from the credits screen adds half the take to the win tally and the credits;
	// Durable, bought with credits, leaves the undamaged car its no-damage score.
	[Fact]
	public void SponsoredAndDurableBoughtForTheTakeCountInTheWin()
	{
		// Paid billing lets the Sponsored purchase go through; it is switched off again right
		// after the purchases and before the landing.
		GoogleIAB.TestSetPaid(true);
		Go(null, "tap Pause", "frames 30", "tap BuyCreditsButton", "frames 3", "tap SponsorButton", "frames 5", "tap BuyIAPUpgradeScreen/BuyButton", "frames 20",
			"tap DurableIcon(Clone)", "frames 5", "tap BuyUpgradeScreen/Buy1", "frames 10", "tap PlayButton", "frames 60");
		GoogleIAB.TestSetPaid(false);
		Run(Land);
		Run("frames 1000");
		Score score = Get<Score>("Score");
		int total = score.GetTotalScore();
		Assert.Equal(1000, score.GetScore(Score.ScoreType.NoDamage));
		// Sponsored adds half with integer division: a total of 5001 shows 5001 * 3 / 2 = 7501.
		Assert.StartsWith(total * 3 / 2 + " ", Get<WinScreen>("WinScreen").m_totalScore.text);
		// 700 is the 1000 starting credits less what Durable cost.
		Assert.Equal(700 + total * 3 / 2, SaveGame.m_singleton.m_saveGameData.GetCredits());
	}

	[Fact]
	public void EachFailShowsItsReasonRestartRestoresTheTakeAndBailoutOpensTheUpgrade()
	{
		GameController gc = Go();
		FailScreen fail = Utils.FindChild(GameObject.Find("Level"), "FailScreen").GetComponent<FailScreen>();
		Score score = Get<Score>("Score");
		// Each take is run in turn from the Running state that the previous take's retry and Go
		// left behind, so the order of entries matters.
		var takes = new (FailScreen.FailReason reason, string[] lines)[] {
			(FailScreen.FailReason.FailTrigger, new[] { "trigger " + Body + " \"Fail Zone\"" }),
			(FailScreen.FailReason.VehicleDestroyed, new[] { "collide " + Body + " Tractor 10" }),
			(FailScreen.FailReason.VehicleDestroyed, new[] { "trigger " + Body + " Mine" }),
			(FailScreen.FailReason.HitHead, new[] { "move " + Car + " 0 0 55", "frames 2" }),
			(FailScreen.FailReason.HitHead, new[] { "tap Eject", "velocity StuntManEject(Clone) 0 0 40" }),
			(FailScreen.FailReason.HitHead, new[] { "tap Eject", "trigger StuntManEject(Clone) \"Landing Zone\"", "velocity StuntManEject(Clone) 0 0 40" }),
			(FailScreen.FailReason.TimeOut, new[] { "hold Accelerator 2", "frames 1000" }),
			(FailScreen.FailReason.StoppedOutOfFlags, new[] { "tap Eject", "velocity StuntManEject(Clone) 0 0 0", "frames 30" }) };
		foreach (var take in takes)
		{
			// The star is picked up first, so a nonzero score exists for Retry to clear.
			Run("trigger " + Body + " Star");
			Run(take.lines);
			// 110 frames are enough for every reason's fail screen to come up.
			Run("frames 110");
			Assert.Equal("Failed", gc.GetState());
			Assert.Equal(Language.Get(fail.m_reasonKeys[(int)take.reason]), fail.m_reasonText.text);
			Run("tap Retry", "frames 60");
			Assert.Equal("WaitingForTouch", gc.GetState());
			Assert.Equal(0, score.GetTotalScore());
			// Retry puts the truck back at its start and restores the ramp and the star, so the
			// next take begins as the first one did.
			Assert.Equal(new Vector3(0, 0.6f, 0), GameObject.Find(Car).transform.position);
			Assert.True(GameObject.Find("Ramp(Clone)") && GameObject.Find("Star"));
			// The wheels on the ground before Go match the state RampAndGo sets up.
			Run("wheels " + Car + " 0 Ground", "tap Go", "frames 60");
			Assert.Equal("Running", gc.GetState());
		}
		// After the loop the take is failed once more, and Bailout opens the IAP upgrade screen.
		Run("trigger " + Body + " \"Fail Zone\"", "frames 5", "tap Bailout", "frames 60");
		Assert.True(GameObject.Find("BuyIAPUpgradeScreen"));
	}

	// On the windy level: the flag flaps hard and the ambience blows fast until the Bailout upgrade clamps the wind.
	[Fact]
	public void ObstaclesReactToTouchesAndAreRestoredOnRestart()
	{
		GameController gc = Go(Level.WindyLevel);
		Vector3 busPos = GameObject.Find("Bus").transform.position;
		Run("trigger " + Body + " \"Fence Trigger\"", "trigger Scarecrow \"Scarecrow Trigger\"", "trigger " + Body + " \"Hay Trigger\"",
			"collide Crate Helicopter/Sprite 10", "collide Crate \"Gas Tank\" 10", "move Bus 0 1.5 57", "velocity Bus 0 0 5", "frames 20");
		Assert.True(GameObject.Find("Broken Fence") && GameObject.Find("Fallen Scarecrow") && GameObject.Find("Hay Bale(Clone)"));
		Assert.Null(GameObject.Find("Fence"));
		Assert.True(Get<HelicopterHovering>("Helicopter").IsBroken());
		Assert.False(GameObject.Find("Gas Tank").renderer.enabled);
		Run("move " + Car + " 0 0.6 40", "trigger " + Body + " \"Exploding Barrel\"", "frames 110");
		Assert.Null(GameObject.Find("Exploding Barrel"));
		// The barrel's blast removes the car, which fails the take.
		Assert.Null(gc.GetCar());
		Assert.Equal("Failed", gc.GetState());
		Animation flag = Get<Animation>("Flag Pole"), traffic = Get<Animation>("Traffic");
		Assert.True(flag.IsPlaying("FlagExtremeWind") && traffic.isPlaying && OtherScenes.Sounds().Contains("2Road"));
		// The stunt man reaching the road stops the traffic animation, disables its collider,
		// removes Turn Around 1 and silences the road sound.
		Run("trigger StuntManEject(Clone) Road");
		Assert.False(traffic.isPlaying || traffic.collider.enabled || GameObject.Find("Turn Around 1") || OtherScenes.Sounds().Contains("2Road"));

		Run("tap Retry", "frames 5");
		Assert.True(flag.IsPlaying("FlagExtremeWind") && traffic.isPlaying && GameObject.Find("Turn Around 1") && OtherScenes.Sounds().Contains("2Road"));
		Assert.True(GameObject.Find("Fence") && GameObject.Find("Scarecrow") && GameObject.Find("Exploding Barrel"));
		Assert.Null(GameObject.Find("Broken Fence") ?? GameObject.Find("Hay Bale(Clone)") ?? GameObject.Find("Fallen Scarecrow"));
		Assert.False(Get<HelicopterHovering>("Helicopter").IsBroken());
		// Retry also returns moved rigid bodies to their start positions at rest.
		Assert.Equal(busPos, GameObject.Find("Bus").transform.position);
		Assert.Equal(Vector3.zero, GameObject.Find("Bus").rigidbody.velocity);
		Assert.True(1.5f <= Get<AudioSource>("0Atmos").pitch); // fast-wind intensity
		GoogleIAB.TestSetPaid(true);
		// The bought Bailout upgrade clamps the wind to 16, which sets the flag swaying and drops
		// the ambience pitch below 1.5.
		Run("frames 60", "wheels " + Car + " 0 Ground", "tap Go", "frames 60", "trigger " + Body + " \"Fail Zone\"", "frames 5", "tap Bailout", "frames 60", "tap BuyIAPUpgradeScreen/BuyButton", "frames 20");
		GoogleIAB.TestSetPaid(false);
		Run("tap PlayButton", "frames 60");
		Assert.Equal(16.0f, gc.GetWindSpeed());
		Assert.True(flag.IsPlaying("FlagPoleSway") && Get<AudioSource>("0Atmos").pitch < 1.5f);
	}

	[Fact]
	public void TutorialStepsAndTheCutsceneMoveOn()
	{
		GameController gc = StartGame(Prefabs.TutorialLevel);
		// The truck is lifted and the accelerator held until the tutorial moves on to its
		// front-flip step.
		Run("frames 5", "tap Next", "frames 310", "move " + Car + " 0 10 20", "hold Accelerator 130");
		Assert.Equal(Language.Get("TUTORIAL_FRONTFLIP"), GameObject.Find("Small Bubble/Text").GetComponent<TextMesh>().text);
		// Braking to rest and tapping Next finish the tutorial step and score 1000.
		Run("hold Brake 400", "velocity " + Car + " 0 0 0", "frames 10", "tap Next", "frames 5");
		Assert.Equal("Running", gc.GetState());
		Assert.Equal(1000, Get<Score>("Score").GetTotalScore());

		StartGame(Prefabs.CutsceneLevel);
		// The cutscene runs 905 frames and then loads the stadium level without input.
		Run("frames 905");
		Assert.Equal("StadiumLevel1", Application.loadedLevelName);
	}

	[Fact]
	public void CompletingALevelUnlocksWhatItsDefinitionNamesAndGoldEverywhereUnlocksTheBonusLevel()
	{
		StartGame();
		SaveGameData save = SaveGame.m_singleton.m_saveGameData;
		VehicleUpgrades upgrades = GameObject.Find("Game Controller").GetComponent<VehicleUpgrades>();
		LoadingScreen.LevelCompletion completion;
		bool high;
		int best, next;
		string bonus = null;
		foreach (string level in new[] { "FarmLevel1", Prefabs.TutorialLevel, "FarmLevel2", "FarmLevel3", "FarmLevel4", "FarmLevel5", "FarmLevel6" })
		{
			// bonus starts null; this checks that no earlier completion named a bonus level.
			Assert.Equal(string.Empty, bonus ?? string.Empty);
			Application.LoadLevel(level);
			// FarmLevel2 is given 1200 and every other level 5000, so one level is not gold and
			// the bonus level stays hidden.
			LoadingScreen.m_singleton.CompletedLevel("FarmLevel2" == level ? 1200 : 5000, 1, 1, 5, "PickupTruck", upgrades, false, false, Vector3.zero, out completion, out high, out best, out next, out bonus);
		}
		Assert.Equal(SaveGameData.PurchaseStatus.Unlocked, save.GetVehiclePurchaseStatus("4WD"));
		Assert.Equal(10, save.GetUpgradeCount("StickierTyres"));
		Assert.Equal(string.Empty, bonus);
		Assert.Equal(SaveGameData.LevelStatus.Hidden, save.GetLevelStatus("FarmLevelBonus"));
		Application.LoadLevel("FarmLevel2");
		// A gold score on FarmLevel2 completes gold everywhere; the out parameter then names the
		// bonus level, which becomes unlocked.
		LoadingScreen.m_singleton.CompletedLevel(5000, 1, 1, 5, "PickupTruck", upgrades, false, false, Vector3.zero, out completion, out high, out best, out next, out bonus);
		Assert.Equal("FarmLevelBonus", bonus);
		Assert.Equal(SaveGameData.LevelStatus.Unlocked, save.GetLevelStatus("FarmLevelBonus"));
	}
}
