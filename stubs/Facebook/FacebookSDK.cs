// Stand-in for the Facebook sign-in SDK: no Facebook account is signed in on this device, so every
// login is refused and nothing can be posted.
using System;
using UnityEngine;

public static class FacebookSDK
{
	// Test only (never set by src or the example's start): a test's own call signs this player in
	// (id, display name, friends' ids comma separated); null is no account, as on this device.
	public static string[] TestSignedIn;

	// On success the answer carries the user's id, display name and friends' ids (comma separated).
	public static void Login(Action<string, string, string> succeeded, Action<string> failed)
	{
		if (TestSignedIn != null)
		{
			succeeded(TestSignedIn[0], TestSignedIn[1], TestSignedIn[2]);
			return;
		}
		Debug.Log("FacebookSDK.Login: no Facebook account signed in");
		failed("not logged in");
	}

	public static void Post(string message, string link, string title, Action<bool> done)
	{
		Debug.Log("FacebookSDK.Post " + title + (TestSignedIn != null ? ": " + message + " " + link : ": not logged in"));
		done(TestSignedIn != null);
	}
}
