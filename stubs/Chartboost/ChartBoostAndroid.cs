// Stand-in for the Chartboost interstitial ad plug-in for Android: logs each call, never has an ad.
using UnityEngine;

public static class ChartBoostAndroid
{
	// Test only (never set by src or the example's start): the ad network has an interstitial to give.
	public static bool TestAdAvailable;
	static bool s_cached;

	public static void init(string appId, string appSignature) => Debug.Log("ChartBoostAndroid.init");
	public static void onStart() => Debug.Log("ChartBoostAndroid.onStart");
	public static void onStop() => Debug.Log("ChartBoostAndroid.onStop");
	public static void onDestroy() => Debug.Log("ChartBoostAndroid.onDestroy");
	public static void onBackPressed() => Debug.Log("ChartBoostAndroid.onBackPressed");
	public static void cacheInterstitial(string location) => Debug.Log("ChartBoostAndroid.cacheInterstitial: " + ((s_cached |= TestAdAvailable) ? "cached" : "no ad available"));
	public static bool hasCachedInterstitial(string location) => s_cached;
	public static void showInterstitial(string location)
	{
		Debug.Log("ChartBoostAndroid.showInterstitial: " + (s_cached ? "shown" : "no ad to show"));
		s_cached = false;
	}
}
