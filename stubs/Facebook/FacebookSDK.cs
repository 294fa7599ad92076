// Stand-in for the Facebook sign-in SDK: this device has a Facebook account signed in, so a login
// answers with it and posts succeed (logged).
using System;
using UnityEngine;

public static class FacebookSDK
{
	// The account signed in on this device: id, display name and friends' ids (comma separated).
	static readonly string[] s_account = { "fb-1", "Player One", "fb-2" };

	// Test only (never set by src or the example's start): a test's own call signs the account out.
	public static bool TestSignedOut;

	// On success the answer carries the user's id, display name and friends' ids (comma separated).
	public static void Login(Action<string, string, string> succeeded, Action<string> failed)
	{
		if (!TestSignedOut)
		{
			succeeded(s_account[0], s_account[1], s_account[2]);
			return;
		}
		Debug.Log("FacebookSDK.Login: no Facebook account signed in");
		failed("not logged in");
	}

	public static void Post(string message, string link, string title, Action<bool> done)
	{
		Debug.Log("FacebookSDK.Post " + title + (TestSignedOut ? ": not logged in" : ": " + message + " " + link));
		done(!TestSignedOut);
	}
}
