// Stand-in for the Facebook sign-in SDK: no Facebook account is signed in on this device, so every
// login is refused and nothing can be posted.
using System;
using UnityEngine;

public static class FacebookSDK
{
	// On success the answer carries the user's id, display name and friends' ids (comma separated).
	public static void Login(Action<string, string, string> succeeded, Action<string> failed)
	{
		Debug.Log("FacebookSDK.Login: no Facebook account signed in");
		failed("not logged in");
	}

	public static void Post(string message, string link, string title, Action<bool> done)
	{
		Debug.Log("FacebookSDK.Post " + title + ": not logged in");
		done(false);
	}
}
