using UnityEngine;

/// <summary>
/// Moves this object along Z by a fraction of the camera's Z movement each frame, so a multiplier
/// below 1 makes the layer lag behind and look farther away.
/// </summary>
public class ParallaxScrolling : MonoBehaviour
{
    private Transform m_transform;
    private float m_lastCameraPositionZ;              
    public float m_cameraMovementMultiplier = 0.5f;  

    /// <summary>
    /// Re-reading the camera Z on enable stops a jump from camera movement that happened while
    /// disabled.
    /// </summary>
    void OnEnable()
    {
        // Cache our Transform.
        m_transform = transform;

        Camera camera = CameraController.m_sSingleton.GetCamera();
        
        // Save last camera Z position to track movement amount of last frame.
        m_lastCameraPositionZ = camera.transform.position.z;
    }
    
    /// <summary>
    /// Runs in LateUpdate so the camera has already moved this frame and the full delta is applied
    /// at once.
    /// </summary>
    void LateUpdate()
    {
        Camera camera = CameraController.m_sSingleton.GetCamera();
        
        // For all moving objects, make it move but add the parallax scrolling multiplier creating the depth illusion 
        float cameraPosZ = camera.transform.position.z;
        float cameraMovementZDifference = cameraPosZ - m_lastCameraPositionZ;

        Vector3 pos = m_transform.position;
        // With multiplier 0.5, a camera step of 2 units moves the layer 1 unit; 1 keeps it fixed
        // relative to the camera, 0 leaves it still in the world.
        pos.z += cameraMovementZDifference * m_cameraMovementMultiplier;
        m_transform.position = pos;

        // Save last camera movement position.
        m_lastCameraPositionZ = cameraPosZ;
    }
}
