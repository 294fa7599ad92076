/*
 * Shows the 0-100m and stopping times on two text lines.
 */
using UnityEngine;

public class TimingUI : MonoBehaviour
{
	public void UpdateText(float accelTime, float brakeTime) {
		guiText.text = "0-100m " + accelTime + "\nStop " + brakeTime;
	}
}
