// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_go;
		public GameObject gameObject => m_go;
		public Transform transform => m_go.transform;
		public override string name { get => m_go.name; set => m_go.name = value; }
		public string tag { get => m_go.tag; set => m_go.tag = value; }
		public bool CompareTag(string tag) => m_go.CompareTag(tag);
		public Rigidbody rigidbody => m_go.rigidbody;
		public Collider collider => m_go.collider;
		public Renderer renderer => m_go.renderer;
		public Camera camera => m_go.camera;
		public Animation animation => m_go.animation;
		public AudioSource audio => m_go.audio;
		public GUIText guiText => m_go.guiText;
		public T GetComponent<T>() where T : Component => m_go.GetComponent<T>();
		public Component GetComponent(Type type) => m_go.GetComponent(type);
		public T[] GetComponents<T>() where T : Component => m_go.GetComponents<T>();
		public T GetComponentInChildren<T>() where T : Component => m_go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() where T : Component => m_go.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component => m_go.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (this is MonoBehaviour mb && m_go is not null && m_go.live)
				{
					if (value) EngineHost.Wake(mb);
					else EngineHost.Disable(mb);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_on, m_started;
		public bool useGUILayout { get; set; } = true;
		public static void print(object message) => Debug.Log(message);
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { m_owner = this };
			if (!m_go.live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				co.m_done = true;
				return co;
			}
			co.m_stack.Push(routine);
			EngineHost.s_coroutines.Add(co);
			co.Run();
			return co;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		object m_wait;
		int m_frame;
		double m_until;

		/// <summary>
		/// Any other yielded value resumes in the next frame after Update. Unity does that for
		/// null, but not for WaitForEndOfFrame or WaitForFixedUpdate.
		/// </summary>
		internal bool Ready() => m_wait switch
		{
			WaitForSeconds => Time.s_time + 1e-5 >= m_until,
			WWW w => w.isDone,
			AsyncOperation a => a.isDone,
			Coroutine c => c.m_done,
			_ => Time.frameCount > m_frame,
		};

		internal void Run()
		{
			while (m_stack.Count > 0 && !m_done)
			{
				IEnumerator e = m_stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { Debug.LogError(x); break; }
				if (!more) { m_stack.Pop(); continue; }
				if (e.Current is IEnumerator nested) { m_stack.Push(nested); continue; }
				m_wait = e.Current;
				m_frame = Time.frameCount;
				if (m_wait is WaitForSeconds w) m_until = Time.s_time + w.m_seconds;
				return;
			}
			m_done = true;
		}
	}
}
