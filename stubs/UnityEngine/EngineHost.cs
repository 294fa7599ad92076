// Stand-in for the Unity engine: the host side that plays the engine's part (object registry, the frame
// loop and its messages, scene loading, input and web answers fed by the program that drives it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine
{
	public static class EngineHost
	{
		public delegate string WWWHandler(string url, WWWForm form);
		public static Action<string> Log = Console.WriteLine;
		public static string DataPath { get; set; } = ".";
		public static string DeviceId { get; set; } = "0";

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<Object> s_pending = new List<Object>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<Action> s_nextFrame = new List<Action>(), s_contacts = new List<Action>();
		internal static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, WWWHandler> s_www = new Dictionary<string, WWWHandler>();
		internal static HashSet<string> s_clicks = new HashSet<string>(), s_nextClicks = new HashSet<string>();
		static readonly Dictionary<(Type, string), (MethodInfo, int)> s_methods = new Dictionary<(Type, string), (MethodInfo, int)>();
		static double s_fixedTime;

		public static void Reset()
		{
			// As when the application quits: OnDisable and OnDestroy run for the objects in play.
			foreach (GameObject go in s_objects.ToArray()) if (go.transform.m_parent is null) Kill(go);
			foreach (GameObject go in s_objects)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components) c.m_destroyed = true;
			}
			s_objects.Clear(); s_pending.Clear(); s_coroutines.Clear(); s_nextFrame.Clear(); s_contacts.Clear(); s_scenes.Clear(); s_www.Clear();
			s_clicks.Clear(); s_nextClicks.Clear();
			Input.Reset();
			Time.s_time = Time.s_real = s_fixedTime = 0; Time.frameCount = 0; Time.timeScale = 1; Time.deltaTime = 0;
			Application.loadedLevelName = "";
		}
		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
		public static void RegisterScene(string name, Action build) => s_scenes[name] = build;
		public static void RegisterWWWHandler(string host, WWWHandler handler) => s_www[host] = handler;
		// A prefab: a GameObject outside the scene (no messages, not found, kept across loads) for Instantiate.
		public static GameObject Prefab(string name, params Type[] components)
		{
			var go = new GameObject(name, true);
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		public static void SetKey(KeyCode key, bool down) { if (down) Input.s_held.Add(key); else Input.s_held.Remove(key); }
		// A named axis or button of the input manager (a button is down while it is non-zero).
		public static void SetAxis(string name, float value) => Input.s_axes[name] = value;
		public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
		public static void SetMousePosition(Vector3 position) => Input.mousePosition = position;
		public static void SetTouches(params Touch[] touches) => Input.touches = touches;
		public static void ClickGUI(string label) => s_nextClicks.Add(label);

		// Reported contacts reach the scripts in the next physics step, after FixedUpdate.
		public static void ReportCollision(GameObject a, GameObject b, Vector3 relativeVelocity) => s_contacts.Add(() =>
		{
			Collider ca = FindCollider(a), cb = FindCollider(b);
			Vector3 pa = a.transform.position, pb = b.transform.position, n = pa - pb;
			n = n.sqrMagnitude > 0 ? n.normalized : Vector3.up;
			// The single contact lies midway between the two objects' positions, with its normal
			// along the line between them. Unity computes contacts on the colliders' surfaces
			// instead.
			Vector3 point = (pa + pb) * 0.5f;
			Hit(a, "OnCollisionEnter", new Collision(b, cb, relativeVelocity, new ContactPoint(point, n, ca, cb)));
			Hit(b, "OnCollisionEnter", new Collision(a, ca, relativeVelocity * -1, new ContactPoint(point, n * -1, cb, ca)));
		});
		public static void ReportTrigger(GameObject obj, GameObject zone, bool enter = true) => s_contacts.Add(() =>
		{
			string msg = enter ? "OnTriggerEnter" : "OnTriggerExit";
			Collider co = FindCollider(obj), cz = FindCollider(zone);
			Hit(obj, msg, cz);
			Hit(zone, msg, co);
		});
		// The wheels of a vehicle turn at rpm, resting on the ground object's collider (none: in the air).
		public static void ReportWheels(GameObject vehicle, float rpm, GameObject ground)
		{
			foreach (WheelCollider w in vehicle.GetComponentsInChildren<WheelCollider>()) { w.rpm = rpm; w.m_reported = true; w.m_ground = ground ? FindCollider(ground) : null; }
		}
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in LiveBehaviours()) if (mb) Send(mb, "OnApplicationPause", paused);
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void Frame()
		{
			Time.frameCount++;
			// Every frame lasts exactly 0.02 seconds of real time and 0.02 times timeScale of game
			// time, where Unity measures each frame's actual duration.
			Time.deltaTime = 0.02f * Time.timeScale;
			Time.s_time += Time.deltaTime;
			Time.s_real += 0.02;
			Input.NextFrame();
			s_clicks = s_nextClicks;
			s_nextClicks = new HashSet<string>();
			var queued = s_nextFrame.ToArray();
			s_nextFrame.Clear();
			foreach (Action a in queued) a();

			List<MonoBehaviour> all = LiveBehaviours();
			foreach (MonoBehaviour mb in all)
				if (Runs(mb) && !mb.m_started) { mb.m_started = true; Send(mb, "Start"); }
			float dt = Time.deltaTime;
			while (s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-5)
			{
				s_fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Pass(all, "FixedUpdate");
				var contacts = s_contacts.ToArray();
				s_contacts.Clear();
				foreach (Action a in contacts) a();
			}
			Time.deltaTime = dt;
			Pass(all, "Update");
			foreach (Coroutine co in s_coroutines.ToArray())
				if (co.m_done || !co.m_owner || !co.m_owner.m_go.live) co.m_done = true;
				else if (co.Ready()) co.Run();
			s_coroutines.RemoveAll(co => co.m_done);
			foreach (GameObject go in s_objects.ToArray())
				if (go.live) foreach (Component c in go.m_components.ToArray()) if (c is Animation a && a.enabled) a.Advance(Time.deltaTime);
			Pass(all, "LateUpdate");
			// OnGUI is sent once per frame here, while Unity calls it several times per frame: for
			// layout, for repaint and for each input event.
			Pass(all, "OnGUI");
			s_clicks.Clear();
			while (s_pending.Count > 0)
			{
				var p = s_pending.ToArray();
				s_pending.Clear();
				foreach (Object o in p) Kill(o);
			}
		}

		static bool Runs(MonoBehaviour mb) => mb && mb.m_enabled && mb.m_go.live;
		static void Pass(List<MonoBehaviour> all, string msg)
		{
			foreach (MonoBehaviour mb in all) if (mb.m_started && Runs(mb)) Send(mb, msg);
		}
		static List<MonoBehaviour> LiveBehaviours()
		{
			var l = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects.ToArray())
				if (go.live) foreach (Component c in go.m_components) if (c is MonoBehaviour mb) l.Add(mb);
			return l;
		}
		static Collider FindCollider(GameObject go) => go.GetComponent<Collider>() ?? go.GetComponentInChildren<Collider>();
		// Physics messages go to the object and to the object holding its Rigidbody, disabled scripts too.
		static void Hit(GameObject go, string msg, object arg)
		{
			if (!go.live) return;
			var targets = new List<GameObject> { go };
			for (Transform t = go.transform.m_parent; t is not null; t = t.m_parent)
				if (t.m_go.GetComponent<Rigidbody>()) { if (!go.GetComponent<Rigidbody>()) targets.Add(t.m_go); break; }
			foreach (GameObject g in targets)
				foreach (Component c in g.m_components.ToArray()) if (c is MonoBehaviour mb && mb) Send(mb, msg, arg);
		}

		internal static void Send(MonoBehaviour mb, string msg, params object[] args)
		{
			Type type = mb.GetType();
			if (!s_methods.TryGetValue((type, msg), out var m))
			{
				for (Type t = type; m.Item1 == null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == msg && mi.GetParameters().Length <= args.Length && (m.Item1 == null || mi.GetParameters().Length > m.Item2))
							m = (mi, mi.GetParameters().Length);
				s_methods[(type, msg)] = m;
			}
			if (m.Item1 == null) return;
			try
			{
				object r = m.Item1.Invoke(mb, m.Item2 == 0 ? null : args);
				// Any message whose method returns IEnumerator is started as a coroutine here,
				// Awake and Update included. Unity does this only for messages such as Start and
				// the collision and trigger ones.
				if (r is IEnumerator e) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException x) { Debug.LogError(x.InnerException); }
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_awoken) { mb.m_awoken = true; Send(mb, "Awake"); }
			if (mb && mb.m_enabled && !mb.m_on && mb.m_go.live) { mb.m_on = true; Send(mb, "OnEnable"); }
		}
		internal static void Disable(MonoBehaviour mb)
		{
			if (mb.m_on) { mb.m_on = false; Send(mb, "OnDisable"); }
		}
		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && mb && go.live) Wake(mb);
			foreach (Transform t in go.transform.m_children.ToArray())
				if (t.m_go.live) Activate(t.m_go);
		}
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb)
				{
					Disable(mb);
					foreach (Coroutine co in s_coroutines) if (co.m_owner == mb) co.m_done = true;
				}
			foreach (Transform t in go.transform.m_children.ToArray())
				if (t.m_go.m_active) Deactivate(t.m_go);
		}

		internal static void Kill(Object o)
		{
			if (!o) return;
			if (o is GameObject go)
			{
				if (go.live) Deactivate(go);
				Remove(go);
				go.transform.m_parent?.m_children.Remove(go.transform);
				go.transform.m_parent = null;
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Disable(mb);
					if (mb.m_awoken) Send(mb, "OnDestroy");
				}
				c.m_destroyed = true;
				c.m_go.m_components.Remove(c);
			}
			else o.m_destroyed = true;
		}
		static void Remove(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && mb.m_awoken) Send(mb, "OnDestroy");
			foreach (Component c in go.m_components) c.m_destroyed = true;
			go.m_destroyed = true;
			s_objects.Remove(go);
			foreach (Transform t in go.transform.m_children.ToArray()) Remove(t.m_go);
		}

		internal static void LoadScene(string name)
		{
			foreach (GameObject go in s_objects.ToArray())
				if (go && go.transform.m_parent is null && !go.m_keep && !go.m_prefab) Kill(go);
			Application.loadedLevelName = name;
			s_scenes[name]();
		}
	}
}
