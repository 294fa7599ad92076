/*
 * Runs one vehicle's physics, damage and sound. Reset sets it up from the upgrade set: health,
 * wheel tuning, rocket and parachute parts, and the colliders used for wind. Input calls such as
 * ApplyAccelerator and ApplyBrakes only set flags and engine or brake state. FixedUpdate reads
 * those flags to apply head-hit checks, wind while airborne, rocket thrust, air tilt, the
 * anti-endo and anti-mono assists, and engine torque to the drive wheels. Collisions go through
 * ApplyDamage, which swaps to the damaged sprite on the first damaging hit and requests an
 * explosion once health is gone, while LateUpdate drives positional sound events when sound is on.
 * Reset must run before physics or input reach the car, because they use the engine, upgrades and
 * colliders it assigns.
 */
using UnityEngine;

public class Car : MonoBehaviour 
{
	public Transform m_upgradeTextLocator;
	public GameObject m_riderGO;
	public int m_soundGroup = 1;
	public string m_soundEvent = string.Empty;
	public Vector3 m_centreOfMass;
	public GameObject m_debrisPrefab;
	public GameObject m_damageDebrisPrefab;
	public GameObject m_parachutePrefab;
	/// <summary>
	/// Reset divides this by m_colliderDepth to get the wind area multiplier.
	/// </summary>
	public float m_vehicleDepth = 2.5f;
	public float m_brakeTorque = 375.0f;
	public float m_rocketForce;
	public float m_rocketDuration = 2.5f;
	public GameObject m_rocketFX;
	public WheelDef[] m_freeWheels;
	public WheelDef[] m_driveWheels;
	/// <summary>
	/// This is the minimum impact strength, the largest contact-normal component of relative
	/// velocity, that OnCollisionEnter turns into damage; below it only an impact sound plays.
	/// </summary>
	public float m_collisionDamageThreshold = 10.0f;
	public float m_maxHealth = 14.0f;
	public bool m_canBeExploded = true;
	public float m_damagedExplosionForce = 10000.0f;
	public float m_damagedExplosionRadius = 10.0f;
	/// <summary>
	/// Given in degrees; Awake turns this into a cosine, and the assist engages when the contact
	/// normal's dot with the car's up is at or below that cosine.
	/// </summary>
	public float m_antiMonoAngle = 20.0f;
	public float m_antiEndoAngle = 20.0f;
	public float m_wheelSpinFXThreshold = 1.5f;
	public float m_wheelSkidFXThreshold = 1.5f;
	public float m_tiltMultiplier = 2.0f;
	public float m_tiltSlowMultiplier = 0.5f;
	public float m_jumpSupensionSpringMultiplier = 1.0f;
	public float m_jumpSupensionDampingMultiplier = 1.0f;
	public float m_damageScoreMultiplier = 1.0f;
	private float m_colliderDepth = 0.2f;
    private VehicleParachute m_vehicleParachute = new VehicleParachute();
	private Rider m_rider;
	private bool m_accelerating;
	private bool m_braking;
	/// <summary>
	/// This handle only refers to a live event while the rocket is in RocketsActive; every path
	/// that leaves that state stops it.
	/// </summary>
	private System.IntPtr m_rocketSoundPtr = System.IntPtr.Zero;
	private int m_rocketSoundGroup = 4;
	private string m_rocketSoundEvent = "Rocket";
	private RocketState m_rocketState;
	private float m_rocketTimer;
	/// <summary>
	/// ApplyBrakes and ReleaseBrakes are forwarded to this car, so a chain of trailers brakes
	/// together.
	/// </summary>
	private Car m_trailer;
	private GameObject m_rocketFXLocator;
	private GameObject m_rocketFXInstance;
	private ParticleEmitter m_rocketFXEmitter;
	private Transform m_explodeFXLocatorT;
	/// <summary>
	/// FixedUpdate clears this at the start of each physics step and OnCollisionStay sets it again;
	/// IsInAir needs it to be false as well as every wheel being off the ground.
	/// </summary>
	private bool m_touchingSomething;
	private float m_health;
	private GameObject m_spriteGO;
	private GameObject m_damagedSpriteGO;
	private bool m_playerAccBrake;
	private Engine m_engine;
	private GameController m_gameController;
	private MeshCollider[] m_colliders;
	private float m_colliderDepthMultiplier;
	private VehicleUpgrades m_vehicleUpgrades;
	private Transform m_transform;
	private Rigidbody m_rigidbody;
	private float m_antiMonoDot;
	private float m_antiEndoDot;
	private RoadNoise m_roadNoise1 = new RoadNoise();
	private RoadNoise m_roadNoise2 = new RoadNoise();
	/// <summary>
	/// Always refers to either m_roadNoise1 or m_roadNoise2; only this one receives speed and
	/// grounded updates from LateUpdate.
	/// </summary>
	private RoadNoise m_activeRoadNoise;
	private System.IntPtr m_skidSoundPtr = System.IntPtr.Zero;
	private int m_skidSoundGroup = 1;
	private string m_skidSoundEvent = "Skid";
	/// <summary>
	/// This records whether the skid event is playing, so LateUpdate starts the event only when
	/// skidding begins and stops it only when skidding ends.
	/// </summary>
	private bool m_skiddingSound;
	private System.IntPtr m_spinSoundPtr = System.IntPtr.Zero;
	private int m_spinSoundGroup = 1;
	private string m_spinSoundEvent = "Start_Skid";
	private bool m_spinningSound;
	/// <summary>
	/// Set to +1 while tilting under the brake, -1 while tilting under the accelerator, and 0
	/// otherwise; it is passed to the rider every physics step.
	/// </summary>
	private int m_tiltDirection;
	/// <summary>
	/// This holds the previous LateUpdate's result, so a change from false to true marks a landing.
	/// </summary>
	private bool m_anyWheelGrounded;
	private bool m_soundOn;
	
	private void Awake()
	{
		m_transform = transform;
		m_rigidbody = rigidbody;
		if(null == m_upgradeTextLocator)
			Debug.LogError("Missing UpgradeTextLocator on " + gameObject.name);
		
		// Worked example: 20 degrees gives cos ≈ 0.940, so the assist needs a surface normal
		// tilted more than 20 degrees from the car's up.
		m_antiMonoDot = Mathf.Cos(Mathf.Deg2Rad*m_antiMonoAngle);
		m_antiEndoDot = Mathf.Cos(Mathf.Deg2Rad*m_antiEndoAngle);
		
		if(m_riderGO)
		{
			m_rider = m_riderGO.GetComponent<Rider>();
			if(null == m_rider)
				Debug.LogError("Missing Rider component!");
		}
		
		// The first loop is active from the start; SwapRoadNoise moves sound between the two
		// loops.
		this.m_roadNoise1.Init("Road_Noise");
		this.m_roadNoise2.Init("Metal_track_crush");
		this.m_activeRoadNoise = this.m_roadNoise1;
	}
	
	public void SwapRoadNoise()
	{
		if(!m_soundOn)
			return;
		
		if(this.m_roadNoise1 == this.m_activeRoadNoise)
		{
			this.m_activeRoadNoise = this.m_roadNoise2;
			// Activate reads the old loop's grounded state, position and speed before Deactivate
			// clears them; in the other order the new loop would see "not grounded" and stay
			// silent.
			this.m_roadNoise2.Activate(this.m_roadNoise1);
			this.m_roadNoise1.Deactivate();
		}
		else
		{
			this.m_activeRoadNoise = this.m_roadNoise1;
			this.m_roadNoise1.Activate(this.m_roadNoise2);
			this.m_roadNoise2.Deactivate();
		}
	}
	
	private void OnDestroy()
	{
        this.m_vehicleParachute.Destroy();
        this.m_vehicleParachute = null;
		m_colliders = null;
		Object.Destroy(m_rocketFXInstance);
		m_rocketFXInstance = null;
		
		for(int i=0; i<m_freeWheels.Length; i++)
			m_freeWheels[i].Destroy();
		for(int i=0; i<m_driveWheels.Length; i++)
			m_driveWheels[i].Destroy();
		
		if(m_soundOn)
		{
			this.m_roadNoise1.Stop();
			this.m_roadNoise2.Stop();
			
			SoundSystem soundSystem = SoundSystem.m_singleton;
			// Exhaustion and DeactivateRocket already stop the rocket event, so it is only still
			// playing in the active state.
			if(m_rocketState == RocketState.RocketsActive)
			{
				soundSystem.StopEvent(m_rocketSoundPtr);
			}
			
			if(m_skiddingSound)
				soundSystem.StopEvent(m_skidSoundPtr);
			if(m_spinningSound)
				soundSystem.StopEvent(m_spinSoundPtr);
		}
	}
	
	private void Update()
	{
		for(int i=0; i<m_freeWheels.Length; i++)
			m_freeWheels[i].Update();
		for(int i=0; i<m_driveWheels.Length; i++)
			m_driveWheels[i].Update();
	}
	
	private void LateUpdate()
	{
		if(!m_soundOn)
			return;
		
		SoundSystem soundSystem = SoundSystem.m_singleton;
		float speed = m_rigidbody.velocity.magnitude;
		// Velocity is mapped to the 0..1 Speed parameter: 30 m/s gives 0.54, and anything above
		// about 55.6 m/s is clamped to 1.
		speed = Mathf.Min(0.018f*speed, 1.0f);
		this.m_activeRoadNoise.SetSpeed(speed);
		
		bool groundedLastFrame = this.m_anyWheelGrounded;
		this.m_anyWheelGrounded = AnyWheelGrounded();
		Vector3 carPos = m_transform.position;
		this.m_activeRoadNoise.Update(this.m_anyWheelGrounded, carPos);
		if(!groundedLastFrame && this.m_anyWheelGrounded)
		{
			// The landing sound is started once and not tracked, so nothing stops it later.
			System.IntPtr landEventPtr = soundSystem.StartEvent(4, "Vehicle_Landing");
			soundSystem.SetEvent3DAttributes(landEventPtr, carPos);
		}
		
		if(m_rocketState == RocketState.RocketsActive)
		{
			soundSystem.SetEvent3DAttributes(m_rocketSoundPtr, carPos);
		}
		
		bool skidding = AnyWheelSkidding();
		if(skidding)
		{
			// The event starts only on the frame skidding begins; after that only its position is
			// updated each frame.
			if(false == m_skiddingSound)
			{
				m_skidSoundPtr = soundSystem.StartEvent(m_skidSoundGroup, m_skidSoundEvent);
			}
			soundSystem.SetEvent3DAttributes(m_skidSoundPtr, carPos);
		}
		else if(m_skiddingSound)
			SoundSystem.m_singleton.StopEvent(m_skidSoundPtr);
		// Stored after the branch so the next frame can tell a change of state from a continuing
		// one.
		m_skiddingSound = skidding;
		
		bool spinning = AnyWheelSpinning();
		if(spinning)
		{
			if(false == m_spinningSound)
			{
				m_spinSoundPtr = soundSystem.StartEvent(m_spinSoundGroup, m_spinSoundEvent);
			}
			soundSystem.SetEvent3DAttributes(m_spinSoundPtr, carPos);
		}
		else if(m_spinningSound)
			SoundSystem.m_singleton.StopEvent(m_spinSoundPtr);
		m_spinningSound = spinning;
	}
	
	/// <summary>
	/// Drive wheels are checked before free wheels, and the first skidding wheel ends the search.
	/// </summary>
	private bool AnyWheelSkidding()
	{
		for(int i=0; i<m_driveWheels.Length; i++)
		{
			if(m_driveWheels[i].IsSkidding())
				return true;
		}
		
		for(int i=0; i<m_freeWheels.Length; i++)
		{
			if(m_freeWheels[i].IsSkidding())
				return true;
		}
		
		return false;
	}
	
	private bool AnyWheelSpinning()
	{
		for(int i=0; i<m_driveWheels.Length; i++)
		{
			if(m_driveWheels[i].IsSpinning())
				return true;
		}
		
		for(int i=0; i<m_freeWheels.Length; i++)
		{
			if(m_freeWheels[i].IsSpinning())
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Only the intact and damaged body colliders get normals, because ApplyWind reads only
	/// m_colliders[0], and ApplyDamage points that slot at one or the other.
	/// </summary>
	private void CalcColliderNormals()
	{
		CalcColliderNormals(m_colliders[0]);
		CalcColliderNormals((MeshCollider)m_damagedSpriteGO.collider);
	}
	
	private void CalcColliderNormals(MeshCollider collider)
	{
		Mesh colliderMesh = collider.sharedMesh;
		Vector3[] vertices = colliderMesh.vertices;
		int[] triangles = colliderMesh.triangles;
		// This stores one normal per triangle, not per vertex, and ApplyWind reads them back by
		// triangle as normals[i/3].
		Vector3[] normals = new Vector3[triangles.Length/3];
		for(int i=0; i<triangles.Length; i+=3)
		{
			Vector3 p1 = vertices[triangles[i]];
			Vector3 p2 = vertices[triangles[i + 1]];
			Vector3 p3 = vertices[triangles[i + 2]];
			Vector3 v1 = p1-p2;
			Vector3 v2 = p1-p3;
			
			// The sign of the cross product follows the triangle's winding; ApplyWind negates the
			// result before using it.
			Vector3 n = Vector3.Cross(v1, v2);
			n.Normalize();
			normals[i/3] = n;
		}
		colliderMesh.normals = normals;
	}
	
	private void ApplyWind()
	{
		if(null == m_gameController)
			return;
		
		Rigidbody vehicleRB = m_gameController.GetVehicleRB();
		// The relative air speed along world z uses the rigidbody the game controller returns, not
		// this car's own rigidbody. Example: wind 5 and z velocity 20 give lift -15.
		float lift = m_gameController.GetWindSpeed() - vehicleRB.velocity.z;
		if(0f == lift)
			return;
		
		Vector3 liftVec = new Vector3(0f, 0f, lift);
		liftVec.Normalize();
		
		MeshCollider collider = m_colliders[0];
		Transform colliderT = collider.transform;
		Vector3[] vertices = collider.sharedMesh.vertices;
		Vector3[] normals = collider.sharedMesh.normals;
		int[] triangles = collider.sharedMesh.triangles;
		for(int i=0; i<triangles.Length; i+=3)
		{
			Vector3 normal = normals[i/3];
			normal = colliderT.TransformDirection(normal);
			normal *= -1f;
			
			// Only faces whose negated world normal points along the relative wind receive force.
			if(0f < Vector3.Dot(liftVec, normal))
			{
				Vector3 v1 = colliderT.TransformPoint(vertices[triangles[i]]);
				Vector3 v2 = colliderT.TransformPoint(vertices[triangles[i+1]]);
				Vector3 v3 = colliderT.TransformPoint(vertices[triangles[i+2]]);
				// This is the triangle's area projected onto the XY plane, from the 2D shoelace
				// formula. Example: corners (0,0), (1,0) and (0,1) give 0.5.
				float area = 0.5f*Mathf.Abs(v1.x*(v2.y - v3.y) + v2.x*(v3.y - v1.y) + v3.x*(v1.y - v2.y));
				
				area *= m_colliderDepthMultiplier;
				
				Vector3 pos = (v1 + v2 + v3)*0.33333333f;
				// The force grows with the square of the relative speed. Example: area 0.5 × 12.5
				// = 6.25 and lift 15 give 6.25 × 225 × 0.12 ≈ 168.8 along the normal, applied at
				// the triangle's centroid.
				m_rigidbody.AddForceAtPosition(normal*area*lift*lift*0.12f, pos);
			}
		}
	}
	
	private void FixedUpdate()
	{
		m_touchingSomething = false;
		if(m_gameController && m_riderGO && m_riderGO.activeSelf && m_rider.NeedCheckHead())
		{
			Vector3 prevHeadPos, headPos;
			m_rider.CalcHeadPos(out prevHeadPos, out headPos);
	
			// The direction runs from the current head position back to the previous one, so the
			// sphere sweep covers the path the head travelled during the step.
			Vector3 dir = prevHeadPos - headPos;
			float distance = dir.magnitude;
			dir/=distance;
			
			int layerMask = 1 << 9;
			layerMask |= 1 << 11;
			// After inversion, the cast hits every layer except 9 and 11.
			layerMask = ~layerMask;
			RaycastHit[] hits = Physics.SphereCastAll(headPos, 0.4f, dir, distance, layerMask);
			if(hits.Length > 0)
			{
				SoundSystem.m_singleton.StartEvent(4, "Doh");
				m_gameController.HitHead();
			}
		}

		bool airborne = IsInAir();
		if(airborne)
			ApplyWind();
		
		if(m_rocketState == RocketState.RocketsActive)
		{
			m_rigidbody.AddForce(transform.forward*m_rocketForce);
			// With unlimited boost the timer never runs down. Otherwise a 2.5 s duration at a 0.02
			// s fixed step lasts 125 steps.
			if(!m_vehicleUpgrades.m_unlimitedBoost)
			{
				m_rocketTimer -= Time.fixedDeltaTime;
				if(0f >= m_rocketTimer)
				{
					// Exhausted is never left again here; IsRocketAvailable reports false from now
					// on and DeactivateRocket ignores this state.
					m_rocketState = RocketState.RocketsExhausted;
					m_rocketFXEmitter.emit = false;
					if(m_soundOn)
					{
						SoundSystem.m_singleton.StopEvent(m_rocketSoundPtr);
					}
				}
			}
		}
		
		m_tiltDirection = 0;
		if(m_playerAccBrake && airborne)
		{
			bool braking = false;
			bool accelerating = false;
			
			// Holding both pedals, or neither, counts as no tilt input and falls through to
			// damping.
			braking = m_braking && !m_accelerating;
			accelerating = m_accelerating && !m_braking;
			
			if(braking)
			{
				m_tiltDirection = 1;
				m_rigidbody.AddTorque(m_tiltMultiplier*m_rigidbody.mass*m_vehicleUpgrades.GetTiltMulitplier(), 0.0f, 0.0f);
			}
			else if(accelerating)
			{
				m_tiltDirection = -1;
				m_rigidbody.AddTorque(-m_tiltMultiplier*m_rigidbody.mass*m_vehicleUpgrades.GetTiltMulitplier(), 0.0f, 0.0f);
			}
			else
			{
				// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step. Example: 0.02
				// × 0.5 = 0.01 removes 1% of angular velocity per step, and the clamp at 1 stops
				// the damping from reversing the spin.
				float slow = Time.deltaTime*m_tiltSlowMultiplier;
				if(1f < slow)
					slow = 1f;
				m_rigidbody.AddTorque(-m_rigidbody.angularVelocity*slow, ForceMode.VelocityChange);
			}
		}

		if(m_riderGO && m_riderGO.activeSelf && m_rider.UpdateState(m_tiltDirection))
		{
			// This reapplies the stored centre of mass whenever the rider reports a state change.
			SetCentreOfMass(m_centreOfMass);
		}
		
		if(m_vehicleUpgrades.m_antiEndo && m_braking)
		{
			// While braking, this runs every step: brakes are released while the rear is up on a
			// steep front contact and restored to m_brakeTorque otherwise.
			if(ShouldActivateAntiEndo())
				SetBrakeTorque(0.0f);
			else
				SetBrakeTorque(m_brakeTorque);
		}
		
		if(m_vehicleUpgrades.m_antiMono && m_accelerating)
		{
			// Cuts the accelerator while the front is lifted on a steep rear contact, and turns it
			// back on otherwise, for as long as the accelerator flag is held.
			if(ShouldActivateAntiMono())
				m_engine.SetAccelerator(false);
			else
				m_engine.SetAccelerator(true);
		}
		
		for(int i=0; i<m_freeWheels.Length; i++)
			m_freeWheels[i].FixedUpdate();
		
		if(m_engine)
		{
			float driveWheelTorque = m_engine.GetAxleTorque();
			foreach(WheelDef wheel in m_driveWheels)
			{
				wheel.FixedUpdate();
				// Each drive wheel receives the full engine torque divided by the car's mass; the
				// torque is not split between wheels. Example: 3000 with mass 1500 gives 2 per
				// wheel.
				wheel.SetAxleTorque(driveWheelTorque/m_rigidbody.mass);
			}
			m_engine.SetInAir(AreAllDriveWheelsInAir());
		}

        this.m_vehicleParachute.FixedUpdate();
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(rigidbody.transform.TransformPoint(rigidbody.centerOfMass), 0.2f);
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		if(collision.contacts.GetLength(0) == 0)
			return;
		
		// Checks run in order: wheel-only contacts and contacts with moveable obstacles end with a
		// sound only, a road vehicle causes an explosion at any speed, and anything else is scored
		// for damage.
		if(AllWheelContacts(collision.contacts))
		{
			SoundSystem.m_singleton.StartEvent(1, "Ground Impact");
			return;
		}

		// The helper returns true if any contact avoids the MoveableObstacle tag, so this branch
		// runs only when every contact involves one.
		if(!CollisionNotWithMoveableObstacle(collision.contacts))
		{
			SoundSystem.m_singleton.StartEvent(1, "Ground Impact");
			return;
		}
			
		if(CollidedWithRoadVehicle(collision.contacts) && m_gameController)
		{
			m_gameController.ExplodeVehicle(m_damagedExplosionForce, m_rigidbody.position, m_damagedExplosionRadius);
		}
		else
		{
			// Starting at zero means contacts whose normal opposes the relative velocity never
			// count. Example: dots of -3 and 12 give 12, which meets the default threshold of 10.
			float largestContactDot = 0.0f;
			foreach(ContactPoint contact in collision.contacts)
			{
				float dot = Vector3.Dot(contact.normal, collision.relativeVelocity);
				if(dot > largestContactDot)
					largestContactDot = dot;
			}
			
			if(m_collisionDamageThreshold <= largestContactDot)
				ApplyDamage(largestContactDot);
			else
				SoundSystem.m_singleton.StartEvent(1, "Ground Impact");
		}
	}
	
	private void OnCollisionStay(Collision collision)
	{
		if(collision.contacts.GetLength(0) == 0)
			return;
		
		m_touchingSomething = true;
	}
	
	public void ApplyDamage(float damage)
	{
		float prevHealth = m_health;
		// Example with 14 maximum health and multiplier 1: a hit of 12 leaves 2 and swaps to the
		// damaged sprite, and a second hit of 12 reaches -10, which requests an explosion.
		m_health -= damage;
		if(0.0f >= m_health)
		{
			if(m_gameController)
				m_gameController.ExplodeVehicle(m_damagedExplosionForce, m_rigidbody.position, m_damagedExplosionRadius);
		}
		else if(prevHealth != m_health && m_maxHealth * m_vehicleUpgrades.GetHealthMultiplier() == prevHealth)
		{
			m_spriteGO.SetActive(false);
			m_damagedSpriteGO.SetActive(true);
			// The wind calculation now uses the damaged shape; its normals were already computed
			// in Reset.
			m_colliders[0] = (MeshCollider)m_damagedSpriteGO.collider;
			SetCentreOfMass(m_centreOfMass);
			if(m_gameController)
				m_gameController.DamageVehicle();
		}
		else
		{
			SoundSystem.m_singleton.StartEvent(1, "Ground Impact");
		}
	}
	
	public bool IsDamaged()
	{
		// Compares floats exactly against the starting health, m_maxHealth times the upgrade
		// multiplier, as ApplyDamage's swap test does.
		return !(m_maxHealth * m_vehicleUpgrades.GetHealthMultiplier() == m_health);
	}
	
	/// <summary>
	/// Other methods call this with m_centreOfMass to reapply the current value to the rigidbody.
	/// </summary>
	public void SetCentreOfMass(Vector3 centreOfMass)
	{
		m_centreOfMass = centreOfMass;
		m_rigidbody.centerOfMass = centreOfMass;
	}
	
	public void Reset(GameController gameController, bool boostAvailable, bool playerAccBrake, VehicleUpgrades vehicleUpgrades, bool soundOn)
	{
		m_gameController = gameController;
		m_playerAccBrake = playerAccBrake;
		m_vehicleUpgrades = vehicleUpgrades;
		m_soundOn = soundOn;
		if(soundOn)
		{
			Vector3 carPos = m_transform.position;
			// With sound on, the active road loop is started as if grounded at the car's position.
			this.m_activeRoadNoise.Update(true, carPos);
		}
		
		// The health multiplier scales the starting health, which ApplyDamage and IsDamaged use as
		// the reference.
		m_health = m_maxHealth * vehicleUpgrades.GetHealthMultiplier();
		
		// An Engine component must be on the same GameObject; later input and physics calls use it
		// without a null check.
		m_engine = GetComponent<Engine>();
		m_engine.Reset(vehicleUpgrades, soundOn);
		
		m_spriteGO = Utils.FindChild(gameObject, "Sprite");
		if(null == m_spriteGO)
			Debug.LogError("Failed to find Sprite GameObject");
		
		m_damagedSpriteGO = Utils.FindChild(gameObject, "DamagedSprite");
		if(null == m_damagedSpriteGO)
			Debug.LogError("Failed to find DamagedSprite GameObject");
		
		// The damaged sprite stays hidden until ApplyDamage swaps it in.
		m_damagedSpriteGO.SetActive(false);
		
		float shoesTyreFrictionMultiplier = vehicleUpgrades.GetTyreFrictionMultiplier();
		float shockAbsorbersSuspensionDistanceMultiplier = vehicleUpgrades.GetSuspensionDistanceMultiplier();
		// Without the jump suspension upgrade, both jump multipliers are 1, leaving spring and
		// damping unchanged.
		float jumpSuspensionSpringMultiplier = vehicleUpgrades.m_jumpSuspension ? m_jumpSupensionSpringMultiplier : 1.0f;
		float jumpSuspensionDampingMultiplier = vehicleUpgrades.m_jumpSuspension ? m_jumpSupensionDampingMultiplier : 1.0f;
		
		for(int i=0; i<m_freeWheels.Length; i++)
		{
			m_freeWheels[i].Spawn(m_wheelSpinFXThreshold, m_wheelSkidFXThreshold, shoesTyreFrictionMultiplier, shockAbsorbersSuspensionDistanceMultiplier, jumpSuspensionSpringMultiplier, jumpSuspensionDampingMultiplier);
		}
		for(int i=0; i<m_driveWheels.Length; i++)
		{
			m_driveWheels[i].Spawn(m_wheelSpinFXThreshold, m_wheelSkidFXThreshold,shoesTyreFrictionMultiplier, shockAbsorbersSuspensionDistanceMultiplier, jumpSuspensionSpringMultiplier, jumpSuspensionDampingMultiplier);
		}
		
		SetCentreOfMass(m_centreOfMass);
		
		m_rocketFXLocator = Utils.FindChild(gameObject, "Rocket FX Locator");
		if(m_rocketFXLocator)
		{
			m_rocketFXInstance = Instantiate(m_rocketFX, m_rocketFXLocator.transform.position, m_rocketFXLocator.transform.rotation) as GameObject;
			if(null == m_rocketFXInstance)
				Debug.LogError("Failed to create rocket fx!");
			m_rocketFXEmitter = m_rocketFXInstance.GetComponent<ParticleEmitter>();
			if(null == m_rocketFXEmitter)
				Debug.LogError("Failed to find rocket fx emitter!");
			
			// Parenting makes the effect follow the locator as the car moves.
			m_rocketFXInstance.transform.parent = m_rocketFXLocator.transform;
		}
		else
		{
			Debug.LogError("Missing Rocket FX locator");
		}
		
		GameObject explodeFXLocator = Utils.FindChild(gameObject, "Explode FX Locator");
		if(null == explodeFXLocator)
			Debug.LogError("Missing Explode FX locator");
		m_explodeFXLocatorT = explodeFXLocator.transform;
		
        this.m_vehicleParachute.Reset(vehicleUpgrades.m_vehicleParachute, m_parachutePrefab, gameObject, m_rigidbody);
		
		if(boostAvailable)
		{
			m_rocketState = RocketState.RocketsAvailable;
			// The timer is refilled only when boost is available; DeactivateRocket leaves it
			// untouched, so an interrupted burn resumes with the time that is left.
			m_rocketTimer = m_rocketDuration;
		}
		else
		{
			m_rocketState = RocketState.NoRockets;
		}
		
		GameObject rocketGO = Utils.FindChild(gameObject, "Rocket");
		GameObject rocket2GO = Utils.FindChild(gameObject, "Rocket2");
		if(boostAvailable)
		{
			// When both rocket models exist, unlimited boost keeps Rocket2 and its collider in
			// place of Rocket; otherwise Rocket2 is removed. Without boost, both are removed.
			if(null != rocket2GO)
			{
				if(m_vehicleUpgrades.m_unlimitedBoost)
				{
					Destroy(rocketGO);
					rocketGO = rocket2GO;
				}
				else
				{
					Destroy(rocket2GO);
				}
			}
		}
		else
		{
			Destroy(rocketGO);
			Destroy(rocket2GO);
		}
		
		GameObject suspensionGO = Utils.FindChild(gameObject, "JumpSuspension");
		if(!vehicleUpgrades.m_jumpSuspension && null != suspensionGO)
			Destroy(suspensionGO);
		
		GameObject sponcebLogo = Utils.FindChild(gameObject, "SponsorLogo");
		if(!vehicleUpgrades.m_sponsored && null != sponcebLogo)
			Destroy(sponcebLogo);
        
        GameObject armourGO = Utils.FindChild(gameObject, "Armour");
		if(!vehicleUpgrades.m_durable && null != armourGO)
			Destroy(armourGO);
        
        GameObject superChargerGO = Utils.FindChild(gameObject, "Supercharger");
		if(!vehicleUpgrades.m_superCharger && null != superChargerGO)
			Destroy(superChargerGO);
		
		// This is true only when the upgrade is present and the part exists on this car.
		bool hasSuperCharger = (vehicleUpgrades.m_superCharger && null != superChargerGO);
		
		// create mesh collider array for normals generation
		int numColliders = 1;
		if(boostAvailable)
			++numColliders;
		if(hasSuperCharger)
			++numColliders;
		m_colliders = new MeshCollider[numColliders];

		// sprite collider used for wind calc
		if(null == m_spriteGO.collider)
			Debug.LogError("Failed to find sprite collider!");
		if(null == m_damagedSpriteGO.collider)
			Debug.LogError("Failed to find sprite collider!");
		
		m_colliders[0] = (MeshCollider)m_spriteGO.collider;
		// With the defaults, 2.5 / 0.2 = 12.5, which scales each projected face area in ApplyWind.
		m_colliderDepthMultiplier = m_vehicleDepth/m_colliderDepth;
		
		// shape in front (rocket)
		int colArrayIndex = 1;
		if(boostAvailable)
		{
			if(null == rocketGO.collider)
				Debug.LogError("Failed to find rocket collider!");
			m_colliders[colArrayIndex] = (MeshCollider)rocketGO.collider;
			++colArrayIndex;
		}
		
		// shape behind (supercharger)
		if(hasSuperCharger)
		{
			if(null == superChargerGO.collider)
				Debug.LogError("Failed to find Supercharger collider!");
			m_colliders[colArrayIndex] = (MeshCollider)superChargerGO.collider;
		}

		// Must follow the assignment of m_colliders[0] above, because the body normals are read
		// from that slot.
		CalcColliderNormals();
		
		if(m_rider)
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
		return AreAllWheelsInAir() && !m_touchingSomething;
	}
	
	public bool AllFrontWheelsOffGround()
	{
		// With no front wheels, this returns true.
		foreach(WheelDef wheel in m_freeWheels)
		{
			if(wheel.m_frontWheel && wheel.IsGround())
				return false;
		}
		
		foreach(WheelDef wheel in m_driveWheels)
		{
			if(wheel.m_frontWheel && wheel.IsGround())
				return false;
		}
		
		return true;
	}
	
	public bool AllBackWheelsOffGround()
	{
		foreach(WheelDef wheel in m_driveWheels)
		{
			if(!wheel.m_frontWheel && wheel.IsGround())
				return false;
		}
		
		foreach(WheelDef wheel in m_freeWheels)
		{
			if(!wheel.m_frontWheel && wheel.IsGround())
				return false;
		}
		
		return true;
	}
	
	private bool AllWheelContacts(ContactPoint[] contactPoints)
	{
		foreach(ContactPoint contactPoint in contactPoints)
		{
			// A contact counts as a wheel contact if either collider is exactly of type
			// WheelCollider or tagged "Wheel". The first contact that is neither makes the result
			// false.
			if(typeof(WheelCollider) != contactPoint.thisCollider.GetType() && typeof(WheelCollider) != contactPoint.otherCollider.GetType()
				&& !contactPoint.thisCollider.CompareTag("Wheel") && !contactPoint.otherCollider.CompareTag("Wheel"))
				return false;
		}
		return true;
	}
	
	private bool CollidedWithRoadVehicle(ContactPoint[] contactPoints)
	{
		foreach(ContactPoint contactPoint in contactPoints)
		{
			if(contactPoint.thisCollider.CompareTag("RoadVehicle") || contactPoint.otherCollider.CompareTag("RoadVehicle"))
				return true;
		}
		return false;
	}
	
	private bool CollisionNotWithMoveableObstacle(ContactPoint[] contactPoints)
	{
		foreach(ContactPoint contactPoint in contactPoints)
		{
			// Returns true at the first contact where neither side carries the MoveableObstacle
			// tag.
			if(!contactPoint.thisCollider.CompareTag("MoveableObstacle") && !contactPoint.otherCollider.CompareTag("MoveableObstacle"))
				return true;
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
		m_engine.SetAccelerator(true);
	}
	
	public void ReleaseAccelerator()
	{
		m_accelerating = false;
		m_engine.SetAccelerator(false);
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
		// Releasing the accelerator means braking and accelerating flags are never both set
		// through this call.
		ReleaseAccelerator();
		SetBrakeTorque(m_brakeTorque);
		if(m_trailer)
			m_trailer.ApplyBrakes();
	}
	
	public void ReleaseBrakes()
	{
		m_braking = false;
		SetBrakeTorque(0.0f);
		if(m_trailer)
			m_trailer.ReleaseBrakes();
	}
	
	public bool IsRocketAvailable()
	{
		return m_rocketState == RocketState.RocketsAvailable || RocketState.RocketsActive == m_rocketState;
	}
	
	public bool IsRocketActive()
	{
		return RocketState.RocketsActive == m_rocketState;
	}
	
	public void ActivateRocket()
	{
		// Only logs; the state still becomes active afterwards.
		if(m_rocketState != RocketState.RocketsAvailable)
			Debug.LogError("ActiveRocket called when rockets not available!");
		
		m_rocketState = RocketState.RocketsActive;
		m_rocketFXEmitter.emit = true;
		if(this.m_soundOn)
		{
			Vector3 carPos = m_transform.position;
			SoundSystem soundSystem = SoundSystem.m_singleton;
			this.m_rocketSoundPtr = soundSystem.StartEvent(this.m_rocketSoundGroup, this.m_rocketSoundEvent);
			soundSystem.SetEvent3DAttributes(m_rocketSoundPtr, carPos);
		}
	}
	
	public void DeactivateRocket()
	{
		if(m_rocketState == RocketState.RocketsActive)
		{
			// Returning to Available keeps the remaining timer, so the rocket can be reactivated.
			m_rocketState = RocketState.RocketsAvailable;
			m_rocketFXEmitter.emit = false;
			if(this.m_soundOn)
			{
				SoundSystem.m_singleton.StopEvent(m_rocketSoundPtr);
			}
		}
	}
	
	public float GetDriveWheelRPM()
	{
		float rpm = 0.0f;
		for(int i=0; i<m_driveWheels.Length; i++)
		{
			rpm += m_driveWheels[i].GetRPM();
		}
		// Returns the mean across drive wheels. Example: 300 and 500 give 400.
		rpm /= m_driveWheels.Length;
		return rpm;
	}
	
	public float GetDriveWheelRadius()
	{
		// Only the first drive wheel's radius is used.
		return m_driveWheels[0].GetRadius();
	}
	
	public bool AnyWheelGrounded()
	{
		for(int i=0; i<m_freeWheels.Length; i++)
		{
			if(m_freeWheels[i].IsGround())
				return true;
		}
		
		for(int i=0; i<m_driveWheels.Length; i++)
		{
			if(m_driveWheels[i].IsGround())
				return true;
		}
		return false;
	}
	
	public bool AreAllDriveWheelsInAir()
	{
		// With no drive wheels, this returns true.
		for(int i=0; i<m_driveWheels.Length; i++)
		{
			if(m_driveWheels[i].IsGround())
				return false;
		}
		return true;
	}
	
	public bool AreAllDriveWheelsGrounded()
	{
		for(int i=0; i<m_driveWheels.Length; i++)
		{
			if(!m_driveWheels[i].IsGround())
				return false;
		}
		return true;
	}
	
	public bool AreAllWheelsInAir()
	{
		for(int i=0; i<m_driveWheels.Length; i++)
		{
			if(m_driveWheels[i].IsGround())
				return false;
		}
		for(int i=0; i<m_freeWheels.Length; i++)
		{
			if(m_freeWheels[i].IsGround())
				return false;
		}
		return true;
	}
	
	public bool AreAllWheelsGrounded()
	{
		for(int i=0; i<m_freeWheels.Length; i++)
		{
			if(!m_freeWheels[i].IsGround())
				return false;
		}
		for(int i=0; i<m_driveWheels.Length; i++)
		{
			if(!m_driveWheels[i].IsGround())
				return false;
		}
		return true;
	}
	
	public void Eject(bool applyBrakes)
	{
		DisableRider();
		if(applyBrakes)
			ApplyBrakes();
		else
		{
			ReleaseAccelerator();
			ReleaseBrakes();
		}
	}
	
	public void SetTrailer(Car trailer)
	{
		m_trailer = trailer;
	}
	
	private void SetBrakeTorque(float brakeTorque)
	{
		// Every wheel, free and drive, gets the same torque.
		for(int i=0; i<m_freeWheels.Length; i++)
			m_freeWheels[i].SetBrakeTorque(brakeTorque);
		
		for(int i=0; i<m_driveWheels.Length; i++)
			m_driveWheels[i].SetBrakeTorque(brakeTorque);
	}
	
	public Transform GetExplodeFXLocator()
	{
		return m_explodeFXLocatorT;
	}
	
	private bool GetFrontWheelContactNormal(out Vector3 normal)
	{
		// Free wheels are searched before drive wheels, and the first front wheel with contact
		// supplies the normal. The output is the zero vector when no front wheel has contact.
		foreach(WheelDef wheel in m_freeWheels)
		{
			if(wheel.m_frontWheel && wheel.GetContactNormal(out normal))
				return true;
		}
		
		foreach(WheelDef wheel in m_driveWheels)
		{
			if(wheel.m_frontWheel && wheel.GetContactNormal(out normal))
				return true;
		}
		
		normal = Vector3.zero;
		return false;
	}
	
	private bool GetRearWheelContactNormal(out Vector3 normal)
	{
		foreach(WheelDef wheel in m_freeWheels)
		{
			if(!wheel.m_frontWheel && wheel.GetContactNormal(out normal))
				return true;
		}

		foreach(WheelDef wheel in m_driveWheels)
		{
			if(!wheel.m_frontWheel && wheel.GetContactNormal(out normal))
				return true;
		}
		
		normal = Vector3.zero;
		return false;
	}
	
	private bool ShouldActivateAntiMono()
	{
		// only activate if all front wheels are off the ground and a rear wheel has contact
		if(!AllFrontWheelsOffGround())
			return false;
		
		Vector3 rearWheelNormal;
		if(!GetRearWheelContactNormal(out rearWheelNormal))
			return false;
		
		// normal is in the wrong direction
		if(0.0f > Vector3.Dot(rearWheelNormal, m_rigidbody.transform.forward))
			return false;
		
		// only activate on surfaces at least as steep as the anti-mono angle
		float normalUpDot = Vector3.Dot(rearWheelNormal, m_rigidbody.transform.up);
		// Example: a dot of 0.90, about 26 degrees of tilt, is at or below 0.940, so the assist
		// activates.
		return m_antiMonoDot >= normalUpDot;
	}
	
	public bool IsAntiMonoActive()
	{
		// Uses the same test FixedUpdate applies, but only while the accelerator flag is set.
		if(!m_accelerating)
			return false;
		
		return ShouldActivateAntiMono();
	}
	
	private bool ShouldActivateAntiEndo()
	{
		// only activate if all rear wheels are off the ground and a front wheel has contact
		if(!AllBackWheelsOffGround())
			return false;
		
		Vector3 frontWheelNormal;
		if(!GetFrontWheelContactNormal(out frontWheelNormal))
			return false;
		
		// normal is in the wrong direction
		if(0.0f > Vector3.Dot(frontWheelNormal, m_rigidbody.transform.forward*-1f))
			return false;
		
		// only activate on surfaces at least as steep as the anti-endo angle
		float normalUpDot = Vector3.Dot(frontWheelNormal, m_rigidbody.transform.up);
		return m_antiEndoDot >= normalUpDot;
	}
	
	public bool IsAntiEndoActive()
	{
		if(!m_braking)
			return false;
		
		return ShouldActivateAntiEndo();
	}
	
	private void DisableRider()
	{
		if(m_riderGO)
		{
			m_riderGO.SetActive(false);
			// The stored centre of mass is reapplied once the rider is hidden.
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
		// The time left keeps its value after exhaustion or deactivation; Reset refills it only
		// when boost is available.
		return this.m_rocketTimer;
	}
	
	public bool CanBeExploded()
	{
		return m_canBeExploded;
	}
	
	
	/// <summary>
	/// Wraps one looping sound event and ties its playback to grounded state. Update starts the
	/// event when the car touches down, moves it while grounded, and stops it when the car leaves
	/// the ground; speed reaches the event through its Speed parameter.
	/// </summary>
	private class RoadNoise
	{
		public RoadNoise()
		{
		}
		
		public void Init(string sound)
		{
			this.m_sound = sound;
		}
		
		public void Start(Vector3 pos)
		{
			this.m_bPlaying = true;
			this.m_pos = pos;
			SoundSystem soundSystem = SoundSystem.m_singleton;
			this.m_roadSoundPtr = soundSystem.StartEvent(m_roundSoundGroup, this.m_sound);
			soundSystem.SetEvent3DAttributes(this.m_roadSoundPtr, pos);
			
			// Start fetches the parameter handle each time it starts the event, so SetSpeed always
			// writes to the current event.
			this.m_speedParameter = soundSystem.GetEventParameter(this.m_roadSoundPtr, "Speed");
		}
		
		public void Stop()
		{
			this.m_bPlaying = false;
			SoundSystem.m_singleton.StopEvent(this.m_roadSoundPtr);
		}
		
		public void Activate(RoadNoise otherRoadNoise)
		{
			// The ground state and position are copied from the other loop, but its speed only
			// when grounded; otherwise this loop is not playing and keeps its own stored speed.
			bool onGround = otherRoadNoise.m_onGround;
			Update(onGround, otherRoadNoise.m_pos);
			if(onGround)
				SetSpeed(otherRoadNoise.m_speed);
		}
		
		public void Deactivate()
		{
			Update(false, this.m_pos);
		}
		
		public void SetPosition(Vector3 pos)
		{
			this.m_pos = pos;
			if(this.m_bPlaying)
				SoundSystem.m_singleton.SetEvent3DAttributes(this.m_roadSoundPtr, this.m_pos);
		}
		
		public void SetSpeed(float speed)
		{
			this.m_speed = speed;
			// While silent, the speed is only stored and not sent to the sound system.
			if(this.m_bPlaying)
				SoundSystem.m_singleton.SetEventParameterValue(this.m_speedParameter, speed);
		}
		
		public void Update(bool onGround, Vector3 pos)
		{
			if(onGround)
			{
				if(!this.m_onGround)
					Start (pos);
				else
					SetPosition(pos);
			}
			else if(!onGround && this.m_onGround)
			{
				Stop();
			}
			// This is recorded after the transitions so the next call can detect a change between
			// grounded and airborne.
			m_onGround = onGround;
		}
		
		private bool m_bPlaying;
		private string m_sound;
		private Vector3 m_pos;
		private float m_speed;
		private bool m_onGround;
		private System.IntPtr m_roadSoundPtr;
		private System.IntPtr m_speedParameter;
		private int m_roundSoundGroup = 1;
	}
	
	/// <summary>
	/// NoRockets is set by Reset without boost. Reset with boost gives RocketsAvailable,
	/// ActivateRocket and DeactivateRocket move between RocketsAvailable and RocketsActive, and
	/// RocketsActive becomes RocketsExhausted when the timer runs out.
	/// </summary>
	private enum RocketState
	{
		NoRockets,
		RocketsAvailable,
		RocketsActive,
		RocketsExhausted
	};
}
