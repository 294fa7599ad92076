// Stand-in for the device's native UI (system navigation bar, mail composer, in-app browser):
// there is no screen here, so each request is logged.
using UnityEngine;

public static class DeviceUI
{
	public static void HideNavigationBar() => Debug.Log("DeviceUI.HideNavigationBar");
	public static void ShowEmailComposer(string to, string subject, string body, bool isHTML) =>
		Debug.Log("DeviceUI.ShowEmailComposer to: " + to + " subject: " + subject + " html: " + isHTML + " body: " + body);
	public static void ShowWebPage(string url) => Debug.Log("DeviceUI.ShowWebPage " + url);
}
