// Stand-in for the Twitter sign-in plug-in for Android: this device has a Twitter account, so the
// login dialog signs it in and status updates are posted (logged).
using System;
using Prime31;
using UnityEngine;

public static class TwitterAndroid
{
	const string Account = "PlayerOne";   // the account on this device
	static bool s_loggedIn;

	// Test only (never set by src or the example's start): a test's own call signs the account out.
	public static bool TestSignedOut;

	public static void init(string consumerKey, string consumerSecret) => Debug.Log("TwitterAndroid.init");
	public static bool isLoggedIn() => s_loggedIn && !TestSignedOut;

	public static void logout()
	{
		Debug.Log("TwitterAndroid.logout");
		s_loggedIn = false;
	}

	public static void showLoginDialog()
	{
		bool ok = s_loggedIn = !TestSignedOut;
		Debug.Log("TwitterAndroid.showLoginDialog: " + (ok ? "logged in as " + Account : "no Twitter account available"));
		PluginCallbacks.Later(() => TwitterManager.LoggedIn(ok, ok ? Account : "login failed: no Twitter account available"));
	}

	public static void postStatusUpdate(string status)
	{
		bool ok = isLoggedIn();
		Debug.Log("TwitterAndroid.postStatusUpdate: " + status + (ok ? "" : " (not logged in)"));
		PluginCallbacks.Later(() => TwitterManager.Posted(ok, status));
	}
}

public static class TwitterManager
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<object> requestDidFinishEvent;
	public static event Action<string> requestDidFailEvent;

	internal static void LoggedIn(bool ok, string answer) => Raise(ok ? loginSucceededEvent : loginFailedEvent, answer);
	internal static void Posted(bool ok, string status)
	{
		if (ok) Raise(requestDidFinishEvent, (object)status); else Raise(requestDidFailEvent, "not logged in");
	}

	// Handlers of objects destroyed since (an earlier run of the app, in tests) are not answered.
	static void Raise<T>(Action<T> handlers, T answer)
	{
		foreach (Action<T> h in handlers?.GetInvocationList() ?? new Delegate[0])
			if (!(h.Target is UnityEngine.Object o) || o) h(answer);
	}
}
