// Stand-in for the Twitter sign-in plug-in for Android: no account can sign in, so nothing is posted.
using System;
using Prime31;
using UnityEngine;

public static class TwitterAndroid
{
	public static void init(string consumerKey, string consumerSecret) => Debug.Log("TwitterAndroid.init");
	public static bool isLoggedIn() => false;
	public static void logout() => Debug.Log("TwitterAndroid.logout");

	public static void showLoginDialog()
	{
		Debug.Log("TwitterAndroid.showLoginDialog: no Twitter account available");
		PluginCallbacks.Later(() => TwitterManager.LoginFailed("login failed: no Twitter account available"));
	}

	public static void postStatusUpdate(string status)
	{
		Debug.Log("TwitterAndroid.postStatusUpdate: " + status);
		PluginCallbacks.Later(() => TwitterManager.RequestFailed("not logged in"));
	}
}

public static class TwitterManager
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<object> requestDidFinishEvent;
	public static event Action<string> requestDidFailEvent;

	internal static void LoginFailed(string error) => Raise(loginFailedEvent, error);
	internal static void RequestFailed(string error) => Raise(requestDidFailEvent, error);

	// Handlers of objects destroyed since (an earlier run of the app, in tests) are not answered.
	static void Raise(Action<string> handlers, string error)
	{
		foreach (Action<string> h in handlers?.GetInvocationList() ?? new Delegate[0])
			if (!(h.Target is UnityEngine.Object o) || o) h(error);
	}
}
