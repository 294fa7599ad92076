using UnityEngine;

public class DragVehicle : MonoBehaviour
{
	/// <summary>
	/// Rocket lifecycle. Reset picks NoRockets or RocketsAvailable. DeactivateRocket goes from
	/// Active back to Available. Running out of timer moves to RocketsExhausted, which only another
	/// Reset leaves.
	/// </summary>
	private enum RocketState
	{
		NoRockets, 
		RocketsAvailable, 
		RocketsActive, 
		RocketsExhausted
	}

	/// <summary>
	/// Local-space centre of mass. It is pushed into the rigidbody at the end of every fixed step,
	/// so changes here take effect within one step.
	/// </summary>
	public Vector3 m_centreOfMass;

	public float m_vehicleDepth = 2.5f;

	public GameObject m_debrisPrefab;

	public GameObject m_damageDebrisPrefab;

	public GameObject m_parachutePrefab;

	public float m_brakeTorque = 375f;

	public float m_rocketForce;

	public float m_rocketDuration = 2.5f;

	public GameObject m_riderGO;

	public GameObject m_rocketFX;

	public WheelDef[] m_freeWheels;

	public WheelDef[] m_driveWheels;

	/// <summary>
	/// Two wheel representations live side by side. Every per-wheel loop in this class visits both
	/// the WheelDef arrays and these Wheel arrays.
	/// </summary>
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

	private bool m_touchingSomething;

	private float m_health;

	private GameObject m_spriteGO;

	private GameObject m_damagedSpriteGO;

	private bool m_playerAccBrake;

	private Engine m_engine;

	private GameController m_gameController;

	private MeshCollider[] m_colliders;

	/// <summary>
	/// Assumed thickness of the collider meshes. Wind force scales their x–y area up by
	/// m_vehicleDepth divided by this value.
	/// </summary>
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

	private float m_antiMonoDot;

	public float m_antiMonoAngle = 20f;

	private float m_antiEndoDot;

	public float m_antiEndoAngle = 20f;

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

	private void Awake()
	{
		m_transform = base.transform;
		m_rigidbody = base.rigidbody;
		// Degrees to radians, then cosine. At the default 20° this gives about 0.940. The
		// anti-wheelie and anti-nose-dive checks fire when the contact-normal·up dot is at or
		// below this, meaning a tilt beyond the angle.
		m_antiMonoDot = Mathf.Cos(0.0174532924f * m_antiMonoAngle);
		m_antiEndoDot = Mathf.Cos(0.0174532924f * m_antiEndoAngle);
		if ((bool)(Object)m_riderGO)
		{
			m_rider = m_riderGO.GetComponent<Rider>();
			if ((Object)null == (Object)m_rider)
			{
				Debug.LogError("Missing Rider component!");
			}
		}
		// The road sound starts here and runs for the object's life. OnDestroy stops it
		// unconditionally. SoundSystem.m_singleton must already exist when Awake runs.
		SoundSystem singleton = SoundSystem.m_singleton;
		m_roadSoundPtr = singleton.StartEvent(m_roadSoundGroup, m_roadSoundEvent);
		singleton.SetEvent3DAttributes(m_roadSoundPtr, m_transform.position);
		m_speedParameter = singleton.GetEventParameter(m_roadSoundPtr, "Speed");
		m_groundContactParameter = singleton.GetEventParameter(m_roadSoundPtr, "ground contact");
	}

	/// <summary>
	/// Rocket and skid events are stopped only if they are currently playing. This matches the
	/// states in which they were started.
	/// </summary>
	private void OnDestroy()
	{
		m_vehicleParachute.Destroy();
		m_vehicleParachute = null;
		m_colliders = null;
		Object.Destroy(m_rocketFXInstance);
		m_rocketFXInstance = null;
		WheelDef[] freeWheels = m_freeWheels;
		foreach (WheelDef wheelDef in freeWheels)
		{
			wheelDef.Destroy();
		}
		freeWheels = m_driveWheels;
		foreach (WheelDef wheelDef2 in freeWheels)
		{
			wheelDef2.Destroy();
		}
		Wheel[] freeWheels2 = m_freeWheels2;
		foreach (Wheel wheel in freeWheels2)
		{
			wheel.Destroy();
		}
		freeWheels2 = m_driveWheels2;
		foreach (Wheel wheel2 in freeWheels2)
		{
			wheel2.Destroy();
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
		WheelDef[] freeWheels = m_freeWheels;
		foreach (WheelDef wheelDef in freeWheels)
		{
			wheelDef.Update();
		}
		freeWheels = m_driveWheels;
		foreach (WheelDef wheelDef2 in freeWheels)
		{
			wheelDef2.Update();
		}
		Wheel[] freeWheels2 = m_freeWheels2;
		foreach (Wheel wheel in freeWheels2)
		{
			wheel.Update();
		}
		freeWheels2 = m_driveWheels2;
		foreach (Wheel wheel2 in freeWheels2)
		{
			wheel2.Update();
		}
	}

	private void LateUpdate()
	{
		SoundSystem singleton = SoundSystem.m_singleton;
		float num = m_rigidbody.velocity.magnitude;
		// Speed is scaled to 0..1 for the sound parameter and reaches 1 at about 55.6 m/s. For
		// example, 27.8 m/s gives 0.5.
		num = Mathf.Min(0.018f * num, 1f);
		singleton.SetEventParameterValue(m_speedParameter, num);
		singleton.SetEventParameterValue(m_groundContactParameter, AnyWheelGrounded() ? 1f : 0f);
		Vector3 position = m_transform.position;
		singleton.SetEvent3DAttributes(m_roadSoundPtr, position);
		if (m_rocketState == RocketState.RocketsActive)
		{
			singleton.SetEvent3DAttributes(m_rocketSoundPtr, position);
		}
		// The skid event starts only on the transition into skidding and stops on the transition
		// out. This keeps exactly one event alive while any wheel skids.
		bool flag = AnyWheelSkidding();
		if (flag)
		{
			if (!m_skidding)
			{
				m_skidSoundPtr = singleton.StartEvent(m_skidSoundGroup, m_skidSoundEvent);
			}
			singleton.SetEvent3DAttributes(m_skidSoundPtr, position);
		}
		else if (m_skidding)
		{
			SoundSystem.m_singleton.StopEvent(m_skidSoundPtr);
		}
		m_skidding = flag;
	}

	private bool AnyWheelSkidding()
	{
		WheelDef[] driveWheels = m_driveWheels;
		foreach (WheelDef wheelDef in driveWheels)
		{
			if (wheelDef.IsSkidding())
			{
				return true;
			}
		}
		Wheel[] driveWheels2 = m_driveWheels2;
		foreach (Wheel wheel in driveWheels2)
		{
			if (wheel.IsSkidding())
			{
				return true;
			}
		}
		driveWheels = m_freeWheels;
		foreach (WheelDef wheelDef2 in driveWheels)
		{
			if (wheelDef2.IsSkidding())
			{
				return true;
			}
		}
		driveWheels2 = m_freeWheels2;
		foreach (Wheel wheel2 in driveWheels2)
		{
			if (wheel2.IsSkidding())
			{
				return true;
			}
		}
		return false;
	}

	private void CalcColliderNormals()
	{
		CalcColliderNormals(m_colliders[0]);
		CalcColliderNormals((MeshCollider)(object)m_damagedSpriteGO.collider);
	}

	private void CalcColliderNormals(MeshCollider collider)
	{
		Mesh sharedMesh = collider.sharedMesh;
		Vector3[] vertices = sharedMesh.vertices;
		int[] triangles = sharedMesh.triangles;
		// One normal per triangle, not per vertex. ApplyWind reads this array by triangle index
		// i/3.
		Vector3[] array = new Vector3[triangles.Length / 3];
		for (int i = 0; i < triangles.Length; i += 3)
		{
			Vector3 vector = vertices[triangles[i]];
			Vector3 lhs = vertices[triangles[i + 1]];
			Vector3 rhs = vertices[triangles[i + 2]];
			Vector3 lhs2 = vector - lhs;
			Vector3 rhs2 = vector - rhs;
			// The direction follows the triangle's winding. ApplyWind negates it before use.
			Vector3 vector2 = Vector3.Cross(lhs2, rhs2);
			vector2.Normalize();
			array[i / 3] = vector2;
		}
		sharedMesh.normals = array;
	}

	private void ApplyWind()
	{
		Rigidbody vehicleRB = m_gameController.GetVehicleRB();
		// Relative wind along z only: wind speed minus the controlled vehicle's z velocity. When
		// it is zero, no force is applied.
		float num = m_gameController.GetWindSpeed() - vehicleRB.velocity.z;
		if (!(num == 0f))
		{
			Vector3 vector = new Vector3(0f, 0f, num);
			vector.Normalize();
			MeshCollider meshCollider = m_colliders[0];
			Transform transform = ((Component)meshCollider).transform;
			Vector3[] vertices = meshCollider.sharedMesh.vertices;
			Vector3[] normals = meshCollider.sharedMesh.normals;
			int[] triangles = meshCollider.sharedMesh.triangles;
			for (int i = 0; i < triangles.Length; i += 3)
			{
				Vector3 vector2 = normals[i / 3];
				vector2 = transform.TransformDirection(vector2);
				// The negated normal is dotted with the wind direction. Only faces turned into the
				// oncoming air pass, and they are pushed along the negated normal.
				vector2 *= -1f;
				if (0f < Vector3.Dot(vector, vector2))
				{
					Vector3 vector3 = transform.TransformPoint(vertices[triangles[i]]);
					Vector3 vector4 = transform.TransformPoint(vertices[triangles[i + 1]]);
					Vector3 vector5 = transform.TransformPoint(vertices[triangles[i + 2]]);
					// Triangle area projected onto the x–y plane (shoelace formula); z is ignored.
					// Because of this, the thin collider is scaled by the depth multiplier.
					float d = 0.5f * Mathf.Abs(vector3.x * (vector4.y - vector5.y) + vector4.x * (vector5.y - vector3.y) + vector5.x * (vector3.y - vector4.y));
					d *= m_colliderDepthMultiplier;
					Vector3 vector6 = (vector3 + vector4 + vector5) * 0.333333343f;
					// Drag grows with the square of relative speed. For example, an area of 1 ×
					// 12.5 depth multiplier at a relative speed of 10 gives 1 × 12.5 × 100 × 0.12
					// = 150 N, applied at the centroid.
					m_rigidbody.AddForceAtPosition(vector2 * d * num * num * 0.12f, vector6);
				}
			}
		}
	}

	private void FixedUpdate()
	{
		// Cleared every fixed step. OnCollisionStay sets it again while any contact persists, and
		// IsInAir reads it.
		m_touchingSomething = false;
		if ((bool)(Object)m_gameController && (bool)(Object)m_riderGO && m_riderGO.activeSelf && m_rider.NeedCheckHead())
		{
			m_rider.CalcHeadPos(out var worldHeadPos, out var worldShoulderPos);
			Vector3 vector = worldHeadPos - worldShoulderPos;
			float magnitude = vector.magnitude;
			// Assumes head and shoulder positions differ. A zero length would divide by zero.
			vector /= magnitude;
			// 512 is bit 9. Inverting it makes the cast test every layer except layer 9.
			int layerMask = 512;
			layerMask = ~layerMask;
			// A 0.4-radius sphere is swept from shoulder to head. Any hit at all counts as a head
			// strike.
			RaycastHit[] array = Physics.SphereCastAll(worldShoulderPos, 0.4f, vector, magnitude, layerMask);
			if (0 < array.Length)
			{
				m_gameController.HitHead();
			}
		}
		bool flag = IsInAir();
		if (flag && (bool)(Object)m_gameController)
		{
			ApplyWind();
		}
		if (m_rocketState == RocketState.RocketsActive)
		{
			// Thrust is applied along the vehicle's forward axis every fixed step while active.
			m_rigidbody.AddForce(base.transform.forward * m_rocketForce);
			if (!m_vehicleUpgrades.m_unlimitedBoost)
			{
				// With unlimited boost the timer never runs down. Because DeactivateRocket leaves
				// the timer untouched, remaining time carries over between activations.
				m_rocketTimer -= Time.fixedDeltaTime;
				if (0f >= m_rocketTimer)
				{
					m_rocketState = RocketState.RocketsExhausted;
					m_rocketFXEmitter.emit = false;
					SoundSystem.m_singleton.StopEvent(m_rocketSoundPtr);
				}
			}
		}
		// Tilt direction passed to the rider: 1 when only braking, -1 when only accelerating, 0
		// when both or neither are held or the vehicle is not airborne.
		int num = 0;
		if (m_playerAccBrake && flag)
		{
			if (m_braking && !m_accelerating)
			{
				num = 1;
				// Torque is scaled by mass, so the angular response does not depend on vehicle
				// mass. For example, 2 × 500 kg × 1 gives 1000.
				m_rigidbody.AddTorque(m_tiltMultiplier * m_rigidbody.mass * m_vehicleUpgrades.GetTiltMulitplier(), 0f, 0f);
			}
			if (m_accelerating && !m_braking)
			{
				num = -1;
				m_rigidbody.AddTorque((0f - m_tiltMultiplier) * m_rigidbody.mass * m_vehicleUpgrades.GetTiltMulitplier(), 0f, 0f);
			}
		}
		if ((bool)(Object)m_riderGO && m_riderGO.activeSelf && m_rider.UpdateState(num))
		{
			// Re-applied after a rider state change, because body changes can make the physics
			// engine recompute the centre of mass.
			SetCentreOfMass(m_centreOfMass);
		}
		if (m_vehicleUpgrades.m_antiEndo && m_braking)
		{
			// Brake torque is dropped to zero while a nose-dive is detected and restored to full
			// otherwise. This only happens while braking.
			if (ShouldActivateAntiEndo())
			{
				SetBrakeTorque(0f);
			}
			else
			{
				SetBrakeTorque(m_brakeTorque);
			}
		}
		if (m_vehicleUpgrades.m_antiMono && m_accelerating)
		{
			// Only the engine throttle is cut. m_accelerating stays true so the throttle comes
			// back once the wheelie ends.
			if (ShouldActivateAntiMono())
			{
				m_engine.SetAccelerator(value: false);
			}
			else
			{
				m_engine.SetAccelerator(value: true);
			}
		}
		WheelDef[] freeWheels = m_freeWheels;
		foreach (WheelDef wheelDef in freeWheels)
		{
			wheelDef.FixedUpdate();
		}
		Wheel[] freeWheels2 = m_freeWheels2;
		foreach (Wheel wheel in freeWheels2)
		{
			wheel.FixedUpdate();
		}
		// Drive wheels get no FixedUpdate or torque at all when there is no Engine component.
		if ((bool)(Object)m_engine)
		{
			float axleTorque = m_engine.GetAxleTorque();
			freeWheels = m_driveWheels;
			foreach (WheelDef wheelDef2 in freeWheels)
			{
				wheelDef2.FixedUpdate();
				// Axle torque is divided by mass before being handed to each drive wheel.
				wheelDef2.SetAxleTorque(axleTorque / m_rigidbody.mass);
			}
			freeWheels2 = m_driveWheels2;
			foreach (Wheel wheel2 in freeWheels2)
			{
				wheel2.SetAxleTorque(axleTorque / m_rigidbody.mass);
				wheel2.FixedUpdate();
			}
			m_engine.SetInAir(AreAllDriveWheelsInAir());
		}
		SetCentreOfMass(m_centreOfMass);
		m_vehicleParachute.FixedUpdate();
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(((Component)base.rigidbody).transform.TransformPoint(base.rigidbody.centerOfMass), 0.2f);
	}

	private void OnCollisionEnter(Collision collision)
	{
		// A collision without contacts is ignored.
		if (collision.contacts.GetLength(0) == 0)
		{
			return;
		}
		// Touchdowns where every contact involves a wheel only play a sound and never cause
		// damage.
		if (AllWheelContacts(collision.contacts))
		{
			SoundSystem.m_singleton.StartEvent(1, "Ground Impact");
		}
		else if (CollisionNotWithMoveableObstacle(collision.contacts))
		{
			// Any contact with a road vehicle explodes the vehicle outright, whatever its speed or
			// health.
			if (CollidedWithRoadVehicle(collision.contacts) && (bool)(Object)m_gameController)
			{
				m_gameController.ExplodeVehicle(m_damagedExplosionForce, m_rigidbody.position, m_damagedExplosionRadius);
				return;
			}
			// Impact strength is the largest normal component of relative velocity over all
			// contacts. It starts at 0, so separating contacts never count. For example, 12
			// against a threshold of 10 deals 12 damage.
			float num = 0f;
			ContactPoint[] contacts = collision.contacts;
			foreach (ContactPoint contactPoint in contacts)
			{
				float num2 = Vector3.Dot(contactPoint.normal, collision.relativeVelocity);
				if (num2 > num)
				{
					num = num2;
				}
			}
			if (m_collisionDamageThreshold <= num)
			{
				ApplyDamage(num);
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

	private void OnCollisionStay(Collision collision)
	{
		if (collision.contacts.GetLength(0) != 0)
		{
			m_touchingSomething = true;
		}
	}

	public void ApplyDamage(float damage)
	{
		// The previous value is kept to detect the hit that first moves health off exactly
		// the starting health, m_maxHealth times the upgrade multiplier.
		float health = m_health;
		m_health -= damage;
		if (0f >= m_health)
		{
			if ((bool)(Object)m_gameController)
			{
				m_gameController.ExplodeVehicle(m_damagedExplosionForce, m_rigidbody.position, m_damagedExplosionRadius);
			}
		}
		else if (health != m_health && m_maxHealth * m_vehicleUpgrades.GetHealthMultiplier() == health)
		{
			m_spriteGO.SetActive(false);
			m_damagedSpriteGO.SetActive(true);
			// Slot 0 is swapped so that wind uses the damaged shape. Reset already computed that
			// mesh's normals.
			m_colliders[0] = (MeshCollider)(object)m_damagedSpriteGO.collider;
			// Re-applied because the active collider set just changed.
			SetCentreOfMass(m_centreOfMass);
			if ((bool)(Object)m_gameController)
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
		return m_maxHealth != m_health;
	}

	public void SetCentreOfMass(Vector3 centreOfMass)
	{
		m_centreOfMass = centreOfMass;
		m_rigidbody.centerOfMass = centreOfMass;
	}

	public void Reset(bool boostAvailable, bool playerAccBrake, VehicleUpgrades vehicleUpgrades, bool soundOn)
	{
		m_playerAccBrake = playerAccBrake;
		m_vehicleUpgrades = vehicleUpgrades;
		// Must run before the first FixedUpdate, which dereferences m_vehicleUpgrades, m_engine,
		// m_colliders and the rocket emitter.
		m_health = m_maxHealth * vehicleUpgrades.GetHealthMultiplier();
		m_engine = GetComponent<Engine>();
		m_engine.Reset(vehicleUpgrades, soundOn);
		m_spriteGO = Utils.FindChild(base.gameObject, "Sprite");
		if ((Object)null == (Object)m_spriteGO)
		{
			Debug.LogError("Failed to find Sprite GameObject");
		}
		m_damagedSpriteGO = Utils.FindChild(base.gameObject, "DamagedSprite");
		if ((Object)null == (Object)m_damagedSpriteGO)
		{
			Debug.LogError("Failed to find DamagedSprite GameObject");
		}
		// The damaged sprite stays hidden until the first non-fatal damage.
		m_damagedSpriteGO.SetActive(false);
		float tyreFrictionMultiplier = vehicleUpgrades.GetTyreFrictionMultiplier();
		WheelDef[] freeWheels = m_freeWheels;
		foreach (WheelDef wheelDef in freeWheels)
		{
			wheelDef.Spawn(m_wheelSpinFXThreshold, m_wheelSkidFXThreshold, tyreFrictionMultiplier, 1f, 1f, 1f);
		}
		freeWheels = m_driveWheels;
		foreach (WheelDef wheelDef2 in freeWheels)
		{
			wheelDef2.Spawn(m_wheelSpinFXThreshold, m_wheelSkidFXThreshold, tyreFrictionMultiplier, 1f, 1f, 1f);
		}
		Wheel[] freeWheels2 = m_freeWheels2;
		foreach (Wheel wheel in freeWheels2)
		{
			wheel.Spawn(m_wheelSpinFXThreshold, m_wheelSkidFXThreshold, tyreFrictionMultiplier);
		}
		freeWheels2 = m_driveWheels2;
		foreach (Wheel wheel2 in freeWheels2)
		{
			wheel2.Spawn(m_wheelSpinFXThreshold, m_wheelSkidFXThreshold, tyreFrictionMultiplier);
		}
		SetCentreOfMass(m_centreOfMass);
		m_rocketFXLocator = Utils.FindChild(base.gameObject, "Rocket FX Locator");
		if ((bool)(Object)m_rocketFXLocator)
		{
			m_rocketFXInstance = Object.Instantiate(m_rocketFX, m_rocketFXLocator.transform.position, m_rocketFXLocator.transform.rotation) as GameObject;
			if ((Object)null == (Object)m_rocketFXInstance)
			{
				Debug.LogError("Failed to create rocket fx!");
			}
			m_rocketFXEmitter = m_rocketFXInstance.GetComponent<ParticleEmitter>();
			if ((Object)null == (Object)m_rocketFXEmitter)
			{
				Debug.LogError("Failed to find rocket fx emitter!");
			}
			m_rocketFXInstance.transform.parent = m_rocketFXLocator.transform;
		}
		else
		{
			Debug.LogError("Missing Rocket FX locator");
		}
		m_explodeFXLocator = Utils.FindChild(base.gameObject, "Explode FX Locator");
		if ((Object)null == (Object)m_explodeFXLocator)
		{
			Debug.LogError("Missing Explode FX locator");
		}
		GameObject gameObject = GameObject.Find("Game Controller");
		if ((bool)(Object)gameObject)
		{
			m_gameController = gameObject.GetComponent<GameController>();
		}
		m_vehicleParachute.Reset(vehicleUpgrades.m_vehicleParachute, m_parachutePrefab, base.gameObject, m_rigidbody);
		if (boostAvailable)
		{
			m_rocketState = RocketState.RocketsAvailable;
			// The timer is refilled only when boost is available.
			m_rocketTimer = m_rocketDuration;
		}
		else
		{
			m_rocketState = RocketState.NoRockets;
		}
		GameObject gameObject2 = Utils.FindChild(base.gameObject, "Rocket");
		GameObject gameObject3 = Utils.FindChild(base.gameObject, "Rocket2");
		if (boostAvailable)
		{
			if ((Object)null != (Object)gameObject3)
			{
				// With unlimited boost, the Rocket2 model replaces Rocket and supplies the rocket
				// collider. Otherwise Rocket2 is removed.
				if (m_vehicleUpgrades.m_unlimitedBoost)
				{
					Object.Destroy(gameObject2);
					gameObject2 = gameObject3;
				}
				else
				{
					Object.Destroy(gameObject3);
				}
			}
		}
		else
		{
			Object.Destroy(gameObject2);
			Object.Destroy(gameObject3);
		}
		GameObject gameObject4 = Utils.FindChild(base.gameObject, "JumpSuspension");
		if (!vehicleUpgrades.m_jumpSuspension && (Object)null != (Object)gameObject4)
		{
			Object.Destroy(gameObject4);
		}
		GameObject gameObject5 = Utils.FindChild(base.gameObject, "SponsorLogo");
		if (!vehicleUpgrades.m_sponsored && (Object)null != (Object)gameObject5)
		{
			Object.Destroy(gameObject5);
		}
		GameObject gameObject6 = Utils.FindChild(base.gameObject, "Supercharger");
		if (!vehicleUpgrades.m_superCharger && (Object)null != (Object)gameObject6)
		{
			Object.Destroy(gameObject6);
		}
		// True only when the upgrade is owned and the Supercharger child exists. This decides
		// whether it gets a collider slot.
		bool flag = vehicleUpgrades.m_superCharger && (Object)null != (Object)gameObject6;
		int num = 1;
		if (boostAvailable)
		{
			num++;
		}
		if (flag)
		{
			num++;
		}
		// Layout: 0 is the body, then the rocket if boost is available, then the supercharger. For
		// example, boost plus supercharger gives 3 slots.
		m_colliders = new MeshCollider[num];
		if ((Object)null == (Object)m_spriteGO.collider)
		{
			Debug.LogError("Failed to find sprite collider!");
		}
		if ((Object)null == (Object)m_damagedSpriteGO.collider)
		{
			Debug.LogError("Failed to find sprite collider!");
		}
		m_colliders[0] = (MeshCollider)(object)m_spriteGO.collider;
		// With the defaults, 2.5 / 0.2 = 12.5.
		m_colliderDepthMultiplier = m_vehicleDepth / m_colliderDepth;
		int num2 = 1;
		if (boostAvailable)
		{
			if ((Object)null == (Object)gameObject2.collider)
			{
				Debug.LogError("Failed to find rocket collider!");
			}
			m_colliders[num2] = (MeshCollider)(object)gameObject2.collider;
			num2++;
		}
		if (flag)
		{
			if ((Object)null == (Object)gameObject6.collider)
			{
				Debug.LogError("Failed to find Supercharger collider!");
			}
			m_colliders[num2] = (MeshCollider)(object)gameObject6.collider;
		}
		// Must come after slot 0 and the damaged sprite are set, since both meshes get
		// per-triangle normals here.
		CalcColliderNormals();
		if ((bool)(Object)m_rider)
		{
			m_rider.ResetHead();
		}
	}

	public Collider[] GetColliders()
	{
		return m_colliders;
	}

	public bool IsInAir()
	{
		WheelDef[] freeWheels = m_driveWheels;
		foreach (WheelDef wheelDef in freeWheels)
		{
			if (wheelDef.IsGround())
			{
				return false;
			}
		}
		Wheel[] freeWheels2 = m_driveWheels2;
		foreach (Wheel wheel in freeWheels2)
		{
			if (wheel.IsGround())
			{
				return false;
			}
		}
		freeWheels = m_freeWheels;
		foreach (WheelDef wheelDef2 in freeWheels)
		{
			if (wheelDef2.IsGround())
			{
				return false;
			}
		}
		freeWheels2 = m_freeWheels2;
		foreach (Wheel wheel2 in freeWheels2)
		{
			if (wheel2.IsGround())
			{
				return false;
			}
		}
		// Airborne means no wheel is grounded and nothing touched the body this step.
		return !m_touchingSomething;
	}

	/// <summary>
	/// Returns true when there are no front wheels.
	/// </summary>
	public bool AllFrontWheelsOffGround()
	{
		WheelDef[] freeWheels = m_freeWheels;
		foreach (WheelDef wheelDef in freeWheels)
		{
			if (wheelDef.m_frontWheel && wheelDef.IsGround())
			{
				return false;
			}
		}
		Wheel[] freeWheels2 = m_freeWheels2;
		foreach (Wheel wheel in freeWheels2)
		{
			if (wheel.m_frontWheel && wheel.IsGround())
			{
				return false;
			}
		}
		freeWheels = m_driveWheels;
		foreach (WheelDef wheelDef2 in freeWheels)
		{
			if (wheelDef2.m_frontWheel && wheelDef2.IsGround())
			{
				return false;
			}
		}
		freeWheels2 = m_driveWheels2;
		foreach (Wheel wheel2 in freeWheels2)
		{
			if (wheel2.m_frontWheel && wheel2.IsGround())
			{
				return false;
			}
		}
		return true;
	}

	public bool AllBackWheelsOffGround()
	{
		WheelDef[] freeWheels = m_driveWheels;
		foreach (WheelDef wheelDef in freeWheels)
		{
			if (!wheelDef.m_frontWheel && wheelDef.IsGround())
			{
				return false;
			}
		}
		Wheel[] freeWheels2 = m_driveWheels2;
		foreach (Wheel wheel in freeWheels2)
		{
			if (!wheel.m_frontWheel && wheel.IsGround())
			{
				return false;
			}
		}
		freeWheels = m_freeWheels;
		foreach (WheelDef wheelDef2 in freeWheels)
		{
			if (!wheelDef2.m_frontWheel && wheelDef2.IsGround())
			{
				return false;
			}
		}
		freeWheels2 = m_freeWheels2;
		foreach (Wheel wheel2 in freeWheels2)
		{
			if (!wheel2.m_frontWheel && wheel2.IsGround())
			{
				return false;
			}
		}
		return true;
	}

	private bool AllWheelContacts(ContactPoint[] contactPoints)
	{
		ContactPoint[] array = contactPoints;
		foreach (ContactPoint contactPoint in array)
		{
			// A contact counts as a wheel contact if either collider's exact runtime type is
			// WheelCollider or it is tagged "Wheel". One other contact makes the whole collision a
			// non-wheel one.
			if (typeof(WheelCollider) != ((object)contactPoint.thisCollider).GetType() && typeof(WheelCollider) != ((object)contactPoint.otherCollider).GetType() && !((Component)contactPoint.thisCollider).CompareTag("Wheel") && !((Component)contactPoint.otherCollider).CompareTag("Wheel"))
			{
				return false;
			}
		}
		return true;
	}

	private bool CollidedWithRoadVehicle(ContactPoint[] contactPoints)
	{
		ContactPoint[] array = contactPoints;
		foreach (ContactPoint contactPoint in array)
		{
			if (((Component)contactPoint.thisCollider).CompareTag("RoadVehicle") || ((Component)contactPoint.otherCollider).CompareTag("RoadVehicle"))
			{
				return true;
			}
		}
		return false;
	}

	private bool CollisionNotWithMoveableObstacle(ContactPoint[] contactPoints)
	{
		ContactPoint[] array = contactPoints;
		foreach (ContactPoint contactPoint in array)
		{
			// Returns true as soon as one contact has no MoveableObstacle on either side. An empty
			// array gives false.
			if (!((Component)contactPoint.thisCollider).CompareTag("MoveableObstacle") && !((Component)contactPoint.otherCollider).CompareTag("MoveableObstacle"))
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

	public void ApplyBrakes()
	{
		m_braking = true;
		// Braking always drops the throttle first. A trailer, if set, mirrors brake state.
		ReleaseAccelerator();
		SetBrakeTorque(m_brakeTorque);
		if ((bool)(Object)m_trailer)
		{
			m_trailer.ApplyBrakes();
		}
	}

	public void ReleaseBrakes()
	{
		m_braking = false;
		SetBrakeTorque(0f);
		if ((bool)(Object)m_trailer)
		{
			m_trailer.ReleaseBrakes();
		}
	}

	public bool IsRocketAvailable()
	{
		// "Available" also covers a rocket that is currently firing.
		return m_rocketState == RocketState.RocketsAvailable || RocketState.RocketsActive == m_rocketState;
	}

	public bool IsRocketActive()
	{
		return RocketState.RocketsActive == m_rocketState;
	}

	public void ActivateRocket()
	{
		// The error is only logged. The state becomes active from any previous state.
		if (m_rocketState != RocketState.RocketsAvailable)
		{
			Debug.LogError("ActiveRocket called when rockets not available!");
		}
		m_rocketState = RocketState.RocketsActive;
		m_rocketFXEmitter.emit = true;
		SoundSystem singleton = SoundSystem.m_singleton;
		m_rocketSoundPtr = singleton.StartEvent(m_rocketSoundGroup, m_rocketSoundEvent);
		singleton.SetEvent3DAttributes(m_rocketSoundPtr, m_transform.position);
	}

	public void DeactivateRocket()
	{
		if (m_rocketState == RocketState.RocketsActive)
		{
			m_rocketState = RocketState.RocketsAvailable;
			m_rocketFXEmitter.emit = false;
			SoundSystem.m_singleton.StopEvent(m_rocketSoundPtr);
		}
	}

	public float GetDriveWheelRPM()
	{
		float num = 0f;
		WheelDef[] driveWheels = m_driveWheels;
		foreach (WheelDef wheelDef in driveWheels)
		{
			num += wheelDef.GetRPM();
		}
		Wheel[] driveWheels2 = m_driveWheels2;
		foreach (Wheel wheel in driveWheels2)
		{
			num += wheel.GetRPM();
		}
		// Averages over both drive-wheel arrays. With no drive wheels this is 0/0, giving NaN.
		return num / (float)(m_driveWheels.Length + m_driveWheels2.Length);
	}

	public float GetDriveWheelRadius()
	{
		if (0 < m_driveWheels.Length)
		{
			// Radius is taken from the first drive wheel only, and WheelDef entries are preferred.
			return m_driveWheels[0].GetRadius();
		}
		return m_driveWheels2[0].GetRadius();
	}

	public bool AnyWheelGrounded()
	{
		WheelDef[] freeWheels = m_freeWheels;
		foreach (WheelDef wheelDef in freeWheels)
		{
			if (wheelDef.IsGround())
			{
				return true;
			}
		}
		Wheel[] freeWheels2 = m_freeWheels2;
		foreach (Wheel wheel in freeWheels2)
		{
			if (wheel.IsGround())
			{
				return true;
			}
		}
		freeWheels = m_driveWheels;
		foreach (WheelDef wheelDef2 in freeWheels)
		{
			if (wheelDef2.IsGround())
			{
				return true;
			}
		}
		freeWheels2 = m_driveWheels2;
		foreach (Wheel wheel2 in freeWheels2)
		{
			if (wheel2.IsGround())
			{
				return true;
			}
		}
		return false;
	}

	public bool AreAllDriveWheelsInAir()
	{
		WheelDef[] freeWheels = m_driveWheels;
		foreach (WheelDef wheelDef in freeWheels)
		{
			if (wheelDef.IsGround())
			{
				return false;
			}
		}
		Wheel[] freeWheels2 = m_driveWheels2;
		foreach (Wheel wheel in freeWheels2)
		{
			if (wheel.IsGround())
			{
				return false;
			}
		}
		return true;
	}

	public bool AreAllDriveWheelsGrounded()
	{
		WheelDef[] freeWheels = m_driveWheels;
		foreach (WheelDef wheelDef in freeWheels)
		{
			if (!wheelDef.IsGround())
			{
				return false;
			}
		}
		Wheel[] freeWheels2 = m_driveWheels2;
		foreach (Wheel wheel in freeWheels2)
		{
			if (!wheel.IsGround())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Ejecting disables the rider, stops the engine, then brakes, which also releases the
	/// throttle.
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
		WheelDef[] freeWheels = m_freeWheels;
		foreach (WheelDef wheelDef in freeWheels)
		{
			wheelDef.SetBrakeTorque(brakeTorque);
		}
		freeWheels = m_driveWheels;
		foreach (WheelDef wheelDef2 in freeWheels)
		{
			wheelDef2.SetBrakeTorque(brakeTorque);
		}
		Wheel[] freeWheels2 = m_freeWheels2;
		foreach (Wheel wheel in freeWheels2)
		{
			wheel.SetBrakeTorque(brakeTorque);
		}
		freeWheels2 = m_driveWheels2;
		foreach (Wheel wheel2 in freeWheels2)
		{
			wheel2.SetBrakeTorque(brakeTorque);
		}
	}

	public Transform GetExplodeFXLocator()
	{
		return m_explodeFXLocator.transform;
	}

	/// <summary>
	/// The first front wheel reporting contact wins, searched in array order. The normal is zero
	/// when none is found.
	/// </summary>
	private bool GetFrontWheelContactNormal(out Vector3 normal)
	{
		WheelDef[] freeWheels = m_freeWheels;
		foreach (WheelDef wheelDef in freeWheels)
		{
			if (wheelDef.m_frontWheel && wheelDef.GetContactNormal(out normal))
			{
				return true;
			}
		}
		freeWheels = m_driveWheels;
		foreach (WheelDef wheelDef2 in freeWheels)
		{
			if (wheelDef2.m_frontWheel && wheelDef2.GetContactNormal(out normal))
			{
				return true;
			}
		}
		Wheel[] freeWheels2 = m_freeWheels2;
		foreach (Wheel wheel in freeWheels2)
		{
			if (wheel.m_frontWheel && wheel.GetContactNormal(out normal))
			{
				return true;
			}
		}
		freeWheels2 = m_driveWheels2;
		foreach (Wheel wheel2 in freeWheels2)
		{
			if (wheel2.m_frontWheel && wheel2.GetContactNormal(out normal))
			{
				return true;
			}
		}
		normal = Vector3.zero;
		return false;
	}

	private bool GetRearWheelContactNormal(out Vector3 normal)
	{
		WheelDef[] freeWheels = m_freeWheels;
		foreach (WheelDef wheelDef in freeWheels)
		{
			if (!wheelDef.m_frontWheel && wheelDef.GetContactNormal(out normal))
			{
				return true;
			}
		}
		freeWheels = m_driveWheels;
		foreach (WheelDef wheelDef2 in freeWheels)
		{
			if (!wheelDef2.m_frontWheel && wheelDef2.GetContactNormal(out normal))
			{
				return true;
			}
		}
		Wheel[] freeWheels2 = m_freeWheels2;
		foreach (Wheel wheel in freeWheels2)
		{
			if (!wheel.m_frontWheel && wheel.GetContactNormal(out normal))
			{
				return true;
			}
		}
		freeWheels2 = m_driveWheels2;
		foreach (Wheel wheel2 in freeWheels2)
		{
			if (!wheel2.m_frontWheel && wheel2.GetContactNormal(out normal))
			{
				return true;
			}
		}
		normal = Vector3.zero;
		return false;
	}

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
		// Only a contact normal leaning forward qualifies. At the default 20°, a 30° tilt gives a
		// dot of 0.866, which is at or below 0.940, so anti-wheelie engages.
		if (0f > Vector3.Dot(normal, ((Component)m_rigidbody).transform.forward))
		{
			return false;
		}
		float num = Vector3.Dot(normal, ((Component)m_rigidbody).transform.up);
		return m_antiMonoDot >= num;
	}

	public bool IsAntiMonoActive()
	{
		return m_accelerating && ShouldActivateAntiMono();
	}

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
		// Mirror of the anti-wheelie test, using the front-wheel contact normal and the backward
		// direction.
		if (0f > Vector3.Dot(normal, ((Component)m_rigidbody).transform.forward * -1f))
		{
			return false;
		}
		float num = Vector3.Dot(normal, ((Component)m_rigidbody).transform.up);
		return m_antiEndoDot >= num;
	}

	public bool IsAntiEndoActive()
	{
		return m_braking && ShouldActivateAntiEndo();
	}

	private void DisableRider()
	{
		if ((bool)(Object)m_riderGO)
		{
			m_riderGO.SetActive(false);
			// Re-applied because deactivating the rider changes the body's collider set.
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

	public float GetRocketTimeLeft()
	{
		return m_rocketTimer;
	}
}
