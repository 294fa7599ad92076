/*
 * Drives a two-wheel vehicle from player input on each physics step. The horizontal axis becomes
 * motor torque on the back wheel only, Space brakes both wheels equally, and R lifts the object
 * one unit and clears its rotation. Start must run first so both wheel collider references are
 * cached.
 */
using UnityEngine;

public class CarController : MonoBehaviour {

    public GameObject m_frontWheel;

    public GameObject m_backWheel;

    private WheelColliderSource m_frontWheelCollider;

    private WheelColliderSource m_backWheelCollider;

    public void Start()
    {
        m_frontWheelCollider = m_frontWheel.GetComponent<WheelColliderSource>();
        m_backWheelCollider = m_backWheel.GetComponent<WheelColliderSource>();
    }

    public void FixedUpdate()
    {
        // The axis runs from -1 to 1, so torque runs from -150 to 150, and a negative input drives
        // the wheel backwards.
        float motorTorque = Input.GetAxis("Horizontal") * 150; 

        m_backWheelCollider.MotorTorque = motorTorque;

        if (Input.GetKey(KeyCode.Space))
        {
            m_backWheelCollider.BrakeTorque = 350;
            m_frontWheelCollider.BrakeTorque = 350;
        }
        else
        {
            m_backWheelCollider.BrakeTorque = 0;
            m_frontWheelCollider.BrakeTorque = 0;
        }

        if (Input.GetKey(KeyCode.R))
        {
            // Lifting by one unit before zeroing rotation gives an overturned car room to settle
            // upright.
            this.transform.position = this.transform.position + Vector3.up;
            this.transform.rotation = Quaternion.identity;		
        }
    }

}
