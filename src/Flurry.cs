/*
 * Turns each game event into a named analytics event with a string-to-string parameter map and
 * passes it to FlurryAnalytics. Public methods pass their parameters as alternating name and value
 * objects. LogTake appends the seven parameters shared by every take event (level time, take
 * number, time left, vehicle, upgrade count and both parachute flags) after the event's own. View
 * builds the events that carry only a first-time flag and the level. LogEvent then turns every
 * value into an invariant-culture string.
 */
using System.Collections.Generic;

// The game's analytics events, one method each, sent with their parameters to the Flurry
// analytics SDK. Called from Analytics.
public static class Flurry
{
	const string FLURRY_API_KEY = "YOUR_FLURRY_API_KEY";
	
	// Parameters come as name, value pairs.
	static void LogEvent(string eventName, params object[] parameters)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		// Stepping by two with i + 1 < Length drops an unpaired trailing name: five items give two
		// pairs, and item 4 is ignored. A repeated name keeps its last value. A name that is not a
		// string makes the cast throw.
		for(int i = 0; i + 1 < parameters.Length; i += 2)
		{
			// Invariant culture gives numbers the same form on every device, so a timeLeft of 12.5
			// is sent as 12.5, never 12,5. Bools become True or False, enums become their member
			// names, and null becomes an empty string.
			values[(string)parameters[i]] = System.Convert.ToString(parameters[i + 1], System.Globalization.CultureInfo.InvariantCulture);
		}
		FlurryAnalytics.LogEvent(eventName, values);
	}
	
	// A take's events carry their own parameters first, then the take's.
	static void LogTake(string eventName, int levelTime, int takeNum, float timeLeft, string vehicleName, VehicleUpgrades vehicleUpgrades, bool vehicleParachuteUsed, bool stuntManParachuteUsed, params object[] parameters)
	{
		// The take's pairs come after the event's own, so a name present in both would keep the
		// take's value. vehicleUpgrades must not be null, since GetUpgradeCount is called on it.
		object[] take = { "LevelTime", levelTime, "TakeNum", takeNum, "TimeLeft", timeLeft, "Vehicle", vehicleName,
			"Upgrades", vehicleUpgrades.GetUpgradeCount(), "VehicleParachuteUsed", vehicleParachuteUsed, "StuntManParachuteUsed", stuntManParachuteUsed };
		// For LevelFailed, two own items plus the fourteen take items make an array of sixteen,
		// with Reason first.
		object[] all = new object[parameters.Length + take.Length];
		parameters.CopyTo(all, 0);
		take.CopyTo(all, parameters.Length);
		LogEvent(eventName, all);
	}
	
	public static void StartSession()
	{
		// The only call that uses FLURRY_API_KEY. The event methods go through
		// FlurryAnalytics.LogEvent alone.
		FlurryAnalytics.StartSession(FLURRY_API_KEY);
	}
	
	public static void LevelStarted(string levelName, int gameTimeMins)
	{
		LogEvent("LevelStarted", "Level", levelName, "GameTimeMins", gameTimeMins);
	}
	
	public static void LevelCompleted(string levelName, int levelTime, bool firstTimeCompleted, int score, int takeNum, float timeLeft, string vehicleName, VehicleUpgrades vehicleUpgrades, bool vehicleParachuteUsed, bool stuntManParachuteUsed, LoadingScreen.LevelCompletion levelCompletion)
	{
		LogTake("LevelCompleted", levelTime, takeNum, timeLeft, vehicleName, vehicleUpgrades, vehicleParachuteUsed, stuntManParachuteUsed,
			"Level", levelName, "FirstTime", firstTimeCompleted, "Score", score, "Completion", levelCompletion);
	}
	
	public static void LevelFailed(FailScreen.FailReason failReason, int levelTime, int takeNum, float timeLeft, string vehicleName, VehicleUpgrades vehicleUpgrades, bool vehicleParachuteUsed, bool stuntManParachuteUsed)
	{
		LogTake("LevelFailed", levelTime, takeNum, timeLeft, vehicleName, vehicleUpgrades, vehicleParachuteUsed, stuntManParachuteUsed, "Reason", failReason);
	}
	
	public static void LevelReset(int levelTime, int takeNum, float timeLeft, string vehicleName, VehicleUpgrades vehicleUpgrades, bool vehicleParachuteUsed, bool stuntManParachuteUsed)
	{
		LogTake("LevelReset", levelTime, takeNum, timeLeft, vehicleName, vehicleUpgrades, vehicleParachuteUsed, stuntManParachuteUsed);
	}
	
	public static void BuyVehicle(string vehicleName, string levelName, bool levelCompleted)
	{
		LogEvent("BuyVehicle", "Vehicle", vehicleName, "Level", levelName, "LevelCompleted", levelCompleted);
	}
	
	public static void BuyUpgrade(string upgradeName, int amount, bool firstTime, string vehicleName, string levelName, bool levelCompleted)
	{
		LogEvent("BuyUpgrade", "Upgrade", upgradeName, "Amount", amount, "FirstTime", firstTime, "Vehicle", vehicleName, "Level", levelName, "LevelCompleted", levelCompleted);
	}
	
	public static void BuyCredits(int amount, int previousCredits, string levelName, bool levelCompleted, int gameTimeMins)
	{
		LogEvent("BuyCredits", "Amount", amount, "PreviousCredits", previousCredits, "Level", levelName, "LevelCompleted", levelCompleted, "GameTimeMins", gameTimeMins);
	}
	
	public static void BuyFirstIAP(string name, int amount, int previousCredits, string levelName, bool levelCompleted, int gameTimeMins)
	{
		LogEvent("BuyFirstIAP", "Item", name, "Amount", amount, "PreviousCredits", previousCredits, "Level", levelName, "LevelCompleted", levelCompleted, "GameTimeMins", gameTimeMins);
	}
	
	static void View(string eventName, bool firstTime, string levelName)
	{
		// Shared by the screen, link and button events that send only the first-time flag and the
		// current level.
		LogEvent(eventName, "FirstTime", firstTime, "Level", levelName);
	}
	
	public static void ViewHelpScreen(bool firstTime, string levelName) { View("ViewHelpScreen", firstTime, levelName); }
	public static void ViewCredits(bool firstTime, string levelName) { View("ViewCredits", firstTime, levelName); }
	public static void ViewAchievements(bool firstTime, string levelName) { View("ViewAchievements", firstTime, levelName); }
	public static void ViewLeaderboards(bool firstTime, string levelName) { View("ViewLeaderboards", firstTime, levelName); }
	public static void ViewTPIWebPage(bool firstTime, string levelName) { View("ViewTPIWebPage", firstTime, levelName); }
	public static void ViewOBDELIAWebPage(bool firstTime, string levelName) { View("ViewOBDELIAWebPage", firstTime, levelName); }
	public static void ViewTwitter(bool firstTime, string levelName) { View("ViewTwitter", firstTime, levelName); }
	public static void ViewFB(bool firstTime, string levelName) { View("ViewFB", firstTime, levelName); }
	public static void TappedRateUs(bool firstTime, string levelName) { View("TappedRateUs", firstTime, levelName); }
	public static void TappedFeedback(bool firstTime, string levelName) { View("TappedFeedback", firstTime, levelName); }
	public static void TappedDirector(bool firstTime, string levelName) { View("TappedDirector", firstTime, levelName); }
	public static void TappedFreeCredits(bool firstTime, string levelName) { View("TappedFreeCredits", firstTime, levelName); }
	
	public static void ViewAd(int count, string levelName)
	{
		LogEvent("ViewAd", "Count", count, "Level", levelName);
	}
	
	public static void ViewInterstitialAd(int count, string levelName)
	{
		LogEvent("ViewInterstitialAd", "Count", count, "Level", levelName);
	}
	
	public static void TappedShareEmail(string levelName) { LogEvent("TappedShareEmail", "Level", levelName); }
	public static void TappedShareTwitter(string levelName) { LogEvent("TappedShareTwitter", "Level", levelName); }
	public static void TappedShareFB(string levelName) { LogEvent("TappedShareFB", "Level", levelName); }
	
	public static void Achievement(string achievementID, string levelName, string vehicleName)
	{
		// The achievement ID goes in as a parameter, not as the event name, so all achievements
		// share one event.
		LogEvent("Achievement", "Achievement", achievementID, "Level", levelName, "Vehicle", vehicleName);
	}
	
	public static void SwitchLanguage(bool autoOnBoot, string language, string levelName)
	{
		LogEvent("SwitchLanguage", "AutoOnBoot", autoOnBoot, "Language", language, "Level", levelName);
	}
	
	public static void UnsupportedLanguage(string language)
	{
		LogEvent("UnsupportedLanguage", "Language", language);
	}
}
