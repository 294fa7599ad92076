/*
 * Places the camera at the car position plus offset, keeping its own x.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
	public Vector3 m_vehicleOffset;

	public void UpdatePos(Vector3 carPos) {
		carPos.x = transform.position.x;
		transform.position = carPos + m_vehicleOffset;
	}
}
