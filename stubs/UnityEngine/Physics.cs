// Stand-in for the Unity engine: physics queries (raycasts against BoxColliders with layer masks, sphere casts
// along their centre line, sphere overlaps by collider centre), colliders, rigidbodies that keep what is set
// on them, joints, wheels.
// No simulation: collisions and triggers are reported by the host.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get; set; }
		public Transform transform => collider ? collider.transform : null;
		public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			// Only BoxColliders are tested, so capsule, mesh and wheel colliders are never hit;
			// Unity tests every collider. Triggers are hit, as with Unity's default query setting.
			foreach (BoxCollider c in Object.FindObjectsOfType(typeof(BoxCollider)))
				if ((layerMask & 1 << c.gameObject.layer) != 0 && c.Raycast(ray, out RaycastHit h, distance)) hits.Add(h);
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> RaycastAll(new Ray(origin, direction), distance, layerMask);
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hit = hits.Length > 0 ? hits[0] : default;
			return hits.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(new Ray(origin, direction), out hit, distance, layerMask);
		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out _, distance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(new Ray(origin, direction), out _, distance, layerMask);

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) => 0 < OverlapSphere(position, radius, layerMask).Length;
		// The colliders whose centre lies within the sphere.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
			=> Array.FindAll((Collider[])Object.FindObjectsOfType(typeof(Collider)), c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && (c.transform.position - position).magnitude <= radius);
		// The sphere is swept as its centre line: what that ray crosses.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(origin, direction, out hit, distance, layerMask);
		/// <summary>
		/// As in SphereCast, the radius is ignored and only the centre line is cast, while Unity
		/// sweeps the full sphere.
		/// </summary>
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> RaycastAll(new Ray(origin, direction), distance, layerMask);
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public PhysicMaterial sharedMaterial;
		/// <summary>
		/// This returns the shared material itself, so changes reach every collider that uses it.
		/// Unity's getter first gives this collider its own instance copy.
		/// </summary>
		public PhysicMaterial material { get => sharedMaterial ?? (sharedMaterial = new PhysicMaterial()); set => sharedMaterial = value; }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb) return rb;
				}
				return null;
			}
		}
		public virtual bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			// Collider types other than BoxCollider never report a hit in this stub, while Unity
			// tests each collider's real shape.
			hit = default;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;

		public override bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = default;
			if (!enabled || !gameObject.activeInHierarchy) return false;
			// Into the box's local space; a ray parameter s still means world distance s along the ray.
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				float lo = center[i] - size[i] * 0.5f, hi = center[i] + size[i] * 0.5f;
				if (Mathf.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < lo || o[i] > hi) return false;
					continue;
				}
				float a = (lo - o[i]) / d[i], b = (hi - o[i]) / d[i];
				if (a > b) { float s = a; a = b; b = s; }
				if (a > enter) { enter = a; axis = i; }
				exit = Mathf.Min(exit, b);
			}
			// A ray starting inside the box does not hit it, as in Unity.
			if (axis < 0 || enter < 0 || enter > exit || enter > distance) return false;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0 ? -1 : 1;
			hit.point = ray.GetPoint(enter);
			hit.normal = t.TransformDirection(n).normalized;
			hit.distance = enter;
			hit.collider = this;
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1, drag;
		public bool isKinematic;
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

		// Force and Impulse are scaled by 1/mass (torque by 1/mass too: no inertia tensor is kept).
		Vector3 Change(Vector3 f, ForceMode mode) => mode switch
		{
			ForceMode.Force => f * (Time.fixedDeltaTime / mass),
			ForceMode.Acceleration => f * Time.fixedDeltaTime,
			ForceMode.Impulse => f / mass,
			_ => f,
		};
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force, mode); }
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += Change(torque, mode); }
		public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier = 0, ForceMode mode = ForceMode.Force)
		{
			Vector3 c = worldCenterOfMass;
			float dist = Vector3.Distance(c, position);
			if (radius > 0 && dist > radius) return;
			Vector3 dir = (c - (position - Vector3.up * upwardsModifier)).normalized;
			AddForce(dir * force * (radius > 0 ? 1 - dist / radius : 1), mode);
		}
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor;
	}
	public class HingeJoint : Joint { }

	public struct JointSpring
	{
		public float spring, damper;
	}

	public struct WheelFrictionCurve
	{
		public float stiffness;
	}

	public struct WheelHit
	{
		public Collider collider;
		public Vector3 point, normal, forwardDir, sidewaysDir;
		public float forwardSlip;
	}

	public class WheelCollider : Collider
	{
		public float radius = 0.5f, suspensionDistance = 0.1f, brakeTorque, motorTorque;
		public JointSpring suspensionSpring;
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1 };
		// No simulation: how fast the wheel turns and what ground it rests on are what the host
		// reports (EngineHost.ReportWheels); until then it turns at 0 and rests on the first solid
		// collider within its reach (radius and suspension) below it.
		public float rpm { get; internal set; }
		internal Collider m_ground;
		internal bool m_reported;
		Collider Ground => m_reported ? m_ground : Array.Find(Physics.RaycastAll(transform.position, -transform.up, radius + suspensionDistance), h => !h.collider.isTrigger).collider;
		public bool isGrounded => Ground;
		public bool GetGroundHit(out WheelHit hit)
		{
			// The point is taken straight below the wheel centre, the normal is always up, and
			// forwardSlip stays 0. Unity reports the real contact point, surface normal and slip.
			hit = new WheelHit { collider = Ground, point = transform.position - transform.up * radius, normal = Vector3.up,
				forwardDir = transform.forward, sidewaysDir = transform.right };
			return hit.collider;
		}
	}
}
