/*
 * Runs a Rigidbody vehicle whose wheels come in two kinds, WheelDef and Wheel, each held in free
 * and drive arrays. Reset must run before the physics callbacks, since it binds the engine,
 * upgrades, sprites, collider list and rocket effect that they use. Each fixed step checks the
 * rider's head, applies wind while airborne, burns the rocket timer, tilts the body from input,
 * runs the anti-endo and anti-mono assists, and passes engine torque to the drive wheels.
 * Collisions lower a health value that first swaps in a damaged collider and then explodes the
 * vehicle, while LateUpdate keeps the looping sound events positioned.
 */
using UnityEngine;

public class DragVehicle : MonoBehaviour
{
	/// <summary>
	/// Rocket lifecycle: Reset picks NoRockets or RocketsAvailable, ActivateRocket moves to
	/// RocketsActive, and DeactivateRocket returns to RocketsAvailable. FixedUpdate moves to
	/// RocketsExhausted when the timer runs out, and only another Reset leaves that state.
	/// </summary>
	private enum RocketState
	{
		NoRockets, 
		RocketsAvailable, 
		RocketsActive, 
		RocketsExhausted
	}

	/// <summary>
	/// Local-space centre of mass that SetCentreOfMass pushes into the Rigidbody; FixedUpdate
	/// reapplies it every step.
	/// </summary>
	public Vector3 m_centreOfMass;

	/// <summary>
	/// Divided by m_colliderDepth to scale the XY-projected triangle areas in ApplyWind; with the
	/// defaults, 2.5 / 0.2 gives a multiplier of 12.5.
	/// </summary>
	public float m_vehicleDepth = 2.5f;

	public GameObject m_debrisPrefab;

	public GameObject m_damageDebrisPrefab;

	public GameObject m_parachutePrefab;

	public float m_brakeTorque = 375f;

	/// <summary>
	/// Force added along transform.forward on every fixed step while the rockets are active.
	/// </summary>
	public float m_rocketForce;

	/// <summary>
	/// Burn time in seconds, loaded into m_rocketTimer by Reset; it only counts down when the
	/// unlimited-boost upgrade is absent.
	/// </summary>
	public float m_rocketDuration = 2.5f;

	public GameObject m_riderGO;

	public GameObject m_rocketFX;

	/// <summary>
	/// Each kind of wheel has its own free and drive arrays; the update, brake and ground-contact
	/// loops below handle WheelDef and Wheel entries side by side.
	/// </summary>
	public WheelDef[] m_freeWheels;

	public WheelDef[] m_driveWheels;

	public Wheel[] m_freeWheels2;

	public Wheel[] m_driveWheels2;

	private Rider m_rider;

	private bool m_accelerating;

	private bool m_braking;

	private RocketState m_rocketState;

	private float m_rocketTimer;

	private Car m_trailer;

	private GameObject m_rocketFXLocator;

	private GameObject m_rocketFXInstance;

	private ParticleEmitter m_rocketFXEmitter;

	private GameObject m_explodeFXLocator;

	/// <summary>
	/// Set by OnCollisionStay and cleared at the start of each FixedUpdate; IsInAir treats it as
	/// contact with the ground.
	/// </summary>
	private bool m_touchingSomething;

	private float m_health;

	private GameObject m_spriteGO;

	private GameObject m_damagedSpriteGO;

	private bool m_playerAccBrake;

	private Engine m_engine;

	private GameController m_gameController;

	/// <summary>
	/// Slot 0 holds the body collider, which ApplyDamage swaps for the damaged sprite's collider.
	/// The rocket collider follows, then the supercharger collider when present. ApplyWind reads
	/// only slot 0.
	/// </summary>
	private MeshCollider[] m_colliders;

	private float m_colliderDepth = 0.2f;

	private float m_colliderDepthMultiplier;

	private VehicleUpgrades m_vehicleUpgrades;

	private Transform m_transform;

	private Rigidbody m_rigidbody;

	private VehicleParachute m_vehicleParachute = new VehicleParachute();

	public float m_collisionDamageThreshold = 10f;

	public float m_maxHealth = 14f;

	public float m_damagedExplosionForce = 10000f;

	public float m_damagedExplosionRadius = 10f;

	/// <summary>
	/// Cosine of m_antiMonoAngle, computed in Awake. A contact normal whose dot with the vehicle's
	/// up is at or below this counts as steep; for 20 degrees the value is about 0.94.
	/// </summary>
	private float m_antiMonoDot;

	public float m_antiMonoAngle = 20f;

	private float m_antiEndoDot;

	public float m_antiEndoAngle = 20f;

	/// <summary>
	/// Handles to sound events returned by SoundSystem. The rocket handle is only acted on while
	/// the rocket state is RocketsActive, and the skid handle only while m_skidding is true;
	/// LateUpdate and OnDestroy check those states before moving or stopping them.
	/// </summary>
	private System.IntPtr m_rocketSoundPtr = (System.IntPtr)0;

	private int m_rocketSoundGroup = 4;

	private string m_rocketSoundEvent = "Rocket";

	private System.IntPtr m_roadSoundPtr = (System.IntPtr)0;

	private int m_roadSoundGroup = 1;

	private string m_roadSoundEvent = "Road_Noise";

	private System.IntPtr m_speedParameter = (System.IntPtr)0;

	private System.IntPtr m_groundContactParameter = (System.IntPtr)0;

	private System.IntPtr m_skidSoundPtr = (System.IntPtr)0;

	private int m_skidSoundGroup = 1;

	private string m_skidSoundEvent = "Skid";

	private bool m_skidding;

	public float m_wheelSpinFXThreshold = 1.5f;

	public float m_wheelSkidFXThreshold = 1.5f;

	public float m_tiltMultiplier = 2f;

	/// <summary>
	/// Caches components and the cosine thresholds for the assists. The road-noise event started
	/// here runs for the object's whole lifetime and is stopped only in OnDestroy.
	/// </summary>
	private void Awake()
	{
		m_transform = transform;
		m_rigidbody = rigidbody;
		m_antiMonoDot = Mathf.Cos(Mathf.Deg2Rad * m_antiMonoAngle);
		m_antiEndoDot = Mathf.Cos(Mathf.Deg2Rad * m_antiEndoAngle);
		if (m_riderGO)
		{
			m_rider = m_riderGO.GetComponent<Rider>();
			if (null == m_rider)
			{
				Debug.LogError("Missing Rider component!");
			}
		}
		// The Speed and ground contact parameters are fetched once here, and LateUpdate updates
		// them every frame.
		SoundSystem soundSystem = SoundSystem.m_singleton;
		m_roadSoundPtr = soundSystem.StartEvent(m_roadSoundGroup, m_roadSoundEvent);
		soundSystem.SetEvent3DAttributes(m_roadSoundPtr, m_transform.position);
		m_speedParameter = soundSystem.GetEventParameter(m_roadSoundPtr, "Speed");
		m_groundContactParameter = soundSystem.GetEventParameter(m_roadSoundPtr, "ground contact");
	}

	/// <summary>
	/// The rocket and skid events are stopped only when their state shows they are playing, which
	/// matches the conditions under which they were started.
	/// </summary>
	private void OnDestroy()
	{
		m_vehicleParachute.Destroy();
		m_vehicleParachute = null;
		m_colliders = null;
		Object.Destroy(m_rocketFXInstance);
		m_rocketFXInstance = null;
		foreach (WheelDef wheelDef in m_freeWheels)
		{
			wheelDef.Destroy();
		}
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			wheelDef.Destroy();
		}
		foreach (Wheel wheel in m_freeWheels2)
		{
			wheel.Destroy();
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			wheel.Destroy();
		}
		SoundSystem.m_singleton.StopEvent(m_roadSoundPtr);
		if (m_rocketState == RocketState.RocketsActive)
		{
			SoundSystem.m_singleton.StopEvent(m_rocketSoundPtr);
		}
		if (m_skidding)
		{
			SoundSystem.m_singleton.StopEvent(m_skidSoundPtr);
		}
	}

	private void Update()
	{
		foreach (WheelDef wheelDef in m_freeWheels)
		{
			wheelDef.Update();
		}
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			wheelDef.Update();
		}
		foreach (Wheel wheel in m_freeWheels2)
		{
			wheel.Update();
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			wheel.Update();
		}
	}

	private void LateUpdate()
	{
		SoundSystem soundSystem = SoundSystem.m_singleton;
		float speed = m_rigidbody.velocity.magnitude;
		// Speed is scaled into the 0 to 1 parameter range. At 25 units/s the value is 0.45, and at
		// about 55.6 units/s or more it clamps to 1.
		speed = Mathf.Min(0.018f * speed, 1f);
		soundSystem.SetEventParameterValue(m_speedParameter, speed);
		soundSystem.SetEventParameterValue(m_groundContactParameter, AnyWheelGrounded() ? 1f : 0f);
		Vector3 position = m_transform.position;
		soundSystem.SetEvent3DAttributes(m_roadSoundPtr, position);
		if (m_rocketState == RocketState.RocketsActive)
		{
			soundSystem.SetEvent3DAttributes(m_rocketSoundPtr, position);
		}
		// The skid event starts only when skidding begins and stops only when it ends, so the same
		// handle is reused on the frames in between. m_skidding keeps this frame's result for the
		// next comparison.
		bool skidding = AnyWheelSkidding();
		if (skidding)
		{
			if (!m_skidding)
			{
				m_skidSoundPtr = soundSystem.StartEvent(m_skidSoundGroup, m_skidSoundEvent);
			}
			soundSystem.SetEvent3DAttributes(m_skidSoundPtr, position);
		}
		else if (m_skidding)
		{
			SoundSystem.m_singleton.StopEvent(m_skidSoundPtr);
		}
		m_skidding = skidding;
	}

	/// <summary>
	/// Returns on the first skidding wheel it finds; when there are no wheels at all it returns
	/// false.
	/// </summary>
	private bool AnyWheelSkidding()
	{
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			if (wheelDef.IsSkidding())
			{
				return true;
			}
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			if (wheel.IsSkidding())
			{
				return true;
			}
		}
		foreach (WheelDef wheelDef in m_freeWheels)
		{
			if (wheelDef.IsSkidding())
			{
				return true;
			}
		}
		foreach (Wheel wheel in m_freeWheels2)
		{
			if (wheel.IsSkidding())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Normals are computed for both the intact and the damaged body colliders, so ApplyWind works
	/// with whichever one ApplyDamage has placed in m_colliders[0].
	/// </summary>
	private void CalcColliderNormals()
	{
		CalcColliderNormals(m_colliders[0]);
		CalcColliderNormals((MeshCollider)m_damagedSpriteGO.collider);
	}

	/// <summary>
	/// Replaces the shared mesh's normals with one unit normal per triangle, stored at index i/3 in
	/// triangle order, which is the layout ApplyWind reads. The normal is (p1-p2)×(p1-p3), so its
	/// direction follows the triangle's winding.
	/// </summary>
	private void CalcColliderNormals(MeshCollider collider)
	{
		Mesh colliderMesh = collider.sharedMesh;
		Vector3[] vertices = colliderMesh.vertices;
		int[] triangles = colliderMesh.triangles;
		Vector3[] normals = new Vector3[triangles.Length / 3];
		for (int i = 0; i < triangles.Length; i += 3)
		{
			Vector3 p1 = vertices[triangles[i]];
			Vector3 p2 = vertices[triangles[i + 1]];
			Vector3 p3 = vertices[triangles[i + 2]];
			Vector3 v1 = p1 - p2;
			Vector3 v2 = p1 - p3;
			Vector3 n = Vector3.Cross(v1, v2);
			n.Normalize();
			normals[i / 3] = n;
		}
		colliderMesh.normals = normals;
	}

	/// <summary>
	/// Pushes on each body triangle that faces into the relative airflow along z. The velocity is
	/// read from the controller's vehicle Rigidbody, and the force is applied to this one.
	/// </summary>
	private void ApplyWind()
	{
		Rigidbody vehicleRB = m_gameController.GetVehicleRB();
		// lift is the relative airspeed along z. With wind 5 and velocity.z 15, lift is -10 and
		// liftVec becomes (0,0,-1). A lift of zero skips the work, which avoids normalising a zero
		// vector.
		float lift = m_gameController.GetWindSpeed() - vehicleRB.velocity.z;
		if (lift != 0f)
		{
			Vector3 liftVec = new Vector3(0f, 0f, lift);
			liftVec.Normalize();
			MeshCollider meshCollider = m_colliders[0];
			Transform colliderT = meshCollider.transform;
			Vector3[] vertices = meshCollider.sharedMesh.vertices;
			Vector3[] normals = meshCollider.sharedMesh.normals;
			int[] triangles = meshCollider.sharedMesh.triangles;
			for (int i = 0; i < triangles.Length; i += 3)
			{
				Vector3 normal = normals[i / 3];
				normal = colliderT.TransformDirection(normal);
				// Negating the stored normal means the dot test below picks triangles whose stored
				// normal points against liftVec.
				normal *= -1f;
				if (0f < Vector3.Dot(liftVec, normal))
				{
					Vector3 v1 = colliderT.TransformPoint(vertices[triangles[i]]);
					Vector3 v2 = colliderT.TransformPoint(vertices[triangles[i + 1]]);
					Vector3 v3 = colliderT.TransformPoint(vertices[triangles[i + 2]]);
					// The shoelace formula gives the triangle's area in the XY plane, which is
					// then scaled by m_colliderDepthMultiplier. The force grows with lift squared:
					// lift 10 on a scaled area of 1 gives 1 × 100 × 0.12 = 12 along the negated
					// normal, applied at the triangle's centroid.
					float area = 0.5f * Mathf.Abs(v1.x * (v2.y - v3.y) + v2.x * (v3.y - v1.y) + v3.x * (v1.y - v2.y));
					area *= m_colliderDepthMultiplier;
					Vector3 pos = (v1 + v2 + v3) * 0.333333343f;
					m_rigidbody.AddForceAtPosition(normal * area * lift * lift * 0.12f, pos);
				}
			}
		}
	}

	private void FixedUpdate()
	{
		// The flag is cleared before IsInAir is called below, so in this method only wheel contact
		// decides airborne. OnCollisionStay sets it again after the physics step, and callers
		// later in the frame see that.
		m_touchingSomething = false;
		// Sweeps a sphere of radius 0.4 from the rider's shoulder to the head against every layer
		// except layer 9 (mask 512 inverted); any hit is reported as a head hit. This relies on
		// m_rider, which Awake sets when m_riderGO has a Rider.
		if (m_gameController && m_riderGO && m_riderGO.activeSelf && m_rider.NeedCheckHead())
		{
			m_rider.CalcHeadPos(out var worldHeadPos, out var worldShoulderPos);
			Vector3 dir = worldHeadPos - worldShoulderPos;
			float distance = dir.magnitude;
			dir /= distance;
			int layerMask = 512;
			layerMask = ~layerMask;
			RaycastHit[] hits = Physics.SphereCastAll(worldShoulderPos, 0.4f, dir, distance, layerMask);
			if (0 < hits.Length)
			{
				m_gameController.HitHead();
			}
		}
		bool airborne = IsInAir();
		if (airborne && m_gameController)
		{
			ApplyWind();
		}
		// The rocket force is added on every step. The timer only counts down without unlimited
		// boost; once it reaches zero or below, the state becomes exhausted, emission stops and
		// the rocket sound ends.
		if (m_rocketState == RocketState.RocketsActive)
		{
			m_rigidbody.AddForce(transform.forward * m_rocketForce);
			if (!m_vehicleUpgrades.m_unlimitedBoost)
			{
				m_rocketTimer -= Time.fixedDeltaTime;
				if (0f >= m_rocketTimer)
				{
					m_rocketState = RocketState.RocketsExhausted;
					m_rocketFXEmitter.emit = false;
					SoundSystem.m_singleton.StopEvent(m_rocketSoundPtr);
				}
			}
		}
		// Air control needs both player input and no ground contact. Brake alone gives +x torque
		// and tiltDirection 1, and accelerate alone gives -x torque and -1. Both or neither gives
		// no torque and 0. The torque is m_tiltMultiplier × mass × the upgrade multiplier.
		int tiltDirection = 0;
		if (m_playerAccBrake && airborne)
		{
			if (m_braking && !m_accelerating)
			{
				tiltDirection = 1;
				m_rigidbody.AddTorque(m_tiltMultiplier * m_rigidbody.mass * m_vehicleUpgrades.GetTiltMulitplier(), 0f, 0f);
			}
			if (m_accelerating && !m_braking)
			{
				tiltDirection = -1;
				m_rigidbody.AddTorque(-m_tiltMultiplier * m_rigidbody.mass * m_vehicleUpgrades.GetTiltMulitplier(), 0f, 0f);
			}
		}
		// tiltDirection goes to the rider on every step, and whenever UpdateState returns true the
		// centre of mass is sent to the Rigidbody again.
		if (m_riderGO && m_riderGO.activeSelf && m_rider.UpdateState(tiltDirection))
		{
			SetCentreOfMass(m_centreOfMass);
		}
		// While braking with the anti-endo upgrade, brake torque is cleared whenever
		// ShouldActivateAntiEndo holds and set back to m_brakeTorque otherwise. This overrides
		// what ApplyBrakes set, for this step only.
		if (m_vehicleUpgrades.m_antiEndo && m_braking)
		{
			if (ShouldActivateAntiEndo())
			{
				SetBrakeTorque(0f);
			}
			else
			{
				SetBrakeTorque(m_brakeTorque);
			}
		}
		// In the same way, anti-mono turns the accelerator off while ShouldActivateAntiMono holds
		// and back on otherwise, without changing m_accelerating.
		if (m_vehicleUpgrades.m_antiMono && m_accelerating)
		{
			if (ShouldActivateAntiMono())
			{
				m_engine.SetAccelerator(value: false);
			}
			else
			{
				m_engine.SetAccelerator(value: true);
			}
		}
		foreach (WheelDef wheelDef in m_freeWheels)
		{
			wheelDef.FixedUpdate();
		}
		foreach (Wheel wheel in m_freeWheels2)
		{
			wheel.FixedUpdate();
		}
		// Engine torque is divided by the body's mass before it reaches each drive wheel. WheelDef
		// entries run FixedUpdate before their torque is set, and Wheel entries after. Drive
		// wheels get no FixedUpdate when m_engine is unset.
		if (m_engine)
		{
			float axleTorque = m_engine.GetAxleTorque();
			foreach (WheelDef wheelDef in m_driveWheels)
			{
				wheelDef.FixedUpdate();
				wheelDef.SetAxleTorque(axleTorque / m_rigidbody.mass);
			}
			foreach (Wheel wheel in m_driveWheels2)
			{
				wheel.SetAxleTorque(axleTorque / m_rigidbody.mass);
				wheel.FixedUpdate();
			}
			// Tells the engine whether every drive wheel is off the ground.
			m_engine.SetInAir(AreAllDriveWheelsInAir());
		}
		// Reapplied on every step so the Rigidbody keeps the stored centre of mass.
		SetCentreOfMass(m_centreOfMass);
		m_vehicleParachute.FixedUpdate();
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(rigidbody.transform.TransformPoint(rigidbody.centerOfMass), 0.2f);
	}

	/// <summary>
	/// Classifies a new collision. If every contact involves a wheel, or every contact touches a
	/// MoveableObstacle tag, only the impact sound plays. Otherwise, a RoadVehicle-tagged contact
	/// explodes the vehicle when a controller exists. If not, the largest contact normal ·
	/// relativeVelocity is compared with m_collisionDamageThreshold: with threshold 10, a dot of 12
	/// deals 12 damage, while 8 only plays the sound.
	/// </summary>
	private void OnCollisionEnter(Collision collision)
	{
		if (collision.contacts.GetLength(0) == 0)
		{
			return;
		}
		if (AllWheelContacts(collision.contacts))
		{
			SoundSystem.m_singleton.StartEvent(1, "Ground Impact");
		}
		else if (CollisionNotWithMoveableObstacle(collision.contacts))
		{
			if (CollidedWithRoadVehicle(collision.contacts) && m_gameController)
			{
				m_gameController.ExplodeVehicle(m_damagedExplosionForce, m_rigidbody.position, m_damagedExplosionRadius);
				return;
			}
			// Starting at 0 means that contacts whose dot is negative never count as damage.
			float largestContactDot = 0f;
			foreach (ContactPoint contact in collision.contacts)
			{
				float dot = Vector3.Dot(contact.normal, collision.relativeVelocity);
				if (dot > largestContactDot)
				{
					largestContactDot = dot;
				}
			}
			if (m_collisionDamageThreshold <= largestContactDot)
			{
				ApplyDamage(largestContactDot);
			}
			else
			{
				SoundSystem.m_singleton.StartEvent(1, "Ground Impact");
			}
		}
		else
		{
			SoundSystem.m_singleton.StartEvent(1, "Ground Impact");
		}
	}

	/// <summary>
	/// Any contact during this step marks the vehicle as touching something, which IsInAir checks.
	/// </summary>
	private void OnCollisionStay(Collision collision)
	{
		if (collision.contacts.GetLength(0) != 0)
		{
			m_touchingSomething = true;
		}
	}

	/// <summary>
	/// Three outcomes are possible. At or below zero health, the controller explodes the vehicle.
	/// The first hit that moves health off its starting value swaps to the damaged sprite and
	/// collider. Any other hit, including zero damage, only plays the impact sound. With 14 health
	/// and multiplier 1, a hit of 10 leaves 4 and swaps; 5 more reaches -1 and explodes.
	/// </summary>
	public void ApplyDamage(float damage)
	{
		// The previous value is kept to detect the hit that first moves health off exactly
		// the starting health, m_maxHealth times the upgrade multiplier.
		float health = m_health;
		m_health -= damage;
		if (0f >= m_health)
		{
			if (m_gameController)
			{
				m_gameController.ExplodeVehicle(m_damagedExplosionForce, m_rigidbody.position, m_damagedExplosionRadius);
			}
		}
		else if (health != m_health && m_maxHealth * m_vehicleUpgrades.GetHealthMultiplier() == health)
		{
			m_spriteGO.SetActive(false);
			m_damagedSpriteGO.SetActive(true);
			// The damaged collider takes slot 0 so that ApplyWind uses its shape; its normals were
			// already computed in Reset.
			m_colliders[0] = (MeshCollider)m_damagedSpriteGO.collider;
			SetCentreOfMass(m_centreOfMass);
			if (m_gameController)
			{
				m_gameController.DamageVehicle();
			}
		}
		else
		{
			SoundSystem.m_singleton.StartEvent(1, "Ground Impact");
		}
	}

	public bool IsDamaged()
	{
		// True once health differs from the starting value that Reset assigned, using exact float
		// equality.
		return m_maxHealth * m_vehicleUpgrades.GetHealthMultiplier() != m_health;
	}

	public void SetCentreOfMass(Vector3 centreOfMass)
	{
		m_centreOfMass = centreOfMass;
		m_rigidbody.centerOfMass = centreOfMass;
	}

	/// <summary>
	/// Sets m_vehicleUpgrades, m_engine, m_colliders and the sprite objects, which FixedUpdate and
	/// ApplyDamage read. Health starts at m_maxHealth × the health multiplier. Child objects and
	/// the game controller are found by name, wheels spawn with the tyre friction multiplier, and
	/// optional parts are destroyed when their upgrade is absent. Any missing object is reported
	/// through Debug.LogError.
	/// </summary>
	public void Reset(bool boostAvailable, bool playerAccBrake, VehicleUpgrades vehicleUpgrades, bool soundOn)
	{
		m_playerAccBrake = playerAccBrake;
		m_vehicleUpgrades = vehicleUpgrades;
		m_health = m_maxHealth * vehicleUpgrades.GetHealthMultiplier();
		m_engine = GetComponent<Engine>();
		m_engine.Reset(vehicleUpgrades, soundOn);
		m_spriteGO = Utils.FindChild(gameObject, "Sprite");
		if (null == m_spriteGO)
		{
			Debug.LogError("Failed to find Sprite GameObject");
		}
		m_damagedSpriteGO = Utils.FindChild(gameObject, "DamagedSprite");
		if (null == m_damagedSpriteGO)
		{
			Debug.LogError("Failed to find DamagedSprite GameObject");
		}
		// The damaged sprite starts hidden; ApplyDamage shows it on the first damaging hit.
		m_damagedSpriteGO.SetActive(false);
		float tyreFrictionMultiplier = vehicleUpgrades.GetTyreFrictionMultiplier();
		foreach (WheelDef wheelDef in m_freeWheels)
		{
			wheelDef.Spawn(m_wheelSpinFXThreshold, m_wheelSkidFXThreshold, tyreFrictionMultiplier, 1f, 1f, 1f);
		}
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			wheelDef.Spawn(m_wheelSpinFXThreshold, m_wheelSkidFXThreshold, tyreFrictionMultiplier, 1f, 1f, 1f);
		}
		foreach (Wheel wheel in m_freeWheels2)
		{
			wheel.Spawn(m_wheelSpinFXThreshold, m_wheelSkidFXThreshold, tyreFrictionMultiplier);
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			wheel.Spawn(m_wheelSpinFXThreshold, m_wheelSkidFXThreshold, tyreFrictionMultiplier);
		}
		SetCentreOfMass(m_centreOfMass);
		m_rocketFXLocator = Utils.FindChild(gameObject, "Rocket FX Locator");
		if (m_rocketFXLocator)
		{
			// The rocket effect is created at the locator and parented to it. ActivateRocket,
			// DeactivateRocket and the burn-out in FixedUpdate turn its emitter on and off.
			m_rocketFXInstance = Object.Instantiate(m_rocketFX, m_rocketFXLocator.transform.position, m_rocketFXLocator.transform.rotation) as GameObject;
			if (null == m_rocketFXInstance)
			{
				Debug.LogError("Failed to create rocket fx!");
			}
			m_rocketFXEmitter = m_rocketFXInstance.GetComponent<ParticleEmitter>();
			if (null == m_rocketFXEmitter)
			{
				Debug.LogError("Failed to find rocket fx emitter!");
			}
			m_rocketFXInstance.transform.parent = m_rocketFXLocator.transform;
		}
		else
		{
			Debug.LogError("Missing Rocket FX locator");
		}
		m_explodeFXLocator = Utils.FindChild(gameObject, "Explode FX Locator");
		if (null == m_explodeFXLocator)
		{
			Debug.LogError("Missing Explode FX locator");
		}
		GameObject gameControllerGO = GameObject.Find("Game Controller");
		if (gameControllerGO)
		{
			m_gameController = gameControllerGO.GetComponent<GameController>();
		}
		m_vehicleParachute.Reset(vehicleUpgrades.m_vehicleParachute, m_parachutePrefab, gameObject, m_rigidbody);
		// The burn timer is refilled only here, so a rocket that was deactivated partway through
		// keeps its remaining time until the next Reset.
		if (boostAvailable)
		{
			m_rocketState = RocketState.RocketsAvailable;
			m_rocketTimer = m_rocketDuration;
		}
		else
		{
			m_rocketState = RocketState.NoRockets;
		}
		GameObject rocketGO = Utils.FindChild(gameObject, "Rocket");
		GameObject rocket2GO = Utils.FindChild(gameObject, "Rocket2");
		// When a Rocket2 child exists, unlimited boost keeps Rocket2, destroys Rocket and uses
		// Rocket2 as rocketGO for the collider below; otherwise Rocket2 is destroyed. Without
		// boost, both are destroyed.
		if (boostAvailable)
		{
			if (null != rocket2GO)
			{
				if (m_vehicleUpgrades.m_unlimitedBoost)
				{
					Object.Destroy(rocketGO);
					rocketGO = rocket2GO;
				}
				else
				{
					Object.Destroy(rocket2GO);
				}
			}
		}
		else
		{
			Object.Destroy(rocketGO);
			Object.Destroy(rocket2GO);
		}
		GameObject suspensionGO = Utils.FindChild(gameObject, "JumpSuspension");
		if (!vehicleUpgrades.m_jumpSuspension && null != suspensionGO)
		{
			Object.Destroy(suspensionGO);
		}
		GameObject sponsorLogoGO = Utils.FindChild(gameObject, "SponsorLogo");
		if (!vehicleUpgrades.m_sponsored && null != sponsorLogoGO)
		{
			Object.Destroy(sponsorLogoGO);
		}
		GameObject superChargerGO = Utils.FindChild(gameObject, "Supercharger");
		if (!vehicleUpgrades.m_superCharger && null != superChargerGO)
		{
			Object.Destroy(superChargerGO);
		}
		bool hasSuperCharger = vehicleUpgrades.m_superCharger && null != superChargerGO;
		// One collider slot for the body, one more for the rocket when boost is available, and one
		// more for a present supercharger. Boost plus a supercharger gives 3 slots, in the order
		// body, rocket, supercharger.
		int numColliders = 1;
		if (boostAvailable)
		{
			numColliders++;
		}
		if (hasSuperCharger)
		{
			numColliders++;
		}
		m_colliders = new MeshCollider[numColliders];
		if (null == m_spriteGO.collider)
		{
			Debug.LogError("Failed to find sprite collider!");
		}
		if (null == m_damagedSpriteGO.collider)
		{
			Debug.LogError("Failed to find sprite collider!");
		}
		m_colliders[0] = (MeshCollider)m_spriteGO.collider;
		m_colliderDepthMultiplier = m_vehicleDepth / m_colliderDepth;
		int colArrayIndex = 1;
		if (boostAvailable)
		{
			if (null == rocketGO.collider)
			{
				Debug.LogError("Failed to find rocket collider!");
			}
			m_colliders[colArrayIndex] = (MeshCollider)rocketGO.collider;
			colArrayIndex++;
		}
		if (hasSuperCharger)
		{
			if (null == superChargerGO.collider)
			{
				Debug.LogError("Failed to find Supercharger collider!");
			}
			m_colliders[colArrayIndex] = (MeshCollider)superChargerGO.collider;
		}
		// Normals are computed only after both sprite colliders have been checked, and before
		// ApplyWind can read them.
		CalcColliderNormals();
		if (m_rider)
		{
			m_rider.ResetHead();
		}
	}

	/// <summary>
	/// Returns the internal array itself, so holders also see ApplyDamage replace slot 0 in place.
	/// </summary>
	public Collider[] GetColliders()
	{
		return m_colliders;
	}

	/// <summary>
	/// Returns false as soon as any wheel reports ground. Otherwise it is true unless a collision
	/// contact was recorded since the last FixedUpdate cleared the flag.
	/// </summary>
	public bool IsInAir()
	{
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			if (wheelDef.IsGround())
			{
				return false;
			}
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			if (wheel.IsGround())
			{
				return false;
			}
		}
		foreach (WheelDef wheelDef in m_freeWheels)
		{
			if (wheelDef.IsGround())
			{
				return false;
			}
		}
		foreach (Wheel wheel in m_freeWheels2)
		{
			if (wheel.IsGround())
			{
				return false;
			}
		}
		return !m_touchingSomething;
	}

	/// <summary>
	/// True when no front-flagged wheel is grounded, which includes a vehicle with no front wheels
	/// at all.
	/// </summary>
	public bool AllFrontWheelsOffGround()
	{
		foreach (WheelDef wheelDef in m_freeWheels)
		{
			if (wheelDef.m_frontWheel && wheelDef.IsGround())
			{
				return false;
			}
		}
		foreach (Wheel wheel in m_freeWheels2)
		{
			if (wheel.m_frontWheel && wheel.IsGround())
			{
				return false;
			}
		}
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			if (wheelDef.m_frontWheel && wheelDef.IsGround())
			{
				return false;
			}
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			if (wheel.m_frontWheel && wheel.IsGround())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True when no wheel without the front flag is grounded; it is also true when every wheel is a
	/// front wheel.
	/// </summary>
	public bool AllBackWheelsOffGround()
	{
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			if (!wheelDef.m_frontWheel && wheelDef.IsGround())
			{
				return false;
			}
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			if (!wheel.m_frontWheel && wheel.IsGround())
			{
				return false;
			}
		}
		foreach (WheelDef wheelDef in m_freeWheels)
		{
			if (!wheelDef.m_frontWheel && wheelDef.IsGround())
			{
				return false;
			}
		}
		foreach (Wheel wheel in m_freeWheels2)
		{
			if (!wheel.m_frontWheel && wheel.IsGround())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True only when every contact involves a WheelCollider or a collider tagged Wheel on either
	/// side. An empty list would also give true, but OnCollisionEnter returns before calling this
	/// with no contacts.
	/// </summary>
	private bool AllWheelContacts(ContactPoint[] contactPoints)
	{
		foreach (ContactPoint contactPoint in contactPoints)
		{
			if (typeof(WheelCollider) != contactPoint.thisCollider.GetType() && typeof(WheelCollider) != contactPoint.otherCollider.GetType() && !contactPoint.thisCollider.CompareTag("Wheel") && !contactPoint.otherCollider.CompareTag("Wheel"))
			{
				return false;
			}
		}
		return true;
	}

	private bool CollidedWithRoadVehicle(ContactPoint[] contactPoints)
	{
		foreach (ContactPoint contactPoint in contactPoints)
		{
			if (contactPoint.thisCollider.CompareTag("RoadVehicle") || contactPoint.otherCollider.CompareTag("RoadVehicle"))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when at least one contact has no MoveableObstacle tag on either collider; false only
	/// when every contact touches such a collider.
	/// </summary>
	private bool CollisionNotWithMoveableObstacle(ContactPoint[] contactPoints)
	{
		foreach (ContactPoint contactPoint in contactPoints)
		{
			if (!contactPoint.thisCollider.CompareTag("MoveableObstacle") && !contactPoint.otherCollider.CompareTag("MoveableObstacle"))
			{
				return true;
			}
		}
		return false;
	}

	public GameObject GetDebrisPrefab()
	{
		return m_debrisPrefab;
	}

	public GameObject GetDamageDebrisPrefab()
	{
		return m_damageDebrisPrefab;
	}

	public void ApplyAccelerator()
	{
		m_accelerating = true;
		m_engine.SetAccelerator(value: true);
	}

	public void ReleaseAccelerator()
	{
		m_accelerating = false;
		m_engine.SetAccelerator(value: false);
	}

	public bool IsAccelerating()
	{
		return m_accelerating;
	}

	public bool IsBraking()
	{
		return m_braking;
	}

	/// <summary>
	/// Braking cancels acceleration first, then puts full brake torque on every wheel and passes
	/// the brake on to an attached trailer. The anti-endo step in FixedUpdate may set the torque to
	/// zero afterwards.
	/// </summary>
	public void ApplyBrakes()
	{
		m_braking = true;
		ReleaseAccelerator();
		SetBrakeTorque(m_brakeTorque);
		if (m_trailer)
		{
			m_trailer.ApplyBrakes();
		}
	}

	public void ReleaseBrakes()
	{
		m_braking = false;
		SetBrakeTorque(0f);
		if (m_trailer)
		{
			m_trailer.ReleaseBrakes();
		}
	}

	public bool IsRocketAvailable()
	{
		return m_rocketState == RocketState.RocketsAvailable || RocketState.RocketsActive == m_rocketState;
	}

	public bool IsRocketActive()
	{
		return RocketState.RocketsActive == m_rocketState;
	}

	/// <summary>
	/// Logs an error when called outside RocketsAvailable, but still switches to RocketsActive and
	/// starts the effect and the sound.
	/// </summary>
	public void ActivateRocket()
	{
		if (m_rocketState != RocketState.RocketsAvailable)
		{
			Debug.LogError("ActiveRocket called when rockets not available!");
		}
		m_rocketState = RocketState.RocketsActive;
		m_rocketFXEmitter.emit = true;
		SoundSystem soundSystem = SoundSystem.m_singleton;
		m_rocketSoundPtr = soundSystem.StartEvent(m_rocketSoundGroup, m_rocketSoundEvent);
		soundSystem.SetEvent3DAttributes(m_rocketSoundPtr, m_transform.position);
	}

	/// <summary>
	/// Only an active rocket goes back to available. The timer is left unchanged, so the next
	/// activation continues from the remaining time.
	/// </summary>
	public void DeactivateRocket()
	{
		if (m_rocketState == RocketState.RocketsActive)
		{
			m_rocketState = RocketState.RocketsAvailable;
			m_rocketFXEmitter.emit = false;
			SoundSystem.m_singleton.StopEvent(m_rocketSoundPtr);
		}
	}

	/// <summary>
	/// Averages RPM over every drive wheel of both kinds: two wheels at 300 and 500 give 400. With
	/// no drive wheels the float division is 0/0, which gives NaN.
	/// </summary>
	public float GetDriveWheelRPM()
	{
		float rpm = 0f;
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			rpm += wheelDef.GetRPM();
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			rpm += wheel.GetRPM();
		}
		return rpm / (m_driveWheels.Length + m_driveWheels2.Length);
	}

	/// <summary>
	/// Uses the first WheelDef drive wheel when there is one, otherwise the first Wheel drive
	/// wheel.
	/// </summary>
	public float GetDriveWheelRadius()
	{
		if (0 < m_driveWheels.Length)
		{
			return m_driveWheels[0].GetRadius();
		}
		return m_driveWheels2[0].GetRadius();
	}

	/// <summary>
	/// LateUpdate uses this for the ground contact sound parameter; unlike IsInAir, it ignores
	/// collisions that are not with wheels.
	/// </summary>
	public bool AnyWheelGrounded()
	{
		foreach (WheelDef wheelDef in m_freeWheels)
		{
			if (wheelDef.IsGround())
			{
				return true;
			}
		}
		foreach (Wheel wheel in m_freeWheels2)
		{
			if (wheel.IsGround())
			{
				return true;
			}
		}
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			if (wheelDef.IsGround())
			{
				return true;
			}
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			if (wheel.IsGround())
			{
				return true;
			}
		}
		return false;
	}

	public bool AreAllDriveWheelsInAir()
	{
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			if (wheelDef.IsGround())
			{
				return false;
			}
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			if (wheel.IsGround())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// With no drive wheels this returns true, and so does AreAllDriveWheelsInAir.
	/// </summary>
	public bool AreAllDriveWheelsGrounded()
	{
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			if (!wheelDef.IsGround())
			{
				return false;
			}
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			if (!wheel.IsGround())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Hides the rider and reapplies the centre of mass, stops the engine, then brakes; ApplyBrakes
	/// also releases the accelerator.
	/// </summary>
	public void Eject()
	{
		DisableRider();
		StopEngine();
		ApplyBrakes();
	}

	public void SetTrailer(Car trailer)
	{
		m_trailer = trailer;
	}

	private void SetBrakeTorque(float brakeTorque)
	{
		foreach (WheelDef wheelDef in m_freeWheels)
		{
			wheelDef.SetBrakeTorque(brakeTorque);
		}
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			wheelDef.SetBrakeTorque(brakeTorque);
		}
		foreach (Wheel wheel in m_freeWheels2)
		{
			wheel.SetBrakeTorque(brakeTorque);
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			wheel.SetBrakeTorque(brakeTorque);
		}
	}

	public Transform GetExplodeFXLocator()
	{
		return m_explodeFXLocator.transform;
	}

	/// <summary>
	/// Takes the first front-flagged wheel that reports a contact normal, searching WheelDef free,
	/// WheelDef drive, Wheel free and then Wheel drive. If none reports one, the normal is zero and
	/// the result is false.
	/// </summary>
	private bool GetFrontWheelContactNormal(out Vector3 normal)
	{
		foreach (WheelDef wheelDef in m_freeWheels)
		{
			if (wheelDef.m_frontWheel && wheelDef.GetContactNormal(out normal))
			{
				return true;
			}
		}
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			if (wheelDef.m_frontWheel && wheelDef.GetContactNormal(out normal))
			{
				return true;
			}
		}
		foreach (Wheel wheel in m_freeWheels2)
		{
			if (wheel.m_frontWheel && wheel.GetContactNormal(out normal))
			{
				return true;
			}
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			if (wheel.m_frontWheel && wheel.GetContactNormal(out normal))
			{
				return true;
			}
		}
		normal = Vector3.zero;
		return false;
	}

	private bool GetRearWheelContactNormal(out Vector3 normal)
	{
		foreach (WheelDef wheelDef in m_freeWheels)
		{
			if (!wheelDef.m_frontWheel && wheelDef.GetContactNormal(out normal))
			{
				return true;
			}
		}
		foreach (WheelDef wheelDef in m_driveWheels)
		{
			if (!wheelDef.m_frontWheel && wheelDef.GetContactNormal(out normal))
			{
				return true;
			}
		}
		foreach (Wheel wheel in m_freeWheels2)
		{
			if (!wheel.m_frontWheel && wheel.GetContactNormal(out normal))
			{
				return true;
			}
		}
		foreach (Wheel wheel in m_driveWheels2)
		{
			if (!wheel.m_frontWheel && wheel.GetContactNormal(out normal))
			{
				return true;
			}
		}
		normal = Vector3.zero;
		return false;
	}

	/// <summary>
	/// True only when no front wheel is grounded, a rear wheel has a contact normal, that normal
	/// has no backward component along the vehicle's forward, and it tilts from the vehicle's up by
	/// at least m_antiMonoAngle. At 20 degrees, an up-dot of 0.9 (about 26 degrees off) passes,
	/// while 0.97 (about 14 degrees off) does not.
	/// </summary>
	private bool ShouldActivateAntiMono()
	{
		if (!AllFrontWheelsOffGround())
		{
			return false;
		}
		if (!GetRearWheelContactNormal(out var normal))
		{
			return false;
		}
		if (0f > Vector3.Dot(normal, m_rigidbody.transform.forward))
		{
			return false;
		}
		float normalUpDot = Vector3.Dot(normal, m_rigidbody.transform.up);
		return m_antiMonoDot >= normalUpDot;
	}

	/// <summary>
	/// Requires accelerating, as FixedUpdate does; FixedUpdate also needs the anti-mono upgrade
	/// before it cuts the accelerator.
	/// </summary>
	public bool IsAntiMonoActive()
	{
		return m_accelerating && ShouldActivateAntiMono();
	}

	/// <summary>
	/// The front-wheel counterpart of ShouldActivateAntiMono. It needs no grounded rear wheel, a
	/// front contact normal with no component along the vehicle's forward, and a tilt from up of at
	/// least m_antiEndoAngle.
	/// </summary>
	private bool ShouldActivateAntiEndo()
	{
		if (!AllBackWheelsOffGround())
		{
			return false;
		}
		if (!GetFrontWheelContactNormal(out var normal))
		{
			return false;
		}
		if (0f > Vector3.Dot(normal, m_rigidbody.transform.forward * -1f))
		{
			return false;
		}
		float normalUpDot = Vector3.Dot(normal, m_rigidbody.transform.up);
		return m_antiEndoDot >= normalUpDot;
	}

	public bool IsAntiEndoActive()
	{
		return m_braking && ShouldActivateAntiEndo();
	}

	private void DisableRider()
	{
		if (m_riderGO)
		{
			m_riderGO.SetActive(false);
			SetCentreOfMass(m_centreOfMass);
		}
	}

	public bool IsParachuteAvailable()
	{
		return m_vehicleParachute.IsParachuteAvailable();
	}

	public bool HasParachuteBeenActive()
	{
		return m_vehicleParachute.HasParachuteBeenActive();
	}

	public void ActivateParachute()
	{
		m_vehicleParachute.ActivateParachute();
	}

	public void StartEngine()
	{
		m_engine.StartEngine();
	}

	public void StopEngine()
	{
		m_engine.StopEngine();
	}

	/// <summary>
	/// Seconds left in the burn. Under unlimited boost this stays at m_rocketDuration, because the
	/// timer never counts down.
	/// </summary>
	public float GetRocketTimeLeft()
	{
		return m_rocketTimer;
	}
}
