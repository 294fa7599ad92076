// Stand-in for the Unity engine: GameObject (components, activation, tag/layer, Find).
using System;
using System.Collections.Generic;
namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active = true, m_keep, m_prefab;
		readonly Transform m_transform;

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			m_prefab = prefab;
			m_transform = new Transform { m_go = this };
			m_components.Add(m_transform);
			EngineHost.s_objects.Add(this);
		}

		public Transform transform => m_transform;
		/// <summary>
		/// This stub accepts any string as a tag, where Unity rejects tags not defined in its tag
		/// manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf => m_active;
		/// <summary>
		/// This property is internal in the stub, while Unity exposes activeInHierarchy publicly.
		/// </summary>
		internal bool activeInHierarchy => m_active && (m_transform.m_parent is null || m_transform.m_parent.m_go.activeInHierarchy);
		// Active and in the scene (not a prefab held by the host): gets messages, is found by Find.
		internal bool live => !m_destroyed && m_active && (m_transform.m_parent is null ? !m_prefab : m_transform.m_parent.m_go.live);

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			bool was = live;
			m_active = value;
			if (was && !live) EngineHost.Deactivate(this);
			else if (!was && live) EngineHost.Activate(this);
		}
		public bool CompareTag(string tag) => this.tag == tag;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) is null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_go = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb && live) EngineHost.Wake(mb);
			return c;
		}

		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component GetComponent(Type type) => m_components.Find(c => !c.m_destroyed && type.IsInstanceOfType(c));
		public T[] GetComponents<T>() where T : Component => Collect<T>(false, true).ToArray();
		public T GetComponentInChildren<T>() where T : Component => (T)GetComponentInChildren(typeof(T));
		public Component GetComponentInChildren(Type type)
		{
			var l = new List<Component>();
			Collect(type, l, false);
			return l.Count > 0 ? l[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component => Collect<T>(includeInactive, false).ToArray();

		List<T> Collect<T>(bool includeInactive, bool selfOnly) where T : Component
		{
			var l = new List<Component>();
			if (selfOnly) l.AddRange(m_components.FindAll(c => !c.m_destroyed && c is T));
			else Collect(typeof(T), l, includeInactive);
			return l.ConvertAll(c => (T)c);
		}
		void Collect(Type type, List<Component> l, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) l.Add(c);
			foreach (Transform child in m_transform.m_children) child.m_go.Collect(type, l, includeInactive);
		}

		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Collider collider => GetComponent<Collider>();
		public Renderer renderer => GetComponent<Renderer>();
		public Camera camera => GetComponent<Camera>();
		public Animation animation => GetComponent<Animation>();
		public AudioSource audio => GetComponent<AudioSource>();
		public GUIText guiText => GetComponent<GUIText>();

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (path.Length == 0) return null;
			foreach (GameObject go in EngineHost.s_objects)
			{
				if (!go.live || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform;
				int i = path.Length - 2;
				for (; i >= 0 && t.m_parent is not null && t.m_parent.m_go.name == path[i]; i--) t = t.m_parent;
				if (i < 0 && (!name.StartsWith("/") || t.m_parent is null)) return go;
			}
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws an
		/// exception.
		/// </summary>
		public static GameObject FindWithTag(string tag) => EngineHost.s_objects.Find(go => go.live && go.tag == tag);
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
	}
}
