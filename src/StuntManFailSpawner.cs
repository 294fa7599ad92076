using UnityEngine;

/// <summary>
/// The failed stunt man: stands up on the ground and walks off along z, turning around when a
/// TurnAroundTrigger reports him (his prefab is tagged StuntManFail).
/// </summary>
public class StuntManFailSpawner : StuntManGroundSpawner
{
	public GameObject m_stuntManFailPrefab;
	public float m_walkSpeed = 1.5f;

	private Transform m_stuntManT;
	private float m_direction = 1.0f;

	protected override void Awake()
	{
		m_prefab = m_stuntManFailPrefab;
		base.Awake();
		m_stuntManT = m_stuntManGO.transform;
	}

	void Update()
	{
		if (IsSpawned())
		{
			m_stuntManT.position += Vector3.forward * (m_direction * m_walkSpeed * Time.deltaTime);
		}
	}

	public override bool Spawn(Vector3 pos)
	{
		if (0.0f > m_direction)
		{
			StuntManFailTurnAround();
		}
		return base.Spawn(pos);
	}

	public void StuntManFailTurnAround()
	{
		m_direction = -m_direction;
		m_stuntManT.Rotate(Vector3.up, 180.0f);
	}
}
