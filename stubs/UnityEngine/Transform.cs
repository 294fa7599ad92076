// Stand-in for the Unity engine: Transform (hierarchy, local/world position, rotation and scale).
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_pos = Vector3.zero, m_scale = Vector3.one;
		internal Quaternion m_rot = Quaternion.identity;

		public Transform parent
		{
			get => m_parent;
			// Unity refuses a parent that is this transform or one of its descendants, but this
			// stub checks neither case, and such a loop would make root, position and lossyScale
			// recurse without end.
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				bool was = m_go.live;
				m_parent?.m_children.Remove(this);
				m_parent = value;
				value?.m_children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value is null ? Vector3.one : value.lossyScale;
				m_scale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
				if (was && !m_go.live) EngineHost.Deactivate(m_go);
				else if (!was && m_go.live) EngineHost.Activate(m_go);
			}
		}
		internal Transform root => m_parent is null ? this : m_parent.root;

		public Vector3 localPosition { get => m_pos; set => m_pos = value; }
		public Quaternion localRotation { get => m_rot; set => m_rot = value; }
		public Vector3 localScale { get => m_scale; set => m_scale = value; }
		public Vector3 localEulerAngles { get => m_rot.eulerAngles; set => m_rot = Quaternion.Euler(value); }
		public Vector3 position
		{
			get => m_parent is null ? m_pos : m_parent.TransformPoint(m_pos);
			set => m_pos = m_parent is null ? value : m_parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => m_parent is null ? m_rot : m_parent.rotation * m_rot;
			set => m_rot = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale
		{
			get
			{
				if (m_parent is null) return m_scale;
				Vector3 p = m_parent.lossyScale;
				return Vector3.Scale(p, m_scale);
			}
		}
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

		public int childCount => m_children.Count;
		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list here, where Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) => m_children[index];
		public IEnumerator GetEnumerator() => new List<Transform>(m_children).GetEnumerator();

		public Vector3 TransformPoint(Vector3 p)
		{
			p = m_pos + m_rot * Vector3.Scale(p, m_scale);
			return m_parent is null ? p : m_parent.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_parent is not null) p = m_parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(m_rot) * (p - m_pos);
			return new Vector3(Div(p.x, m_scale.x), Div(p.y, m_scale.y), Div(p.z, m_scale.z));
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.x != 0 || d.y != 0 || d.z != 0) rotation = Quaternion.LookRotation(d, worldUp);
		}
		public void Rotate(Vector3 axis, float angle) => m_rot = m_rot * Quaternion.AngleAxis(angle, axis);

		static float Div(float a, float b) => b == 0 ? 0 : a / b;
	}
}
