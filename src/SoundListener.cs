/*
 * Each frame this copies the camera's position and orientation into the sound system's 3D listener
 * and caches the position for GetPos.
 */
using UnityEngine;

public class SoundListener : MonoBehaviour
{
	Vector3 m_pos = Vector3.zero;  
    
	void Update()
	{
        CameraController cameraController = CameraController.m_sSingleton;
        // With no CameraController, the listener and the cached position keep their last values,
        // which is Vector3.zero before any camera exists.
        if( cameraController )
        {
            Camera cam = cameraController.GetCamera();
            Transform camTransform = cam.transform;
            Vector3 pos = camTransform.position;
            
            m_pos = pos;
            
            SoundSystem.m_singleton.Set3DListenerAttributes( pos, camTransform.forward, camTransform.up );
        }
	}	
    
    public Vector3 GetPos()
    {
        return m_pos;
    }
}
