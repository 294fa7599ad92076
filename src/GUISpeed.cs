/*
 * Shows the car's speed as text, computed each LateUpdate from drive wheel RPM and radius after
 * finding the game controller by name.
 */
using UnityEngine;

public class GUISpeed : MonoBehaviour
{
	void LateUpdate()
	{
		GameObject gameControllerGO = GameObject.Find("Game Controller");
		if (null == gameControllerGO)
		{
			Debug.LogError("Can't find the game controller!");
		}

		GameController gameController = gameControllerGO.GetComponent<GameController>();
		if (null == gameController)
		{
			Debug.LogError("Can't find the game controller component!");
		}

		Car car = gameController.GetCar();
		if (null != car)
		{
			// RPM times circumference 2πr gives distance per minute, and × 60 × 0.001 turns metres
			// into km/h; for example, 1000 rpm at 0.3 m gives about 113 km/h, and negative values
			// show as 0.
			float kmh = car.GetDriveWheelRPM() * 2 * Mathf.PI * car.GetDriveWheelRadius() * 0.001f * 60;
			kmh = Mathf.Max(0, kmh);

			guiText.text = Mathf.RoundToInt(kmh) + "km/h";
		}
	}
}
