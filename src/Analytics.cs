/*
 * Static relay that reports gameplay, purchase, screen-view and social events to two services.
 * Each method passes the event and its details to Flurry and, for most events, registers a named
 * TestFlight checkpoint. Checkpoints are often limited to a first occurrence, signalled by a
 * firstTime flag or a count of 1, while Flurry receives every call. Many methods add context read
 * at call time: Application.loadedLevelName, and values from SaveGame.m_singleton.m_saveGameData,
 * so the save-game singleton must exist before those methods run. The class holds no state of its
 * own, and only BuyIAP writes back, by setting a made-IAP flag in the save data.
 */
using UnityEngine;

public class Analytics : MonoBehaviour
{
    // app start
    public static void Init()
    {
        // Takes no context from the save data or the loaded level, so it can run before the
        // save-game singleton is set up.
        TestFlight.RegisterCheckpoint("View");
        Flurry.StartSession();
    }

    // level started
    public static void LevelStarted(string levelName)
    {
		// Reads the save singleton, so it must not be called before SaveGame.m_singleton exists.
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;

        Flurry.LevelStarted(levelName, saveGameData.GetGameTimeMins());
        // Registered on every start, retries included; for a level named L the checkpoint is
        // StartedLevel_L.
        TestFlight.RegisterCheckpoint("StartedLevel_" + levelName);
    }
    
    // level completed
    public static void LevelCompleted(string levelName, int levelTime, bool firstTimeCompleted, int score, int takeNum, float timeLeft, string vehicleName, VehicleUpgrades vehicleUpgrades, bool vehicleParachuteUsed, bool stuntManParachuteUsed, LoadingScreen.LevelCompletion levelCompletion)
	{
        // All eleven details go to Flurry on every completion, replays included.
        Flurry.LevelCompleted(levelName, levelTime, firstTimeCompleted, score, takeNum, timeLeft, vehicleName, vehicleUpgrades, vehicleParachuteUsed, stuntManParachuteUsed, levelCompletion);

        // Only the first completion of a level produces a checkpoint.
        if (firstTimeCompleted)
        {
            TestFlight.RegisterCheckpoint("CompletedLevel_" + levelName);
        }
	}
    
    // level failed
    public static void LevelFailed(FailScreen.FailReason failReason, int levelTime, int takeNum, float timeLeft, string vehicleName, VehicleUpgrades vehicleUpgrades, bool vehicleParachuteUsed, bool stuntManParachuteUsed)
	{
        // Failures and resets go to Flurry only: they register no checkpoint and carry no level
        // name.
        Flurry.LevelFailed(failReason, levelTime, takeNum, timeLeft, vehicleName, vehicleUpgrades, vehicleParachuteUsed, stuntManParachuteUsed);
	}

    // level reset
    public static void LevelReset(int levelTime, int takeNum, float timeLeft, string vehicleName, VehicleUpgrades vehicleUpgrades, bool vehicleParachuteUsed, bool stuntManParachuteUsed)
	{
        // Same details as a failure minus the reason.
        Flurry.LevelReset(levelTime, takeNum, timeLeft, vehicleName, vehicleUpgrades, vehicleParachuteUsed, stuntManParachuteUsed);
	}

    // buy a vehicle
    public static void BuyVehicle(string vehicleName)
    {
        // The purchase is tagged with the loaded scene and whether the save data marks that scene
        // completed.
        string levelName = Application.loadedLevelName;
        bool levelCompleted = SaveGame.m_singleton.m_saveGameData.HasLevelBeenCompleted(levelName);
        Flurry.BuyVehicle(vehicleName, levelName, levelCompleted);
        // Registered on every purchase of the vehicle, unlike upgrades, which get a checkpoint
        // only on their first purchase.
        TestFlight.RegisterCheckpoint("BuyVehicle_" + vehicleName);
    }

    // buy a vehicle upgrade
    public static void BuyUpgrade(string upgradeName, int amount, bool firstTime, string vehicleName)
    {
        string levelName = Application.loadedLevelName;
        bool levelCompleted = SaveGame.m_singleton.m_saveGameData.HasLevelBeenCompleted(levelName);
        Flurry.BuyUpgrade(upgradeName, amount, firstTime, vehicleName, levelName, levelCompleted);
        
        // firstTime gates only the checkpoint, and Flurry receives every upgrade purchase with its
        // amount.
        if (firstTime)
        {
            TestFlight.RegisterCheckpoint("BuyUpgrade_" + upgradeName);
        }
    }

    /// <summary>
    /// Expects the bought credits to be in the save data already, because the earlier balance is
    /// found by subtraction.
    /// </summary>
    public static void BuyCredits(int amount)
    {
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;

        // Example: a balance of 150 after a 100-credit purchase gives previousCredits 50.
        int previousCredits = saveGameData.GetCredits() - amount;
        string levelName = Application.loadedLevelName;
        bool levelCompleted = saveGameData.HasLevelBeenCompleted(levelName);

        Flurry.BuyCredits(amount, previousCredits, levelName, levelCompleted, saveGameData.GetGameTimeMins());
        // The amount is part of the name, e.g. BuyCredits_100, and a checkpoint is registered for
        // every purchase.
        TestFlight.RegisterCheckpoint("BuyCredits_" + amount);
    }

    /// <summary>
    /// Reports only the first in-app purchase of any kind, because the made-IAP flag in the save
    /// data turns every later call into an early return.
    /// </summary>
    public static void BuyIAP(string name, int amount)
	{
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		if ( saveGameData.GetMadeIAP() )
		{
			return;
		}
		
        int previousCredits = saveGameData.GetCredits();
        // Only a purchase named "Credits" has its amount subtracted to get the earlier balance;
        // for any other name the current balance is reported unchanged.
        if ("Credits" == name)
        {
            previousCredits -= amount;
        }
	
        string levelName = Application.loadedLevelName;
        bool levelCompleted = saveGameData.HasLevelBeenCompleted(levelName);

        Flurry.BuyFirstIAP(name, amount, previousCredits, levelName, levelCompleted, saveGameData.GetGameTimeMins());
        // For name Credits and amount 500, the checkpoint is BuyFirstIAP_Credits_500.
        TestFlight.RegisterCheckpoint(string.Format("BuyFirstIAP_{0}_{1}", name, amount));

		// Set only after both reports have been sent.
		saveGameData.SetMadeIAP();
	}

    // view help screen
    public static void ViewHelpScreen(bool firstTime)
    {
        // The screen and tap methods that take firstTime all follow one pattern: Flurry gets every
        // call with the loaded scene name, and the checkpoint is registered only when firstTime is
        // true.
        Flurry.ViewHelpScreen(firstTime, Application.loadedLevelName);
        if (firstTime)
        {
            TestFlight.RegisterCheckpoint("View_HelpScreen");
        }
    }

    // view credits screen
    public static void ViewCredits(bool firstTime)
    {
        Flurry.ViewCredits(firstTime, Application.loadedLevelName);
        if (firstTime)
        {
            TestFlight.RegisterCheckpoint("View_Credits");
        }
    }

    // view achievements screen
    public static void ViewAchievements(bool firstTime)
    {
        Flurry.ViewAchievements(firstTime, Application.loadedLevelName);
        if (firstTime)
        {
            TestFlight.RegisterCheckpoint("View_Achievements");
        }
    }

    // view leaderboards
    public static void ViewLeaderboards(bool firstTime)
    {
        Flurry.ViewLeaderboards(firstTime, Application.loadedLevelName);
        if (firstTime)
        {
            TestFlight.RegisterCheckpoint("View_Leaderboards");
        }
    }

    // view TPI web page
    public static void ViewTPIWebPage(bool firstTime)
    {
        Flurry.ViewTPIWebPage(firstTime, Application.loadedLevelName);
        if (firstTime)
        {
            TestFlight.RegisterCheckpoint("View_TPIWebPage");
        }
    }

    // view OBDELIA web page
    public static void ViewOBDELIAWebPage(bool firstTime)
    {
        Flurry.ViewOBDELIAWebPage(firstTime, Application.loadedLevelName);
        if (firstTime)
        {
            TestFlight.RegisterCheckpoint("View_OBDELIAWebPage");
        }
    }
    
    // view Twitter
    public static void ViewTwitter(bool firstTime)
    {
        Flurry.ViewTwitter(firstTime, Application.loadedLevelName);
        if (firstTime)
        {
            TestFlight.RegisterCheckpoint("View_Twitter");
        }
    }

    // view FB
    public static void ViewFB(bool firstTime)
    {
        Flurry.ViewFB(firstTime, Application.loadedLevelName);
        if (firstTime)
        {
            TestFlight.RegisterCheckpoint("View_FB");
        }
    }

    // view ad
    public static void ViewAd(int count)
    {
        Flurry.ViewAd(count, Application.loadedLevelName);
        // Takes a running count rather than a flag, so only count 1 registers the checkpoint; at
        // count 3 only Flurry is told.
        if (1 == count)
        {
            TestFlight.RegisterCheckpoint("View_Ad");
        }
    }

    // view interstitial ad
    public static void ViewInterstitialAd(int count)
    {
        Flurry.ViewInterstitialAd(count, Application.loadedLevelName);
        // The count comes from Chartboost.ShowAd, which increments the saved interstitial count
        // before calling here.
        if (1 == count)
        {
            TestFlight.RegisterCheckpoint("View_InterstitialAd");
        }
    }

    // tapped rate us
    public static void TappedRateUs(bool firstTime)
    {
        Flurry.TappedRateUs(firstTime, Application.loadedLevelName);
        if (firstTime)
        {
            TestFlight.RegisterCheckpoint("Tapped_RateUs");
        }
    }

    // tapped feedback
    public static void TappedFeedback(bool firstTime)
    {
        Flurry.TappedFeedback(firstTime, Application.loadedLevelName);
        if (firstTime)
        {
            TestFlight.RegisterCheckpoint("Tapped_Feedback");
        }
    }

    // tapped share email
    public static void TappedShareEmail()
    {
        // The share methods take no first-time flag, so their checkpoints are registered on every
        // tap.
        Flurry.TappedShareEmail(Application.loadedLevelName);
        TestFlight.RegisterCheckpoint("Tapped_ShareEmail");
    }

    // tapped share twitter
    public static void TappedShareTwitter()
    {
        Flurry.TappedShareTwitter(Application.loadedLevelName);
        TestFlight.RegisterCheckpoint("Tapped_ShareTwitter");
    }

    // tapped share FB
    public static void TappedShareFB()
    {
        Flurry.TappedShareFB(Application.loadedLevelName);
        TestFlight.RegisterCheckpoint("Tapped_ShareFB");
    }
    
    // tapped director linkout
    public static void TappedDirector(bool firstTime)
    {
        Flurry.TappedDirector(firstTime, Application.loadedLevelName);
        if (firstTime)
        {
            TestFlight.RegisterCheckpoint("Tapped_Director");
        }
    }
    
    // tapped free credits
    public static void TappedFreeCredits(bool firstTime)
    {
        Flurry.TappedFreeCredits(firstTime, Application.loadedLevelName);
        if (firstTime)
        {
            TestFlight.RegisterCheckpoint("Tapped_FreeCredits");
        }
    }

    // physics based acheivement
    public static void Achievement(string achievementID, string vehicleName)
    {
        Flurry.Achievement(achievementID, Application.loadedLevelName, vehicleName);
        // Registered on every call, named Achievement_ followed by the ID.
        TestFlight.RegisterCheckpoint("Achievement_" + achievementID);
    }

    public static void SwitchLanguage(bool autoOnBoot, string language)
    {
        Flurry.SwitchLanguage(autoOnBoot, language, Application.loadedLevelName);
        // Boot-time and manual switches get separate prefixes: for language L, a boot switch gives
        // SwitchLanguageOnBoot_L and a manual one gives SwitchLanguage_L.
        if (autoOnBoot)
        {
            TestFlight.RegisterCheckpoint("SwitchLanguageOnBoot_" + language);
        }
        else
        {
            TestFlight.RegisterCheckpoint("SwitchLanguage_" + language);
        }
    }

    public static void UnsupportedLanguage(string language)
    {
        // Unlike SwitchLanguage, it sends no level name, and both the event and the checkpoint
        // fire on every call.
        Flurry.UnsupportedLanguage(language);
        TestFlight.RegisterCheckpoint("UnsupportedLanguage_" + language);
    }
}
