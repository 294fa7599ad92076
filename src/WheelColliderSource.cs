using UnityEngine;

/// <summary>
/// Wheel with sphere-cast suspension, spin integration and forward-only tyre friction. It pushes
/// m_rigidbody at the wheel position. Not driven by Unity: the owner must call MyFixedUpdate each
/// physics step.
/// </summary>
public class WheelColliderSource : MonoBehaviour
{
	public Rigidbody m_rigidbody;//initalised by Vehicle
	public float m_wheelRadius;
	public float m_wheelMass;
	public float m_suspensionDistance;//Distance from suspension zero to fully decompressed
	public JointSpringSource m_suspensionSpring;
	public WheelFrictionCurveSource m_forwardFriction;

	/// <summary>
	/// Unspun anchor at the top of the suspension. The visible transform is rotated and moved every
	/// step, so casts and directions use this instead.
	/// </summary>
	private Transform m_dummyWheel;
	private float m_forwardSlip;
	private Vector3 m_contactForward = Vector3.zero;
	public Vector3 m_totalForce;
	public Vector3 m_slipForce = Vector3.zero;
	private Vector3 m_center;
	private Vector3 m_prevPosition;


	private bool m_isGrounded;
	private float m_wheelMotorTorque;
	private float m_wheelBrakeTorque;
	private float m_wheelAngularVelocity;
	private float m_wheelRotationAngle;
	private WheelHitSource m_wheelHit;

	public float m_suspensionCompression; //x
	private float m_suspensionCompressionPrev; //x
	private float m_pushOutDist;
	private float m_forwardSpeed;
	/// <summary>
	/// Compression is capped at m_suspensionDistance - 0.1, e.g. 0.5 gives at most 0.4. Any excess
	/// goes into m_pushOutDist.
	/// </summary>
	private float m_keepDistance = 0.1f;

	private Collider m_collider;
	private Color GizmoColor;


	//Public methods
	public Vector3 Center
	{
		get { 
			return m_center; 
		}
		// Resetting the previous position keeps the next velocity sample from seeing the move as
		// speed.
		set {
			m_center = value;
			m_dummyWheel.localPosition = transform.localPosition + m_center;
			m_prevPosition = m_dummyWheel.localPosition;
		}
	}
	public float WheelRadius
	{
		get { 
			return m_wheelRadius; 
		}
		set { 
			m_wheelRadius = value;
		}
	}
	public float SuspensionDistance
	{
		get { 
			return m_suspensionDistance; 
		}
		set { 
			m_suspensionDistance = value; 
		}
	}
	public JointSpringSource SuspensionSpring
	{
		get { 
			return m_suspensionSpring; 
		}
		set { 
			m_suspensionSpring = value; 
		}
	}
	public float Mass
	{
		get { 
			return m_wheelMass; 
		}
		set {
			// The floor keeps the torque divisions in UpdateWheel from dividing by zero.
			m_wheelMass = Mathf.Max(value, 0.0001f);
		}
	}
	public float MotorTorque
	{
		get { 
			return m_wheelMotorTorque; 
		}
		set { 
			m_wheelMotorTorque = value;
		}
	}
	public float BrakeTorque
	{
		get { 
			return m_wheelBrakeTorque; 
		}
		set { 
			m_wheelBrakeTorque = value;
		}
	}
	public bool IsGrounded
	{
		get { 
			return m_isGrounded; 
		}
	}
	public float RPM
	{
		get { 
			// rad/s to revolutions per minute, e.g. 2π rad/s = 60 RPM.
			return (60.0f * m_wheelAngularVelocity) / (2.0f * Mathf.PI); 
		}
	}


	//Unity Methods
	public void Awake() {
		m_collider = collider;

		// The Center setter writes to m_dummyWheel, so the dummy must exist first.
		m_dummyWheel = new GameObject("DummyWheel").transform;
		m_dummyWheel.transform.parent = transform.parent;
		m_dummyWheel.localRotation = transform.localRotation;
		Center = Vector3.zero;

		if (m_rigidbody == null) {
			Debug.LogError("WheelColliderSource: Unable to find associated Rigidbody.");
		}
	}

	/// <summary>
	/// Order matters: the suspension sets grounding and compression, then the wheel is placed, then
	/// slips use the new hit. The force is applied at the wheel's updated position.
	/// </summary>
	public void MyFixedUpdate() {
		UpdateSuspension();
		UpdateWheel();
		if (m_isGrounded) {
			CalculateSlips ();
			CalculateForcesFromSlips ();
			m_rigidbody.AddForceAtPosition (m_totalForce, transform.position);
		} 
		else {
			m_slipForce = Vector3.zero;
		}
	}

	public void OnDrawGizmosSelected() {
		Gizmos.color = GizmoColor;

		if (m_dummyWheel) {
			//Full wheel ray
			Gizmos.DrawLine (transform.position - (m_dummyWheel.up * m_wheelRadius), transform.position + (m_dummyWheel.up * (m_suspensionDistance - m_suspensionCompression)));
		}

		//Circle
		Vector3 currPoint;
		Vector3 prevPoint = transform.TransformPoint(m_wheelRadius * new Vector3(0.0f, Mathf.Sin(0.0f), Mathf.Cos(0.0f)));
		for (int i = 1; i <= 20; i++ ) {
			currPoint = transform.TransformPoint(m_wheelRadius*new Vector3(0.0f, Mathf.Sin(i / 20.0f * Mathf.PI * 2), Mathf.Cos(i / 20.0f * Mathf.PI * 2)));
			Gizmos.DrawLine (prevPoint, currPoint);
			prevPoint = currPoint;
		}

		Gizmos.color = Color.white;
	}
	
	public bool GetGroundHit(out WheelHitSource wheelHit) {
		// When airborne every field keeps its default and false is returned.
		wheelHit = new WheelHitSource ();
		if (m_isGrounded) {
			wheelHit.collider = m_wheelHit.collider;
			wheelHit.point = m_wheelHit.point;
			wheelHit.normal = m_wheelHit.normal;
			wheelHit.forwardDir = m_dummyWheel.forward;
			wheelHit.sidewaysDir = m_dummyWheel.right;
			wheelHit.force = m_totalForce;
			// Sign flipped: positive means the ground moves faster than the wheel surface.
			wheelHit.forwardSlip = -m_forwardSlip;
		}
		return m_isGrounded;
	}

	//Update Functions
	private void UpdateSuspension() {
		//layers 9 and 11 are ignored
		int mask = 2560;
		mask = ~mask; //flip so that we get layers that DO include that condition

		RaycastHit hit;

		Vector3 origin = m_dummyWheel.position;
		Vector3 dir = -m_dummyWheel.up;

		// Compression is m_suspensionDistance minus hit.distance, e.g. 0.5 - 0.2 = 0.3.
		bool isHit = Physics.SphereCast(origin, m_wheelRadius, dir, out hit, m_suspensionDistance, mask);

		if(isHit) {
			m_wheelHit.collider = hit.collider;
			m_wheelHit.point = hit.point;
			m_wheelHit.normal = hit.normal;
			
			// m_prevPosition is not updated while airborne. Without this the first velocity sample
			// would span the whole flight.
			if (!m_isGrounded) { //just made contact, re-baseline
				m_prevPosition = m_dummyWheel.position;
			}
			
			GizmoColor = Color.green;
			m_isGrounded = true;
			
			m_suspensionCompressionPrev = m_suspensionCompression;
			m_suspensionCompression = m_suspensionDistance - hit.distance;
			//keep within
			if (m_suspensionCompression >= m_suspensionDistance - m_keepDistance) {
				GizmoColor = Color.red;
				m_pushOutDist = m_suspensionCompression - (m_suspensionDistance - m_keepDistance);
				m_suspensionCompression = m_suspensionDistance - m_keepDistance;
			} else {
				m_pushOutDist = 0.0f;
			}
		} 
		else { 
			//Sometimes the RayCast didn't detect a collision and we stayed in the ground
			//So we added a SphereCheck to be sure the wheel is outside
			//We check all colliders to get the correct ground hit information
			bool collision = Physics.CheckSphere(m_dummyWheel.position, m_wheelRadius, mask);
			
			if (collision) {
				Collider[] colliders = Physics.OverlapSphere(m_dummyWheel.position, m_wheelRadius, mask);
				
				if (colliders.Length == 0) {
					Debug.LogError ("Failed to find collider!");
				}
				Collider col = null;
				// Triggers are skipped. If only triggers overlap, the wheel counts as airborne.
				foreach (Collider c in colliders) {
					if (!c.isTrigger) {
						col = c;
						break;
					}
				}
				if (col) {
					// Embedded case: contact is set at the wheel bottom with the dummy's up as
					// normal. Compression is pinned at its cap with a push-out of m_keepDistance.
					m_wheelHit.point = m_dummyWheel.position - (m_dummyWheel.up * m_wheelRadius);
					m_wheelHit.normal = m_dummyWheel.up;
					m_wheelHit.collider = col;
					
					//keep within
					m_suspensionCompressionPrev = m_suspensionCompression;
					m_suspensionCompression = m_suspensionDistance - m_keepDistance;
					m_pushOutDist = m_keepDistance;
					
					if (!m_isGrounded) { //just made contact, re-baseline
						m_prevPosition = m_dummyWheel.position;
					}
					
					GizmoColor = Color.white;
					m_isGrounded = true;
				} else {
					//we hit trigger, which we ignore
					collision = false;
				}
			}
			
			if (!collision) {
				//not grounded
				m_suspensionCompressionPrev = 0.0f;
				m_suspensionCompression = 0.0f;
				m_pushOutDist = 0.0f;
				
				GizmoColor = Color.blue;
				m_isGrounded = false;
			}
		}
		
		//hack to push collider out a bit, stop rebound looping
		m_collider.enabled = (0.0f < m_pushOutDist ? true : false);
	}

	private void UpdateWheel() {
		//spin around local x axis, spin graphic
		m_wheelRotationAngle += (180f/Mathf.PI) * m_wheelAngularVelocity * Time.deltaTime; //Note angular velocities in rads/sec so convert
		while (360f < m_wheelRotationAngle) {
			m_wheelRotationAngle -= 360f;
		}
		transform.localEulerAngles = new Vector3(m_wheelRotationAngle, 0.0f, 0.0f);

        // Hangs the wheel (distance - compression) below the dummy, e.g. 0.5 - 0.3 = 0.2.
        transform.position = m_dummyWheel.position - (m_dummyWheel.up * (m_suspensionDistance - m_suspensionCompression));

		//ground & no brake/power: keep rolling in with forward speed
		if (m_isGrounded) {
			// Coasting sets ω = v / r from the previous step's forward speed, e.g. 10 m/s at r 0.5
			// gives 20 rad/s.
			if ((m_wheelMotorTorque == 0.0f) && (m_wheelBrakeTorque == 0.0f)) {
				float ang_vel = 2.0f * Mathf.PI * m_wheelRadius;
				float ang_rev = m_forwardSpeed / ang_vel;
				m_wheelAngularVelocity = ang_rev * (2.0f * Mathf.PI);
			}
		}

		//Apply Torques
		m_wheelAngularVelocity += m_wheelMotorTorque / (m_wheelMass * m_wheelRadius / Time.deltaTime); //add motor torque
		// Braking removes at most |ω|, so the wheel stops at zero and never reverses.
		m_wheelAngularVelocity -= Mathf.Sign(m_wheelAngularVelocity) * Mathf.Min(Mathf.Abs(m_wheelAngularVelocity), m_wheelBrakeTorque / (m_wheelMass * m_wheelRadius / Time.deltaTime)); //brake, linear drop to 0
	}

	//Slips
	private void CalculateSlips() {
		//Get Velocity
		Vector3 velocity = (m_dummyWheel.position - m_prevPosition) / Time.deltaTime; //distance/Second by sampling previous position
		m_prevPosition = m_dummyWheel.position;

		//rotate and move transform into ground plane
		Vector3 originalPos = transform.position;
		Quaternion originalRot = transform.rotation;

		// The transform is borrowed to build the contact direction, then restored below.
		transform.position = m_wheelHit.point; 

		// At ±1 forward is parallel to the normal, so it cannot serve as LookAt's up vector. The
		// dummy's up is used instead.
		float forwardSpeedFlat = Vector3.Dot (m_wheelHit.normal, m_dummyWheel.forward);
		if (forwardSpeedFlat == 1.0f) {
			transform.LookAt(m_wheelHit.point + m_wheelHit.normal, m_dummyWheel.up); //We need a direction as contactForward that is normal to the normal (ground) and local to the wheel, 
			m_contactForward = -transform.up;
			Debug.DrawRay (m_wheelHit.point, m_contactForward, Color.red);
		}
		else if (forwardSpeedFlat == -1.0f) {
			transform.LookAt(m_wheelHit.point + m_wheelHit.normal, -m_dummyWheel.up);
			m_contactForward = -transform.up;
			Debug.DrawRay (m_wheelHit.point, m_contactForward, Color.green);
		}
		else if (0.0f <= forwardSpeedFlat) {
			transform.LookAt(m_wheelHit.point + m_wheelHit.normal, -m_dummyWheel.forward);
			m_contactForward = -transform.up;
			Debug.DrawRay (m_wheelHit.point, m_contactForward, Color.blue);
		}
		else {
			transform.LookAt(m_wheelHit.point + m_wheelHit.normal, m_dummyWheel.forward);
			m_contactForward = transform.up;
			Debug.DrawRay (m_wheelHit.point, m_contactForward, Color.white);
		}

		transform.position = originalPos;
		transform.rotation = originalRot;

		//Get velocity and localVelocity
		float speed = velocity.magnitude;
		// Below 0.01 m/s the speed counts as zero, so a near-zero vector is never normalised.
		if (speed < 0.01f) {
			m_forwardSpeed = 0.0f;
		} else {
			m_forwardSpeed = Vector3.Dot(velocity / speed, m_contactForward) * speed;
		}

		// Only reached when grounded. With no torque the slip is zero, so coasting adds no tyre
		// force.
		if ((m_isGrounded) && 
		    (m_wheelMotorTorque == 0.0f) && 
		    (m_wheelBrakeTorque == 0.0f)) {
			m_forwardSlip = 0.0f;
		} 
		else {
			//wheel speed, convert rpm (angular velocity, rads/sec) to linear (meters/sec)
			float wheelCircumfrance = 2.0f * Mathf.PI * m_wheelRadius;
			// Equals ω·r, e.g. 20 rad/s · 0.5 m = 10 m/s.
			float wheelSpeed = (m_wheelAngularVelocity / (2 * Mathf.PI)) * wheelCircumfrance;
			m_forwardSlip = -m_forwardSpeed + wheelSpeed;
		}
	}

	private void CalculateForcesFromSlips() {
		// The curve gives the magnitude and the slip sign gives the direction. The force acts only
		// along the contact forward; there is no sideways force.
		m_totalForce = m_contactForward * Mathf.Sign(m_forwardSlip) * m_forwardFriction.Evaluate(m_forwardSlip);  //friction from tyres

		//Liner Force: Slip Only (Pre Suspension)
		m_slipForce = m_totalForce;

		//Suspension: extension and compression and spring provides force upwards
		Vector3 localGroundNormal = m_wheelHit.normal;

		// (compression - distance·target)·spring, e.g. (0.3 - 0.5·0.5)·1000 = 50 along the normal.
		Vector3 springForce = localGroundNormal * ((m_suspensionCompression - (m_suspensionDistance * m_suspensionSpring.m_targetPosition)) * m_suspensionSpring.m_spring);

		m_totalForce += springForce;

		// Change in compression over dt², e.g. 0.01 / 0.0004 = 25, times m_damper.
		float damperForce = (m_suspensionCompression - m_suspensionCompressionPrev) / (Time.deltaTime * Time.deltaTime) * m_suspensionSpring.m_damper;

		m_totalForce += localGroundNormal * damperForce;
	}
}
