/*
 * Each test loads a scene through StartTests or Program, advances it with scripted command strings
 * and EngineHost frames, then reads state back through small lookups: the first audio source of a
 * named sound event, the single live object of a type, or a named text. The commands and frame
 * counts are tuned to these scenes, so the order of the Run calls matters. An assertion checks
 * what the previous frames left behind, and changing a frame count can move a check before or
 * after the event it waits for.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Sound, the credits roll, the drag race, the vehicle test, the stunt demo and the
// debug scripts, run through the example's scenes and commands; then the gearbox rules.
public class OtherScenesTests
{
	static void StartScene(string scene)
	{
		StartTests.StartGame(scene);
	}

	/// <summary>
	/// Picks the first sound event that matches both group and name and returns its first audio
	/// source. First throws if no event matches, so a renamed or regrouped event fails the test
	/// here rather than at the assertion.
	/// </summary>
	static AudioSource Source(int group, string name)
	{
		return UnitySoundSystem.m_singleton.m_soundEvents.First(e => e.m_eventGroup == group && e.m_eventName == name).m_audioSources[0];
	}

	/// <summary>
	/// Takes index 0 of every loaded object of type T. With none loaded the indexing throws, and
	/// with several the test gets whichever is listed first.
	/// </summary>
	static T One<T>() where T : Object
	{
		return (T)Object.FindObjectsOfType(typeof(T))[0];
	}

	static string Text(string name)
	{
		return OtherScenes.Text(name);
	}

	// A take in a stadium level: its crowd ambience and the wind play, the pause silences the listener but
	// not the menu sounds, and a gold win plays the win music, the tally's beep and the fireworks' bangs;
	// then a desert level plays its hawks and a Mars level its moonscape.
	[Fact]
	public void AStadiumTakePlaysItsAmbienceSilencesThePauseAndAGoldWinPlaysMusicTallyAndFireworks()
	{
		StartTests.StartGame("StadiumLevel1");
		Assert.True(Source(0, "Crowd").isPlaying && Source(0, "Atmos").isPlaying);
		StartTests.Run("frames 5", "tap Next", "frames 310", "tap Pause", "frames 30");
		// Swoosh in group 3 has ignoreListenerPause set, which is how menu sounds stay audible
		// while AudioListener.pause mutes everything else.
		Assert.True(AudioListener.pause && Source(3, "Swoosh").ignoreListenerPause);
		StartTests.Run("tap PlayButton", "frames 60");
		StartTests.Run(StartTests.RampAndGo);
		StartTests.Run(StartTests.Land);
		StartTests.Run("frames 375");
		Assert.False(AudioListener.pause);
		Assert.True(Source(0, "Music01").isPlaying && Source(3, "Counter_Beep").isPlaying && Source(3, "Firework_bang").isPlaying);
		// Each pair is a level to load and the ambience event it must start; one frame after the
		// load is enough for that ambience collection to report playing.
		foreach (string[] level in new[] { new[] { "DesertLevel1", "Hawk_Desert" }, new[] { "ReShootsLevel1", "Moonscape" } })
		{
			Application.LoadLevel(level[0]);
			EngineHost.Frame();
			Assert.True(UnitySoundSystem.m_singleton.m_soundEvents.First(e => level[1] == e.m_eventName).m_ambienceCollections[0].IsPlaying());
		}
	}

	[Fact]
	public void TimerClicksAsTheFinishTimerCrossesThreeTwoAndOne()
	{
		GameController gc = StartTests.StartGame();
		// The finish timer is private, so it is set by reflection. Renaming m_finishTimer makes
		// GetField return null and the SetValue below throw.
		System.Reflection.FieldInfo timer = typeof(GameController).GetField("m_finishTimer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		GameScripts.m_singleton.GetComponent<TimerSound>().Init(gc);
		int clicks = 0;
		// The click source is stopped before every frame, so isPlaying counts only a click started
		// in that frame. Three clicks are expected, from the steps that reach or pass a whole
		// second: 3.0, 1.9 (past 2) and 1.0. The steps to 2.5 and 0.5 cross none since the value
		// before.
		foreach (float t in new[] { 3.5f, 3.0f, 2.5f, 1.9f, 1.0f, 0.5f })
		{
			timer.SetValue(gc, t);
			Source(3, "Timer_click").Stop();
			EngineHost.Frame();
			clicks += Source(3, "Timer_click").isPlaying ? 1 : 0;
		}
		Assert.Equal(3, clicks);
	}

	[Fact]
	public void CreditsCycleTheirLocalizedTextsAndSkipLoadsTheLastLevel()
	{
		StartScene("Credits");
		EngineHost.Frames(2);
		Assert.Contains("A stunt driving game", Text("Credits Text 0"));
		EngineHost.Frames(150 + 9);
		Assert.Contains("(alpha 0.5", Text("Credits Text 0"));
		EngineHost.Frames(20);
		Assert.Contains("Game design | Programming", Text("Credits Text 1"));
		// Once the second text shows, the first text object no longer exists, so Text cannot read
		// a stale one.
		Assert.Null(GameObject.Find("Credits Text 0"));
		// Space skips the roll, and within 300 frames the first level is the loaded one.
		Program.Run("key Space");
		EngineHost.Frames(300);
		Assert.Equal(Scenes.FirstLevel, Application.loadedLevelName);
	}

	[Fact]
	public void DragRaceCountsDownShiftsTimesTheFinishKeepsTheBestAndExplodesAtTheRevLimit()
	{
		StartScene("DragRace");
		DragRaceController dr = One<DragRaceController>();
		Program.Run("frames 100");
		// After 100 frames the run has not started, so no acceleration time has been counted yet.
		Assert.Equal(0.0f, dr.GetAccelTime());
		Program.Run("frames 50");
		Program.Run("wheels DragCar(Clone) 150 Ground");
		Program.Run("velocity DragCar(Clone) 0 0 20");
		Program.Run("hold D 49");
		// With the drive wheels grounded at 150 RPM, 1575 means the gear and final ratio come to
		// 10.5 together (150 × 10.5).
		Assert.Equal(1575.0f, dr.GetEngine().GetRPM());
		// Space shifts up by hand, leaving the gearbox in gear 1.
		Program.Run("key Space");
		Assert.Equal(1, dr.GetEngine().GetGear());
		Program.Run("trigger DragCar(Clone) FinishLine");
		// Crossing the finish records a best time starting with 01, and the drag vehicle then
		// brakes on its own.
		Assert.StartsWith("Best 01.", Text("TimingUI"));
		Assert.True(dr.GetDragVehicle().IsBraking());
		Program.Run("velocity DragCar(Clone) 0 0 0");
		Program.Run("frames 2");
		// Go! restarts the run. The second finish comes 300 frames later, so its time exceeds 2.5
		// s and the earlier best stays on the display.
		Program.Run("gui Go!");
		Program.Run("frames 300");
		Program.Run("velocity DragCar(Clone) 0 0 20");
		Program.Run("trigger DragCar(Clone) FinishLine");
		Assert.StartsWith("Best 01.", Text("TimingUI"));
		Assert.True(2.5f < dr.GetAccelTime());
		// R resets the car. 800 wheel RPM then drives the engine past the rev limit, which
		// destroys the vehicle, removes its UI and plays the explosion.
		Program.Run("key R");
		Program.Run("frames 151");
		Program.Run("wheels DragCar(Clone) 800 Ground");
		Program.Run("frames 2");
		Assert.Null(dr.GetVehicle());
		Assert.Null(GameObject.Find("DragVehicleUI"));
		Assert.True(Source(4, "Explode").isPlaying);
		// Next Vehicle spawns the following definition and applies its gravity to Physics.gravity.
		// One more press returns to definition 0's gravity, and after the Next Camera input the
		// wide camera is active.
		StartTests.Run("axis \"Next Vehicle\" 1 1", "axis \"Next Camera\" 1 2");
		Assert.NotNull(dr.GetVehicle());
		Assert.Equal(dr.m_vehicleDefs[1].m_gravity, Physics.gravity);
		StartTests.Run("axis \"Next Vehicle\" 1 1");
		Assert.Equal(dr.m_vehicleDefs[0].m_gravity, Physics.gravity);
		Assert.True(dr.m_wideCameraGO.activeSelf);
	}

	[Fact]
	public void VehicleTestTimesTheRunAndTheStopWithPerGearReadoutsAndRespawns()
	{
		StartScene("VehicleTest");
		Program.Run("frames 50");
		Program.Run("wheels PickupTruck(Clone) 600 Ground");
		Program.Run("frames 10");
		// The readout joins speed, the current shift and engine RPM. At 600 grounded wheel RPM the
		// truck is already shifting from gear 1 to 2.
		Assert.StartsWith("113km/h | 1 -> 2 | RPM 4488", Text("Car UI"));
		Program.Run("velocity PickupTruck(Clone) 0 0 30");
		Program.Run("trigger PickupTruck(Clone) FinishLine");
		Program.Run("frames 49");
		Program.Run("velocity PickupTruck(Clone) 0 0 0");
		Program.Run("frames 1");
		VehicleTestController vt = One<VehicleTestController>();
		// Both timers are compared to two decimals. TimingUI is then checked against the getters
		// themselves, so its text must use the same float formatting.
		Assert.Equal(0.22f, vt.GetAccelTime(), 2);
		Assert.Equal(1.0f, vt.GetBrakingTimer(), 2);
		Assert.Equal("0-100m " + vt.GetAccelTime() + " | Stop " + vt.GetBrakingTimer(), Text("TimingUI"));
		Assert.StartsWith("113 | 113 | 0", Text("ShiftSpeedUI"));
		Assert.StartsWith("1000 | 4488 | -1", Text("ShiftRPMUI"));
		// Go! clears both timers to 0.
		Program.Run("gui Go!");
		Program.Run("frames 1");
		Assert.Equal("0-100m 0 | Stop 0", Text("TimingUI"));
		// M respawns the truck at exactly z = -200.
		Program.Run("key M");
		Assert.Equal(-200.0f, GameObject.Find("PickupTruck(Clone)").transform.position.z);
	}

	[Fact]
	public void StuntDemoPlaysItsStuntsWithNoInput()
	{
		StartScene("StuntDemo");
		Program.Run("frames 30");
		Car first = One<Car>();
		Assert.True(first.IsAccelerating());
		Program.Run("frames 150");
		Car next = One<Car>();
		Assert.NotSame(first, next);
		// Assert.False on a Unity object uses its bool conversion, which is false once the object
		// is destroyed, so the first car has been replaced rather than reused.
		Assert.False(first);
	}

	[Fact]
	public void DebugScriptsDoWhatTheyDoOnAnObject()
	{
		List<string> log = new List<string>();
		StartScene("Debug");
		// Log output goes into the list for the checks below. EngineHost.Log is static, so the
		// finally restores console logging even when an assertion fails, keeping the capture out
		// of later tests.
		EngineHost.Log = log.Add;
		try
		{
			// Each Swap toggles the desert hawk ambience, first on, then off.
			Program.Run("gui Swap");
			Assert.True(UnitySoundSystem.m_singleton.m_soundEvents.First(e => "Hawk_Desert" == e.m_eventName).m_ambienceCollections[0].IsPlaying());
			Program.Run("gui Swap");
			Assert.False(UnitySoundSystem.m_singleton.m_soundEvents.First(e => "Hawk_Desert" == e.m_eventName).m_ambienceCollections[0].IsPlaying());
			// The collide command must reach the object's OnCollisionEnter, which is seen only
			// through its log line.
			Program.Run("collide CollisionTest Ground 5");
			Assert.Contains("CollisionTest.OnCollisionEnter", log);
		}
		finally
		{
			EngineHost.Log = System.Console.WriteLine;
		}
		Assert.NotNull(GameObject.Find("HighPolyMesh(Clone)"));
		// The gamebot started through the call command has moved on to ReShootsLevel2 after 600
		// frames and to ReShootsLevelFarmHills after 3000 more, by which time it is inactive.
		StartTests.Run("call LoadingScreen.StartGamebot 3", "frames 600");
		Assert.Equal("ReShootsLevel2", Application.loadedLevelName);
		StartTests.Run("frames 3000");
		Assert.Equal("ReShootsLevelFarmHills", Application.loadedLevelName);
		Assert.False(LoadingScreen.m_singleton.IsGamebotActive());
	}

	// Engine RPM is the drive wheels' RPM through the gear and final ratio; the automatic gearbox
	// shifts up at the shift-up RPM only with the drive wheels on the ground, down at the shift-down
	// RPM, and no shift starts while one is under way.
	[Fact]
	public void GearRatiosAndShifting()
	{
		StartScene("VehicleTest");
		Program.Run("frames 50");
		Engine engine = One<Engine>();
		Program.Run("wheels PickupTruck(Clone) 100 Ground");
		Program.Run("frames 1");
		// Worked value: 100 wheel RPM × 3.4 × 3.5 = 1190 engine RPM, checked to two decimals.
		Assert.Equal(100 * 3.4f * 3.5f, engine.GetRPM(), 2);
		// Without Ground the wheels are airborne, so 500 RPM does not shift up.
		Program.Run("wheels PickupTruck(Clone) 500");
		Program.Run("frames 1");
		Assert.Equal(0, engine.GetGear());
		Program.Run("wheels PickupTruck(Clone) 500 Ground");
		Program.Run("frames 1");
		Assert.Equal(1, engine.GetGear());
		Assert.Equal("1 -> 2", engine.GetGearString());
		// A manual shift while the automatic one is still under way is ignored.
		engine.ShiftUp();
		Assert.Equal(1, engine.GetGear());
		Program.Run("frames 30");
		// After 30 frames that shift has finished, and 300 wheel RPM is low enough to shift down,
		// so the gearbox returns to gear 0.
		Program.Run("wheels PickupTruck(Clone) 300 Ground");
		Program.Run("frames 1");
		Assert.Equal(0, engine.GetGear());
		Program.Run("frames 30");
		// 2000 wheel RPM would overshoot, but the engine reads exactly 6500 and gives no axle
		// torque.
		Program.Run("wheels PickupTruck(Clone) 2000 Ground");
		Program.Run("frames 1");
		Assert.Equal(6500.0f, engine.GetRPM());
		Assert.Equal(0.0f, engine.GetAxleTorque());
	}
}
