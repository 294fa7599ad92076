using UnityEngine;

// Handle drawn on one end of a ramp while it is being placed; the ramp moves it to the end.
public class ControlPoint : MonoBehaviour
{
	public void SetPosition(Vector3 position)
	{
		transform.position = position;
	}
}
