using UnityEngine;

// Ground contact of a WheelColliderSource, in the shape of Unity's WheelHit (a struct, filled in
// field by field).
public struct WheelHitSource
{
	public Collider collider;
	public Vector3 point;
	public Vector3 normal;
	public Vector3 forwardDir;
	public Vector3 sidewaysDir;
	public Vector3 force;
	public float forwardSlip;
}
