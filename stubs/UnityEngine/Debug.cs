// Stand-in for the Unity engine: Debug (log lines go to EngineHost.Log).
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => EngineHost.Log?.Invoke(message?.ToString() ?? "Null");
		public static void LogWarning(object message) => EngineHost.Log?.Invoke("Warning: " + message);
		public static void LogError(object message) => EngineHost.Log?.Invoke("Error: " + message);
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
