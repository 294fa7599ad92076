using UnityEngine;

/// <summary>
/// Pooled stunt man that stands on the ground: created once from m_prefab (set by the subclass
/// before Awake), hidden until Spawn finds ground tagged Ground below the given position.
/// </summary>
public class StuntManGroundSpawner : MonoBehaviour
{
	public float m_groundCheckHeight = 10.0f;	// how far above the position the ground search starts

	protected GameObject m_prefab;
	protected GameObject m_stuntManGO;

	protected virtual void Awake()
	{
		if (null == m_prefab)
		{
			Debug.LogError("Missing stunt man prefab on " + gameObject.name);
		}
		m_stuntManGO = Instantiate(m_prefab) as GameObject;
		m_stuntManGO.transform.parent = transform;
		m_stuntManGO.SetActive(false);
	}

	protected virtual void OnDestroy()
	{
		Destroy(m_stuntManGO);
		m_stuntManGO = null;
	}

	// Stands the stunt man on the highest ground below pos; false when there is none.
	public virtual bool Spawn(Vector3 pos)
	{
		Vector3 from = pos + Vector3.up * m_groundCheckHeight;
		RaycastHit[] hits = Physics.RaycastAll(from, Vector3.down, 2.0f * m_groundCheckHeight);
		float minDist = float.MaxValue;
		foreach (RaycastHit hit in hits)
		{
			if (hit.collider.CompareTag("Ground") && hit.distance < minDist)
			{
				minDist = hit.distance;
				pos = hit.point;
			}
		}
		if (float.MaxValue == minDist)
		{
			return false;
		}
		m_stuntManGO.transform.position = pos;
		m_stuntManGO.SetActive(true);
		return true;
	}

	public virtual void ResetSpawner()
	{
		m_stuntManGO.SetActive(false);
	}

	public bool IsSpawned()
	{
		return m_stuntManGO.activeSelf;
	}
}
