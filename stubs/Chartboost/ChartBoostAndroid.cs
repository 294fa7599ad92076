// Stand-in for the Chartboost interstitial ad plug-in for Android: logs each call; the ad network has
// an interstitial whenever one is asked for.
using UnityEngine;

public static class ChartBoostAndroid
{
	static bool s_cached;

	public static void init(string appId, string appSignature) => Debug.Log("ChartBoostAndroid.init");
	public static void onStart() => Debug.Log("ChartBoostAndroid.onStart");
	public static void onStop() => Debug.Log("ChartBoostAndroid.onStop");
	public static void onDestroy() => Debug.Log("ChartBoostAndroid.onDestroy");
	public static void onBackPressed() => Debug.Log("ChartBoostAndroid.onBackPressed");
	public static void cacheInterstitial(string location)
	{
		Debug.Log("ChartBoostAndroid.cacheInterstitial: cached");
		s_cached = true;
	}
	public static bool hasCachedInterstitial(string location) => s_cached;
	public static void showInterstitial(string location)
	{
		Debug.Log("ChartBoostAndroid.showInterstitial: " + (s_cached ? "shown" : "no ad to show"));
		s_cached = false;
	}
}
