using UnityEngine;

/// <summary>
/// The stunt man riding a vehicle. He leans with the player's tilt (-1 back while accelerating, 1
/// forward while braking, 0 upright), one pose object each, and reports his head and shoulder so
/// the vehicle can sweep for a head hit.
/// </summary>
public class Rider : MonoBehaviour
{
	public GameObject[] m_poses;		// one per state -1, 0, 1: lean back, upright, lean forward
	public bool m_checkHead = true;
	public Transform m_head;
	public Transform m_shoulder;

	private int m_tilt = 0;

	protected virtual void Awake()
	{
		if (3 != m_poses.Length)
		{
			Debug.LogError("Rider needs 3 poses on " + gameObject.name);
		}
		if (m_checkHead && (null == m_head || null == m_shoulder))
		{
			Debug.LogError("Missing head or shoulder on " + gameObject.name);
		}
	}

	public bool NeedCheckHead()
	{
		return m_checkHead;
	}

	// World positions; the vehicle sweeps from the shoulder to the head.
	public void CalcHeadPos(out Vector3 headPos, out Vector3 shoulderPos)
	{
		headPos = m_head.position;
		shoulderPos = m_shoulder.position;
	}

	/// <summary>
	/// Shows the pose for the tilt; returns true when it changed, as the body's colliders changed.
	/// </summary>
	public bool UpdateState(int tilt)
	{
		if (tilt == m_tilt)
		{
			return false;
		}
		ShowPose(tilt);
		return true;
	}

	public void ResetHead()
	{
		ShowPose(0);
	}

	private void ShowPose(int tilt)
	{
		m_tilt = tilt;
		for (int i = 0; i < m_poses.Length; ++i)
		{
			m_poses[i].SetActive(i == tilt + 1);
		}
	}
}
