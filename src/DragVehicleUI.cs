/*
 * Rebuilds a text readout each frame from a DragVehicle and its Engine. DragRaceController calls
 * Reset after each spawn and deactivates this object when the vehicle explodes, since Update uses
 * both references without checks.
 */
using UnityEngine;

public class DragVehicleUI : MonoBehaviour
{
    private DragVehicle m_dragVehicle;
    private Engine m_engine;

    public void Reset(DragVehicle dragVehicle, Engine engine)
    {
        this.m_dragVehicle = dragVehicle;
        this.m_engine = engine;
    }


    void Update()
    {
        // RPM·2πr is metres per minute, and ×60 ×0.001 gives km/h. For example, 1000 RPM at radius
        // 0.35 gives about 132.
        float driveSpeedMetersPerSecond = m_dragVehicle.GetDriveWheelRPM() * Mathf.PI * 2 * m_dragVehicle.GetDriveWheelRadius() * 0.001f * 60;
        // Reverse spin is shown as 0 rather than a negative speed.
        driveSpeedMetersPerSecond = Mathf.Max(0, driveSpeedMetersPerSecond);

        var rpm = m_engine.GetRPM();
        var axleTorque = m_engine.GetAxleTorque();
        var accelerating = m_dragVehicle.IsAccelerating();
        var braking = m_dragVehicle.IsBraking();
        var antiMono = m_dragVehicle.IsAntiMonoActive();
        var antiEndo = m_dragVehicle.IsAntiEndoActive();

        this.guiText.text = Mathf.RoundToInt(driveSpeedMetersPerSecond) + "km/h\n" +
                            m_engine.GetGearString() +
                            "\nRPM " + rpm +
                            "\nAxleTorque " + axleTorque +
                            "\nAccel " + accelerating +
                            "\nBraking " + braking +
                            "\nAnti-mono " + antiMono +
                            "\nAnti-endo " + antiEndo;
    }
}
