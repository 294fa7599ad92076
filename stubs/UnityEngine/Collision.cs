// Stand-in for the Unity engine: Collision and ContactPoint, as handed to OnCollisionEnter by EngineHost.ReportCollision.
namespace UnityEngine
{
	public class Collision
	{
		public Collision(GameObject other, Collider collider, Vector3 relativeVelocity, ContactPoint contact)
		{
			gameObject = other; this.collider = collider; this.relativeVelocity = relativeVelocity; contacts = new[] { contact };
		}
		public GameObject gameObject { get; }
		public Collider collider { get; }
		public Rigidbody rigidbody => gameObject.GetComponent<Rigidbody>();
		public Transform transform => gameObject.transform;
		public Vector3 relativeVelocity { get; }
		/// <summary>
		/// This stub always holds exactly one contact, the one built by EngineHost.ReportCollision;
		/// Unity may report several.
		/// </summary>
		public ContactPoint[] contacts { get; }
	}

	public struct ContactPoint
	{
		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
		{
			this.point = point; this.normal = normal; this.thisCollider = thisCollider; this.otherCollider = otherCollider;
		}
		public Vector3 point { get; }
		public Vector3 normal { get; }
		public Collider thisCollider { get; }
		public Collider otherCollider { get; }
	}
}
