// Stand-in for the Unity engine: Input (keys, mouse, touches, axes, accelerometer), fed by EngineHost.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
	public static class Input
	{
		internal static HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_now = new HashSet<KeyCode>(), s_last = new HashSet<KeyCode>();
		internal static Dictionary<string, float> s_axes = new Dictionary<string, float>(), s_nowAxes = new Dictionary<string, float>(), s_lastAxes = new Dictionary<string, float>();

		internal static void NextFrame()
		{
			s_last = s_now;
			s_now = new HashSet<KeyCode>(s_held);
			s_lastAxes = s_nowAxes;
			s_nowAxes = new Dictionary<string, float>(s_axes);
		}
		internal static void Reset()
		{
			s_held.Clear(); s_now.Clear(); s_last.Clear(); s_axes.Clear(); s_nowAxes.Clear(); s_lastAxes.Clear();
			mousePosition = default; touches = new Touch[0]; acceleration = default;
		}

		public static bool GetKey(KeyCode key) => s_now.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_now.Contains(key) && !s_last.Contains(key);
		/// <summary>
		/// An unknown key name gives false here, while Unity throws an ArgumentException. Names are
		/// matched against KeyCode member names, ignoring case.
		/// </summary>
		public static bool GetKeyDown(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k);
		public static bool GetKeyUp(KeyCode key) => !s_now.Contains(key) && s_last.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		/// <summary>
		/// An axis the host never set reads 0 here, while Unity throws for an axis that is not set
		/// up.
		/// </summary>
		public static float GetAxis(string name) => s_nowAxes.TryGetValue(name, out float v) ? v : 0;
		// A virtual button is an axis the host sets non-zero; it is down in the first frame it is.
		public static bool GetButtonDown(string name) => GetAxis(name) != 0 && !(s_lastAxes.TryGetValue(name, out float v) && v != 0);
		public static Vector3 mousePosition { get; internal set; }
		public static Vector3 acceleration { get; internal set; }
		/// <summary>
		/// This is always LandscapeLeft in this stub, while Unity reports the device's actual
		/// orientation.
		/// </summary>
		public static DeviceOrientation deviceOrientation => DeviceOrientation.LandscapeLeft;
		public static Touch[] touches { get; internal set; } = new Touch[0];
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
	}

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			this.fingerId = fingerId; this.position = position; this.deltaPosition = deltaPosition; this.phase = phase;
		}
		public int fingerId { get; }
		public Vector2 position { get; }
		public Vector2 deltaPosition { get; }
		public TouchPhase phase { get; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, Space = 32, C = 99, D = 100, M = 109, R = 114, V = 118, W = 119,
		Mouse0 = 323, Mouse1, Mouse2
	}
}
