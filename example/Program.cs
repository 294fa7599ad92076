// The start: plays Unity's part for the game's scripts. It sets up the engine stand-in, registers a
// builder for each scene, loads the first level and runs frames, one command a line from stdin.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string dataPath = Path.Combine(Path.GetTempPath(), "stunt-game-data");
		Start(dataPath, args.Length > 0 ? args[0] : null);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + line);
			try
			{
				Run(line);
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + e.GetType().Name + ": " + e.Message);
			}
		}
	}

	// Sets up the engine stand-in as the device would be, and loads the level (the first by default).
	public static void Start(string dataPath, string level)
	{
		EngineHost.Reset();
		Directory.CreateDirectory(dataPath);
		EngineHost.DataPath = dataPath;
		EngineHost.DeviceId = "example-device-0001";
		EngineHost.SetScreen(960, 640);
		Scenes.Register();
		level = level ?? Scenes.FirstLevel;
		Console.WriteLine("> loading " + level);
		Application.LoadLevel(level);
		EngineHost.Frame();
	}

	public static void Run(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
		case "frames":
			EngineHost.Frames(int.Parse(w[1]));
			break;
		case "key":
			Hold((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), 1);
			break;
		case "hold":
			Hold((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), int.Parse(w[2]));
			break;
		case "tap":
			Tap(Find(w[1]));
			break;
		case "gui":
			EngineHost.ClickGUI(string.Join(" ", w.Skip(1)));
			EngineHost.Frame();
			break;
		case "state":
			Console.WriteLine(Scenes.State());
			break;
		default:
			Console.WriteLine("! unknown command " + w[0]);
			break;
		}
	}

	static void Hold(KeyCode key, int frames)
	{
		EngineHost.SetKey(key, true);
		EngineHost.Frames(frames);
		EngineHost.SetKey(key, false);
		EngineHost.Frame();
	}

	static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if (null == go)
		{
			throw new ArgumentException("no active object " + name);
		}
		return go;
	}

	// A touch at the screen point of the object, as seen by the camera on its layer.
	static void Tap(GameObject go)
	{
		Camera cam = ((Camera[])UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
			.FirstOrDefault(c => c.gameObject.layer == go.layer) ?? Camera.main;
		Vector3 p = cam.WorldToScreenPoint(go.transform.position);
		EngineHost.SetMousePosition(p);
		EngineHost.SetMouseButton(0, true);
		EngineHost.SetTouches(new Touch(0, new Vector2(p.x, p.y), Vector2.zero, TouchPhase.Began));
		EngineHost.Frame();
		EngineHost.SetMouseButton(0, false);
		EngineHost.SetTouches(new Touch(0, new Vector2(p.x, p.y), Vector2.zero, TouchPhase.Ended));
		EngineHost.Frame();
		EngineHost.SetTouches();
	}
}
