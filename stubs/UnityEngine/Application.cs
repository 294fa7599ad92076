// Stand-in for the Unity engine: Application (scene loading), AsyncOperation, SystemInfo, Screen, Time.
namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// Always true in this stub, while Unity reports false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying => true;
		public static string loadedLevelName { get; internal set; } = "";
		public static string persistentDataPath => EngineHost.DataPath;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// OpenURL and Quit only write a log line here; Unity opens the URL and quits the player.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		public static void Quit() => Debug.Log("Application.Quit");
		public static void LoadLevel(string name)
		{
			if (Known(name)) EngineHost.LoadScene(name);
		}
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			if (Known(name)) EngineHost.s_nextFrame.Add(() => { EngineHost.LoadScene(name); op.isDone = true; });
			else op.isDone = true;
			return op;
		}
		static bool Known(string name)
		{
			if (EngineHost.s_scenes.ContainsKey(name)) return true;
			Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			return false;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => EngineHost.DeviceId;
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 960;
		public static int height { get; internal set; } = 640;
		/// <summary>
		/// The dpi is fixed at 160 here, whereas Unity reports the device's own value.
		/// </summary>
		public static float dpi => 160;
	}

	public static class Time
	{
		internal static double s_time, s_real;
		public static float time => (float)s_time;
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1;
		public static float realtimeSinceStartup => (float)s_real;
		public static int frameCount { get; internal set; }
	}
}
