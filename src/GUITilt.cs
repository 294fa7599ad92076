/*
 * Shows the accelerometer vector and device orientation as text, refreshed every frame.
 */
using UnityEngine;

public class GUITilt : MonoBehaviour
{
	void Update()
	{
		guiText.text = Input.acceleration.ToString() + " " + Input.deviceOrientation;
	}
}
