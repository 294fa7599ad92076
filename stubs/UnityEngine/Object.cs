// Stand-in for the Unity engine: UnityEngine.Object (name, Instantiate with deep copy, Destroy, null semantics).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		string m_name = "";
		public virtual string name { get => m_name; set => m_name = value; }
		public static implicit operator bool(Object o) => o is not null && !o.m_destroyed;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object x ? this == x : o == null && !this;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static Object Instantiate(Object original) => Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);
		public static void Destroy(Object obj) { if (obj && !EngineHost.s_pending.Contains(obj)) EngineHost.s_pending.Add(obj); }
		public static void DestroyImmediate(Object obj) => EngineHost.Kill(obj);
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.m_go;
			// This marks the root of the given object to be kept even when a child or a child's
			// component is passed. Unity acts only on root objects and warns for others.
			if (go) go.transform.root.m_go.m_keep = true;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in EngineHost.s_objects)
				if (go.live)
				{
					if (type.IsInstanceOfType(go)) found.Add(go);
					foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) found.Add(c);
				}
			var r = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(r);
			return r;
		}

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.m_go;
			if (src is null)
			{
				// Any other Object is copied with MemberwiseClone, so its lists, arrays and plain
				// class fields are shared with the original. Unity gives the clone its own copy of
				// the serialized data.
				var o = (Object)original.MemberwiseClone();
				o.name = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component c && c is not Transform)
				{
					CopyFields(c, pair.Value, c.GetType(), map, c.GetType().Namespace == "UnityEngine", 0);
					if (c is Behaviour b) ((Behaviour)pair.Value).m_enabled = b.m_enabled;
				}
			Transform t = root.transform;
			t.position = position ?? src.transform.position;
			t.rotation = rotation ?? src.transform.rotation;
			t.localScale = src.transform.localScale;
			root.m_prefab = false;
			if (root.live) EngineHost.Activate(root);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject s, Transform parent, Dictionary<object, object> map)
		{
			var d = new GameObject(s.name, true) { m_active = s.m_active, tag = s.tag, layer = s.layer };
			map[s] = d;
			map[s.transform] = d.transform;
			Transform st = s.transform, dt = d.transform;
			dt.m_pos = st.m_pos; dt.m_rot = st.m_rot; dt.m_scale = st.m_scale;
			if (parent is not null) { dt.m_parent = parent; parent.m_children.Add(dt); }
			foreach (Component c in s.m_components)
				if (c is not Transform)
				{
					var n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.m_go = d;
					d.m_components.Add(n);
					map[c] = n;
				}
			foreach (Transform child in st.m_children) CopyTree(child.m_go, dt, map);
			return d;
		}

		// Engine types copy every field; game types copy what Unity serializes (public or [SerializeField]).
		static void CopyFields(object s, object d, Type type, Dictionary<object, object> map, bool all, int depth)
		{
			// Here, plain [Serializable] class instances keep shared references, and a null field
			// stays null. Unity's serializer stores such fields inline, so a shared instance
			// becomes separate copies and a null one becomes a new empty instance.
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (all || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType))
						f.SetValue(d, Copy(f.GetValue(s), map, all, depth));
		}

		static bool Serializable(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| (t.IsArray ? t.GetArrayRank() == 1 && Serializable(t.GetElementType())
			: t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0])
			: t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));

		static object Copy(object v, Dictionary<object, object> map, bool all, int depth)
		{
			if (v == null || v is string || v is Delegate || v.GetType().IsValueType || depth > 10) return v;
			if (map.TryGetValue(v, out object m)) return m;
			if (v is Object) return v;
			Type t = v.GetType();
			if (v is Array a)
			{
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = r;
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, all, depth + 1), i);
				return r;
			}
			if (t.IsGenericType && v is IList l)
			{
				var r = (IList)Activator.CreateInstance(t);
				map[v] = r;
				foreach (object e in l) r.Add(Copy(e, map, all, depth + 1));
				return r;
			}
			if (t.IsGenericType && v is IDictionary dict)
			{
				var r = (IDictionary)Activator.CreateInstance(t);
				map[v] = r;
				foreach (DictionaryEntry e in dict) r[Copy(e.Key, map, all, depth + 1)] = Copy(e.Value, map, all, depth + 1);
				return r;
			}
			if ((t.Namespace ?? "").StartsWith("System")) return v;
			object c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			map[v] = c;
			CopyFields(v, c, t, map, all || t.Namespace == "UnityEngine", depth + 1);
			return c;
		}
	}
}
