// Stand-in for the Flurry analytics SDK: sessions and events are logged, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAnalytics
{
	public static void StartSession(string apiKey) => Debug.Log("FlurryAnalytics.StartSession " + apiKey);

	public static void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in parameters)
			pairs.Add(pair.Key + "=" + pair.Value);
		Debug.Log("FlurryAnalytics.LogEvent " + eventName + " " + string.Join(", ", pairs));
	}
}
