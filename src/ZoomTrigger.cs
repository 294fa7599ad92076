/*
 * Camera zoom trigger: counts overlapping colliders of the player (while not ejected) or the stunt
 * man and calls CameraController.ZoomTo only when the count goes from 0 to 1; ResetObstacle clears
 * the count so the zoom can fire again.
 */
using UnityEngine;

public class ZoomTrigger : Obstacle 
{
	public float 	m_zoomToSize 		= 20;
	public float 	m_duration 			= 1;
	public bool 	m_useVehicleOffset;
	public Vector3	m_vehicleOffset 	= new Vector3(0, 2.5f, 5);
	public bool 	m_useStuntManOffset;
	public Vector3	m_stuntManOffset	= new Vector3(0, -2.5f, 0);
	
	/// <summary>
	/// Lower bound checked only in Awake.
	/// </summary>
	private float m_minZoomSize = 10;
	
	/// <summary>
	/// Number of qualifying colliders inside; a vehicle with several colliders zooms once, not once
	/// per collider.
	/// </summary>
	private int m_touchCount;
	private GameController m_gameController;
	
	protected override void Awake()
	{
		if (m_zoomToSize < m_minZoomSize)
		{
			Debug.LogError("ZoomTrigger Zoom To Size must be greater than or equal to " + m_minZoomSize);
		}
		
		if (m_duration < 0)
		{
			Debug.LogError("ZoomTrigger Duration must be greater than zero");
		}
		
		GameObject gameControllerGO = GameObject.Find("Game Controller");
		m_gameController = gameControllerGO.GetComponent<GameController>();
	}
	
	void OnTriggerEnter(Collider other)
	{
		GameObject otherGO = other.gameObject;
		
		if ((otherGO.CompareTag("Player") && !m_gameController.IsEjected()) || otherGO.CompareTag("StuntMan"))
		{
			m_touchCount++;

			if (1 == m_touchCount)
			{
				CameraController.m_sSingleton.ZoomTo(
					m_zoomToSize, 
					m_duration, 
					m_useVehicleOffset, 
					m_vehicleOffset, 
					m_useStuntManOffset,
					m_stuntManOffset);
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		GameObject otherGO = other.gameObject;
		
		// The greater-than-zero guard keeps the count from going negative.
		if (((otherGO.CompareTag("Player") && !m_gameController.IsEjected()) || otherGO.CompareTag("StuntMan")) && m_touchCount > 0)
		{
			m_touchCount--;
		}
	}
	
	public override void ResetObstacle(Score score)
	{
		m_touchCount = 0;
	}
}
