// Stand-in for the TestFlight SDK plug-in: checkpoints are logged.
using UnityEngine;

public static class TestFlight
{
	public static void RegisterCheckpoint(string name) => Debug.Log("TestFlight checkpoint: " + name);
}
