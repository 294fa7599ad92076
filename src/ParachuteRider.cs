using UnityEngine;

/// <summary>
/// The stunt man under his parachute: leans with the steering (1 accelerate, -1 brake, 0 none) as
/// a Rider does, with ropes up to the canopy shown once it has opened.
/// </summary>
public class ParachuteRider : Rider
{
	public GameObject m_ropes;

	protected override void Awake()
	{
		m_checkHead = false;	// nothing sweeps for his head
		base.Awake();
		if (null == m_ropes)
		{
			Debug.LogError("Missing ropes on " + gameObject.name);
		}
	}

	public void ShowRopes()		{	m_ropes.SetActive(true);	}
	public void HideRopes()		{	m_ropes.SetActive(false);	}
	public void ResetState()	{	ResetHead();				}
}
