/*
 * Writes the best and current times to the attached GUIText, showing "N/A" until a positive best
 * time exists.
 */
using UnityEngine;

public class DragRaceTimingUI : MonoBehaviour
{
	public void UpdateText(float bestTime, float currentTime)
	{
		guiText.text = "Best " + (0 < bestTime? bestTime.ToString("00.000"): "N/A") +
			"\nCurrent " + currentTime.ToString("00.000");
	}
}
