/*
 * Rebuilds a text readout each frame from a Car and its Engine: drive speed, gear, RPM, axle
 * torque and four state flags. Reset must be called with both references before the first Update,
 * because Update uses them without checks.
 */
using UnityEngine;

public class CarUI : MonoBehaviour
{
    Car m_car;
    Engine m_engine;

    public void Reset(Car car, Engine engine)
    {
        this.m_car = car;
        this.m_engine = engine;
    }

	// Update is called once per frame
	void Update()
	{
		// Wheel RPM times 2πr gives metres per minute, and ×60 ×0.001 turns that into km/h, which
		// matches the label despite the variable name. For example, 500 RPM at radius 0.3 gives
		// about 56.5.
		float driveSpeedMetersPerSecond = m_car.GetDriveWheelRPM() * Mathf.PI * 2 *
		                                  m_car.GetDriveWheelRadius() * 0.001f * 60;
		// Negative wheel spin from reversing is shown as 0.
		driveSpeedMetersPerSecond = Mathf.Max(0, driveSpeedMetersPerSecond);

        var rpm = m_engine.GetRPM();
        var axleTorque = m_engine.GetAxleTorque();
        var accelerating = m_car.IsAccelerating();
        var braking = m_car.IsBraking();
        var antiMono = m_car.IsAntiMonoActive();
        var antiEndo = m_car.IsAntiEndoActive();

        this.guiText.text = Mathf.RoundToInt(driveSpeedMetersPerSecond) + "km/h\n" +
                            m_engine.GetGearString() +
                            "\nRPM " + rpm + "\n" +
                            "AxleTorque " + axleTorque + "\n" +
                            "Accel " + accelerating + "\n" +
                            "Braking " + braking + "\n" +
                            "Anti-mono " + antiMono + "\n" +
                            "Anti-endo " + antiEndo;
    }
}
