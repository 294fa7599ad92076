using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// Shared helpers: child lookup, eased interpolation, input that reads touches on touch screens
// and the mouse and keys elsewhere, save hashes, and the system dialogs, busy spinner, e-mail and
// web pages.
public class Utils
{
	// Depth first through every descendant, inactive ones included; null when there is none.
	public static GameObject FindChild(GameObject parent, string name)
	{
		Transform t = parent.transform;
		for(int i = 0; i < t.childCount; ++i)
		{
			GameObject child = t.GetChild(i).gameObject;
			if(name == child.name)
			{
				return child;
			}
			child = FindChild(child, name);
			if(child)
			{
				return child;
			}
		}
		return null;
	}
	
	// t runs from 0 to 1 (clamped) and is eased in and out, so moves start and stop smoothly.
	public static float InterpolateFloat(float t, float from, float to)
	{
		t = Mathf.Clamp(t, 0.0f, 1.0f);
		return from + (to - from) * t * t * (3.0f - 2.0f * t);
	}
	
	public static void InterpolateVec2(float t, Vector2 from, Vector2 to, out Vector2 result)
	{
		result = new Vector2(InterpolateFloat(t, from.x, to.x), InterpolateFloat(t, from.y, to.y));
	}
	
	public static void InterpolateVec3(float t, Vector3 from, Vector3 to, out Vector3 result)
	{
		result = from + (to - from) * InterpolateFloat(t, 0.0f, 1.0f);
	}
	
	public static void InterpolateColor(float t, Color from, Color to, out Color result)
	{
		result = from + (to - from) * InterpolateFloat(t, 0.0f, 1.0f);
	}
	
	// Every platform but the editor has a touch screen; there touches are the input.
	public static bool IsMultiTouchEnabled()
	{
		return Platform.Editor != Platforms.platform;
	}
	
	// The mouse-button calls also answer for a finger, as the device does for the first touch.
	public static bool GetMouseButtonDown()
	{
		return Input.GetMouseButtonDown(0) || IsTouchInPhase(TouchPhase.Began, TouchPhase.Began);
	}
	
	public static bool GetMouseButton()
	{
		return Input.GetMouseButton(0) || IsTouchInPhase(TouchPhase.Began, TouchPhase.Stationary);
	}
	
	public static bool GetMouseButtonUp()
	{
		return Input.GetMouseButtonUp(0) || IsTouchInPhase(TouchPhase.Ended, TouchPhase.Canceled);
	}
	
	private static bool IsTouchInPhase(TouchPhase first, TouchPhase last)
	{
		if(IsMultiTouchEnabled())
		{
			for(int i = 0; i < Input.touchCount; ++i)
			{
				TouchPhase phase = Input.GetTouch(i).phase;
				if(first <= phase && phase <= last)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	// The device's back button arrives as Escape.
	public static bool IsBackPressed()
	{
		return Input.GetKeyDown(KeyCode.Escape);
	}
	
	public static bool IsEnterPressed()
	{
		return Input.GetKeyDown(KeyCode.Return);
	}
	
	public static bool IsSkipPressed()
	{
		return GetMouseButtonDown() || Input.GetKeyDown(KeyCode.Space);
	}
	
	// True when any of the colliders lies within the zone along z, the zone's length being its
	// z scale.
	public static bool IsGameObjectInZone(Collider[] colliders, GameObject zone)
	{
		Transform zoneT = zone.transform;
		float halfLength = 0.5f * zoneT.localScale.z;
		foreach(Collider collider in colliders)
		{
			if(collider && Mathf.Abs(collider.transform.position.z - zoneT.position.z) <= halfLength)
			{
				return true;
			}
		}
		return false;
	}
	
	// Lower-case hex MD5 of the UTF-8 text.
	public static string Md5Sum(string text)
	{
		string hash = "";
		foreach(byte b in MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)))
		{
			hash += b.ToString("x2");
		}
		return hash;
	}
	
	public static void Quit()
	{
		Application.Quit();
	}
	
	public static void DisableNavUI()
	{
		DeviceUI.HideNavigationBar();
	}
	
	// Shows the game's alert with the text for the key and a dismiss button.
	public static void ShowErrorMessage(string messageKey, System.Action dismissed = null)
	{
		AlertManager.m_singleton.Add(Language.Get("ERROR_TITLE"), Language.Get(messageKey),
			new string[] { Language.Get("ERROR_DISMISS") }, new System.Action[] { dismissed }, dismissed);
	}
	
	public static void ShowBezelActivityViewWithLabel(string labelKey)
	{
		BusyScreen.m_singleton.Show(Language.Get(labelKey));
	}
	
	public static void HideActivityView()
	{
		BusyScreen.m_singleton.Hide();
	}
	
	public static void ShowEmailComposer(string to, string subject, string body, bool isHTML)
	{
		DeviceUI.ShowEmailComposer(to, subject, body, isHTML);
	}
	
	public static void ShowWebPage(string url)
	{
		DeviceUI.ShowWebPage(url);
	}
	
	public static string GetRateUsURL()
	{
		return "http://studio.example/RateUs";
	}
}
