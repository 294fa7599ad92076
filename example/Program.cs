// The start: plays Unity's part for the game's scripts. It sets up the engine stand-in, registers a
// builder for each scene, loads the first level and runs frames, one command a line from stdin.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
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
		LeaderboardServer.Register();
		Scenes.Register();
		level = level ?? Scenes.FirstLevel;
		Console.WriteLine("> loading " + level);
		Application.LoadLevel(level);
		EngineHost.Frame();
	}

	public static void Run(string line)
	{
		string[] w = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
		switch (w[0])
		{
		case "frames":
			EngineHost.Frames(int.Parse(w[1]));
			break;
		case "key":
			Hold((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), 1);
			break;
		case "hold":
			if (Enum.TryParse(w[1], true, out KeyCode key))
			{
				Hold(key, int.Parse(w[2]));
			}
			else
			{
				Drag(Find(w[1]), null, null, int.Parse(w[2]));
			}
			break;
		case "axis":
			EngineHost.SetAxis(w[1], float.Parse(w[2]));
			EngineHost.Frames(int.Parse(w[3]));
			EngineHost.SetAxis(w[1], 0);
			EngineHost.Frame();
			break;
		case "call":
			Call(w[1].Split('.'), w.Skip(2).ToArray());
			break;
		case "tap":
			Drag(Find(w[1]), null, null, 0);
			break;
		case "gui":
			EngineHost.ClickGUI(string.Join(" ", w.Skip(1)));
			EngineHost.Frame();
			break;
		case "pause":
			EngineHost.ApplicationPause("on" == w[1]);
			EngineHost.Frame();
			break;
		case "state":
			Console.WriteLine(Scenes.State());
			break;
		case "drag":
			Drag(Find(w[1]), float.Parse(w[2]), float.Parse(w[3]), 1);
			break;
		case "trigger":
			EngineHost.ReportTrigger(Find(w[1]), Find(w[2]));
			EngineHost.Frame();
			break;
		case "collide":
			GameObject a = Find(w[1]), b = Find(w[2]);
			Vector3 d = a.transform.position - b.transform.position;
			EngineHost.ReportCollision(a, b, (0 < d.sqrMagnitude ? d.normalized : Vector3.forward) * float.Parse(w[3]));
			EngineHost.Frame();
			break;
		case "move":
			Find(w[1]).transform.position = new Vector3(float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4]));
			break;
		case "velocity":
			Rigidbody rb = Find(w[1]).rigidbody;
			rb.velocity = new Vector3(float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4]));
			rb.angularVelocity = Vector3.zero;
			break;
		case "wheels":
			EngineHost.ReportWheels(Find(w[1]), float.Parse(w[2]), w.Length > 3 ? Find(w[3]) : null);
			break;
		case "text":
			Console.WriteLine(OtherScenes.Text(string.Join(" ", w.Skip(1))));
			break;
		case "sounds":
			Console.WriteLine(OtherScenes.Sounds());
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

	// TYPE.METHOD ARGS, as the editor's debug inspectors call them: the public method on the live component of
	// that type (SaveGameData: the save's data), the args converted to its parameters.
	static void Call(string[] name, string[] args)
	{
		Type type = typeof(GameController).Assembly.GetType(name[0]);
		object target = typeof(SaveGameData) == type ? SaveGame.m_singleton.m_saveGameData : UnityEngine.Object.FindObjectsOfType(type)[0];
		MethodInfo m = type.GetMethods().First(mi => mi.Name == name[1] && mi.GetParameters().Length == args.Length);
		m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType)).ToArray(), null);
	}

	// NAME or Parent/Child; NAME#N is the Nth active object of that name (run-time clones share one).
	internal static GameObject Find(string name)
	{
		string[] nth = name.Split('#');
		GameObject go = 1 == nth.Length ? GameObject.Find(name) : ((Transform[])UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
			.Where(t => t.name == nth[0]).Select(t => t.gameObject).ElementAtOrDefault(int.Parse(nth[1]) - 1);
		if (null == go)
		{
			throw new ArgumentException("no active object " + name);
		}
		return go;
	}

	// The screen point of the object (its collider child, if any): GUI objects as the camera on their
	// layer sees them, world objects as the game's current camera does.
	static Vector3 ScreenPoint(GameObject go)
	{
		Camera cam = 0 == go.layer ? CameraController.m_sSingleton.GetCamera() : ((Camera[])UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
			.FirstOrDefault(c => c.gameObject.layer == go.layer) ?? Camera.main;
		GameObject aim = Utils.FindChild(go, "Collider") ?? go;
		return cam.WorldToScreenPoint(aim.transform.position);
	}

	// A finger put down on the object, moved to screen point (x, y) (or kept still) for n frames and
	// lifted there; n = 0 is a tap.
	static void Drag(GameObject go, float? x, float? y, int n)
	{
		Vector3 p = ScreenPoint(go);
		Vector2 to = new Vector2(x ?? p.x, y ?? p.y);
		Finger(new Touch(0, p, Vector2.zero, TouchPhase.Began), true);
		for (int i = 0; i < n; i++)
		{
			Finger(new Touch(0, to, to - (Vector2)p, null == x ? TouchPhase.Stationary : TouchPhase.Moved), true);
		}
		Finger(new Touch(0, to, Vector2.zero, TouchPhase.Ended), false);
		EngineHost.SetTouches();
	}

	static void Finger(Touch t, bool down)
	{
		EngineHost.SetMousePosition(t.position);
		EngineHost.SetMouseButton(0, down);
		EngineHost.SetTouches(t);
		EngineHost.Frame();
	}
}
