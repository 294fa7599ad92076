// Stand-in for the Chartboost interstitial ad plug-in for Android: logs each call, never has an ad.
using UnityEngine;

public static class ChartBoostAndroid
{
	public static void init(string appId, string appSignature) => Debug.Log("ChartBoostAndroid.init");
	public static void onStart() => Debug.Log("ChartBoostAndroid.onStart");
	public static void onStop() => Debug.Log("ChartBoostAndroid.onStop");
	public static void onDestroy() => Debug.Log("ChartBoostAndroid.onDestroy");
	public static void onBackPressed() => Debug.Log("ChartBoostAndroid.onBackPressed");
	public static void cacheInterstitial(string location) => Debug.Log("ChartBoostAndroid.cacheInterstitial: no ad available");
	public static bool hasCachedInterstitial(string location) => false;
	public static void showInterstitial(string location) => Debug.Log("ChartBoostAndroid.showInterstitial: no ad to show");
}
