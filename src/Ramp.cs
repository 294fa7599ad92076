using UnityEngine;
using System;

/// <summary>
/// Ramp placement inside a box zone: the player drags between a base point and the current point,
/// and two ramp instances are used alternately so each update writes to the hidden one before
/// swapping.
/// </summary>
public class Ramp : MonoBehaviour
{
    public GameObject   m_rampPrefab;
    public GameObject   m_jumpTrigger;
    public GameObject   m_controlPoint1GO;
    public GameObject   m_controlPoint2GO;
    
    Vector3             m_rampZonePos = Vector3.zero;
    Vector3             m_rampZoneHalfSize = Vector3.zero;
    Vector3             m_touchPos = Vector3.zero;
    
    int                 m_activeRampIdx;
    
    GameObject          m_activeRamp;
    Transform           m_activeRampT;
    GameObject[]        m_ramps;
    Transform[]         m_rampTs;
    float               m_rampHalfWidth;

    /// <summary>
    /// Screen-pixel distance within which a touch grabs a ramp end; scaled per platform in Awake.
    /// </summary>
    float               m_reposDist = 88.0f;            // The distance in pixels to allow grabbing/moving of ramp
    bool                m_haveTouchPos;
    float               m_minRampLength = 0.5f;
    float               m_pixelPadding = 40.0f;            // The extra distance in pixels to allow the player to start dragging the ramp
    BoxCollider         m_bounds;

    ControlPoint        m_controlPoint1;
    ControlPoint        m_controlPoint2;

    /// <summary>
    /// Sound event handle; zero until a drag sound has started.
    /// </summary>
    IntPtr              m_dragSoundPtr = (IntPtr)0;
    IntPtr              m_dragHeightParam;
    /// <summary>
    /// Unity touch fingerId of the dragging finger; -1 means none assigned.
    /// </summary>
    int                 m_fingerId = -1;

    int                 m_soundEventGroup = 3;
    string              m_soundEventName = "Ramp";

    public enum ClosestControlPoint
    {
        None,
        Start,
        End
    };

    void Awake()
    {
        // The zone is fixed at its Awake position; moving the zone later is not tracked.
        m_rampZonePos = transform.position;

        // Cache out box collider
        m_bounds = GetComponent<BoxCollider>();
        if(null == m_bounds)
            Debug.LogError("Missing box collider on ramp zone!");

        // Calculate half sizes
        m_rampZoneHalfSize = m_bounds.size * 0.5f;
        
        // Sanity check the ramp
        if(null == m_rampPrefab)
            Debug.LogError("Missing ramp prefab");

        // Create ramps
        m_ramps = new GameObject[2];
        m_rampTs = new Transform[2];
        for(int i = 0; i < 2; ++i)
        {
            // Instantiate our two ramps
            m_ramps[i] = Instantiate(m_rampPrefab, Vector3.zero, Quaternion.identity) as GameObject;

            // Cache the transform for easy access
            m_rampTs[i] = m_ramps[i].transform;
        }

        // Set our initial active ramp 
        m_activeRamp = m_ramps[m_activeRampIdx];
        m_activeRampT = m_rampTs[m_activeRampIdx];

        // Cache half width of the ramp
        m_rampHalfWidth = m_activeRampT.localScale.x * 0.5f;

        // Initialize all to not be visible
        m_ramps[0].SetActive(false);
        m_ramps[1].SetActive(false);

        if(null == m_jumpTrigger)
            Debug.LogError("Missing jump trigger");

        // Sanity check control points
        if(null == m_controlPoint1GO)
            Debug.LogError("Missing Control Point 1!");
        m_controlPoint1 = m_controlPoint1GO.GetComponent<ControlPoint>();
        if(null == m_controlPoint1)
            Debug.LogError("Missing Control Point 1 component!");

        // Start as off
        m_controlPoint1GO.SetActive(false);

        if(null == m_controlPoint2GO)
            Debug.LogError("Missing Control Point 2!");
        m_controlPoint2 = m_controlPoint2GO.GetComponent<ControlPoint>();
        if(null == m_controlPoint2)
            Debug.LogError("Missing Control Point 2 component!");

        // Start as off
        m_controlPoint2GO.SetActive(false);

        // Add extra padding for retina
        if(Platforms.IsRetina)
            m_pixelPadding *= 2.0f;

        // Adjust re-position distance for platform
        if(Platform.iPhone == Platforms.platform)
            m_reposDist *= 0.5f;
        else if(Platform.iPadRetina == Platforms.platform)
            m_reposDist *= 2.0f;
        else if(Platform.Android == Platforms.platform)
            m_reposDist = ((float)(Screen.dpi) / 320.0f) * m_reposDist;
    }

    void OnDestroy()
    {
        // Remove drag sound
        StopDragSound();

        // Destroy Ramps
        Destroy(m_ramps[0]);
        Destroy(m_ramps[1]);
        m_ramps[0] = null;
        m_ramps[1] = null;
    }

    void UpdateControlPointPositions()
    {
        // Forward end of the ramp: centre plus half its Z length along its facing.
        Vector3 ramp1 = m_activeRampT.position + (m_activeRampT.forward * m_activeRampT.localScale.z * 0.5f);
        m_controlPoint1.SetPosition(ramp1);

        Vector3 ramp2 = m_activeRampT.position - (m_activeRampT.forward * m_activeRampT.localScale.z * 0.5f);
        m_controlPoint2.SetPosition(ramp2);
    }

    public void ResetRamp()
    {
        // Only an already placed ramp gets its handles back; nothing happens before the first
        // placement.
        if(m_activeRamp.activeSelf)
        {
            // Disable ramp collider during setup
            m_activeRamp.collider.enabled = false;

            // Start control points
            m_controlPoint1GO.SetActive(true);
            m_controlPoint2GO.SetActive(true);
            UpdateControlPointPositions();
        }
    }

    public void PrepareForGo()
    {
        if(false == m_activeRamp.activeSelf)
            Debug.LogError("Ramp.PrepareForGo() ramp not active!");

        // Stop ramp drag sound
        StopDragSound();

        // get position of jump sensor
        Vector3 currentPos = m_activeRampT.position + (m_activeRampT.forward * (m_activeRampT.localScale.z * 0.5f));
        // Extend height to go off the end of the ramp
        Vector3 jumpTriggerPos = m_jumpTrigger.transform.position;
        // Only Z moves, so the jump trigger sits at the forward end while keeping its own X and Y.
        jumpTriggerPos.z = currentPos.z;
        // reposition jump sensor
        m_jumpTrigger.transform.position = jumpTriggerPos;
    }

    public void MakeSolid()
    {
        if(false == m_activeRamp.activeSelf)
            Debug.LogError("Ramp.MakeSolid() ramp not active!");

        // Use ends for final locked in ramp state
        Vector3 pointA = m_activeRampT.position + (m_activeRampT.forward * m_activeRampT.localScale.z * 0.5f);
        Vector3 pointB = m_activeRampT.position - (m_activeRampT.forward * m_activeRampT.localScale.z * 0.5f);

        // We need to determine which point is lower
        if(pointA.z < pointB.z)
            GroundCheckEndPoint(pointB, pointA);
        else
            GroundCheckEndPoint(pointA, pointB);

        // Re-enable collider
        m_activeRamp.collider.enabled = true;

        // Disable control points
        m_controlPoint1GO.SetActive(false);
        m_controlPoint2GO.SetActive(false);
    }

    /// <summary>
    /// Casts down from just above endPoint to find the nearest Ground hit and, if found, rebuilds
    /// the ramp from startPoint to that hit; no Ground hit leaves the ramp unchanged.
    /// </summary>
    void GroundCheckEndPoint(Vector3 startPoint, Vector3 endPoint)
    {
        // Setup
        Vector3 groundedEndPoint = endPoint;
        Vector3 upBuffer = Vector3.zero;
        // Allow starting point to start within the ground
        float halfRampThickness = (m_activeRampT.localScale.y * 0.5f);
        // Starting half a thickness up lets the ray catch ground that the ramp end already sinks
        // into.
        upBuffer.y += halfRampThickness;
        // Max distance is equal to the distance through the ground to the sky
        float groundDistCheck = 1.0f + halfRampThickness;
        // Start min dist as above max
        float minDist = groundDistCheck + 1.0f;

        Vector3 from = endPoint + upBuffer;
        Vector3 to = Vector3.down;
        RaycastHit[] hits = Physics.RaycastAll(from, to, groundDistCheck);
        for(int i = 0; i < hits.Length; ++i)
        {
            var collide = hits[i].collider;
            if(collide.CompareTag("Ground"))
            {
                float dist = hits[i].distance;
                if(dist < minDist)
                {
                    minDist = dist;
                    groundedEndPoint = hits[i].point;
                }
            }
        }
          
        // Make sure we had a valid move
        if(minDist <= groundDistCheck)
        {
            // Set start point and end point
            m_touchPos = startPoint;
            endPoint = groundedEndPoint;

            // Adjust for center
            endPoint.y -= m_activeRampT.localScale.y * 0.5f;

            // Set to new position
            SetRampPosition(endPoint);
        }
    }

    public void StartDraggingEndPoint()
    {
        if(false == m_activeRamp.activeSelf)
            Debug.LogError("Ramp.StartDraggingEndPoint() ramp not active!");

        // Disable collider
        m_activeRamp.collider.enabled = false;

        // The touch position will act as the base point when dragging
        m_haveTouchPos = true;

        // Start drag sound
        StartDragSound();
    }

    public void StartDraggingStartPoint()
    {
        if(false == m_activeRamp.activeSelf)
            Debug.LogError("Ramp.StartDraggingStartPoint() ramp not active!");

        // Disable collider
        m_activeRamp.collider.enabled = false;

        // Calculate touch pos
        m_touchPos = m_activeRampT.position + (m_activeRampT.forward * m_activeRampT.localScale.z * 0.5f);

        // The touch position will act as the base point when dragging
        m_haveTouchPos = true;

        // Start drag sound
        StartDragSound();
    }

    public bool IsTouchNearRampZone(Vector2 inputPos)
    {
        // Get Camera
        Camera camera = CameraController.m_sSingleton.GetCamera();

        // Convert to world point
        Vector3 pos = camera.ScreenToWorldPoint(inputPos);

        // Set X to be on the edge of the car
        pos.x = m_rampZonePos.x + m_rampHalfWidth;

        // Check if were withing the ramp zone
        if(IsWithinRampZone(pos))
        {
            // Save this as our initial touch position
            m_touchPos = pos;
            m_haveTouchPos = true;

            // Start drag sound
            StartDragSound();
            return true;
        }

        // First touch is not within the ramp zone, don't save initial touch
        m_haveTouchPos = false;

        // Check if we're near, some padding is added to make interaction easier on the user
        return IsNearRampZone(pos);
    }

    float GetDistToPoint(Vector2 pos, Vector3 point)
    {
        // Get Camera
        Camera camera = CameraController.m_sSingleton.GetCamera();

        // Convert to screen point
        Vector2 uiPoint = camera.WorldToScreenPoint(point);

        return Vector2.Distance(pos, uiPoint);
    }

    /// <summary>
    /// Returns the end within m_reposDist pixels of the touch, preferring the forward end on a tie;
    /// a touch far from both ends returns None.
    /// </summary>
    public ClosestControlPoint GetClosestControlPoint(Vector2 inputPos)
    {
        if(false == m_activeRamp.activeSelf)
            return ClosestControlPoint.None;

        // Retrieve ramp ending points
        Vector3 pointA = m_activeRampT.position + (m_activeRampT.forward * m_activeRampT.localScale.z * 0.5f);
        // See how close the touch position is to ramp ending point A
        float distA = GetDistToPoint(inputPos, pointA);

        // Ok same thing for point B
        Vector3 pointB = m_activeRampT.position - (m_activeRampT.forward * m_activeRampT.localScale.z * 0.5f);
        float distB = GetDistToPoint(inputPos, pointB);

        // Find which point is closest
        if(distA <= distB)
        {
            // The forward end (pointA) reports End and the back end reports Start, matching which
            // drag method moves that end.
            if(m_reposDist > distA)
                return ClosestControlPoint.End;
        }
        else
        {
            if(m_reposDist > distB)
                return ClosestControlPoint.Start;
        }

        // Not close enough to dragging anything nice try again
        return ClosestControlPoint.None;
    }

    public bool IsRampActive()
    {
        return m_activeRamp.activeSelf;
    }

    public void SetTouch(int touchIdx)
    {
        // With multi-touch off, the mouse is used and no finger is stored.
        if(Utils.IsMultiTouchEnabled())
        {
            Touch touch = Input.GetTouch(touchIdx);
            m_fingerId = touch.fingerId;
        }
    }

    int GetTouchIdx()
    {
        for(int i = 0; i < Input.touchCount; ++i)
        {
            Touch touch = Input.GetTouch(i);

            if(m_fingerId == touch.fingerId)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Moves the ramp to follow the input and returns true when the drag has ended, including when
    /// the tracked finger is no longer present.
    /// </summary>
    public bool UpdateTouching()
    {
        
        Vector2 inputPos = Input.mousePosition;
        int touchIdx = -1;
        if(Utils.IsMultiTouchEnabled())
        {
            touchIdx = GetTouchIdx();

            // A lost finger is treated as released.
            if(-1 == touchIdx)
            {
                // No touch?
                return true;
            }

            Touch touch = Input.GetTouch(touchIdx);

            inputPos = touch.position;
        }

        // Get Camera
        Camera camera = CameraController.m_sSingleton.GetCamera();

        // Convert to world point
        Vector3 pos = camera.ScreenToWorldPoint(inputPos);

        // Set X to be on the top of the car
        pos.x = m_rampZonePos.x + m_rampHalfWidth;

        // Check if we have a valid hit
        if(IsWithinRampZone(pos))
        {
            // If we hit zone and don't have an initial touch set it
            if(false == m_haveTouchPos)
            {
                m_touchPos = pos;
                m_haveTouchPos = true;

                // Start drag sound
                StartDragSound();
            }

            // Check if this is our first activation
            if(false == m_activeRamp.activeSelf)
            {
                // Turn on and disable collider
                m_activeRamp.SetActive(true);
                m_activeRamp.collider.enabled = false;

                // Start control points
                m_controlPoint1GO.SetActive(true);
                m_controlPoint2GO.SetActive(true);
                UpdateControlPointPositions();
            }
        }
        else if(m_activeRamp.activeSelf)
        {
            // Setup ray
            Ray ray = new Ray(pos, m_touchPos - pos);

            RaycastHit hitInfo;

            // Validate our hit
            if(m_bounds.Raycast(ray, out hitInfo, (m_touchPos - pos).magnitude))
            {
                // Use valid hit
                pos = hitInfo.point;
            }
            else
            {
                // Clamp position within ramp zone bounds
                pos.y = Mathf.Max(pos.y, m_rampZonePos.y - m_rampZoneHalfSize.y);
                pos.y = Mathf.Min(pos.y, m_rampZonePos.y + m_rampZoneHalfSize.y);
                pos.z = Mathf.Max(pos.z, m_rampZonePos.z - m_rampZoneHalfSize.z);
                pos.z = Mathf.Min(pos.z, m_rampZonePos.z + m_rampZoneHalfSize.z);
            }
        } 

        // Update Ramp position
        if(m_activeRamp.activeSelf)
        {
            SetRampPosition(pos);
            UpdateDragSound();
        }

        if(Utils.IsMultiTouchEnabled())
        {
            // An active alert screen ends the touching
            if(AlertScreen.m_singleton.IsActive())
               return true;

            // touchIdx is valid here because the -1 case returned earlier.
            Touch touch = Input.GetTouch(touchIdx);

            return (TouchPhase.Ended == touch.phase || TouchPhase.Canceled == touch.phase);
        }
    
        return Utils.GetMouseButtonUp();
    }

    public void CancelDragging()
    {
        // Stop drag sound
        StopDragSound();
    }

    /// <summary>
    /// Positions the hidden ramp between m_touchPos and currentPos, then makes it the active one;
    /// the old one is disabled only after the new one is fully set.
    /// </summary>
    void SetRampPosition(Vector3 currentPos)
    {
        // Determine which ramp to update
        int swapIdx = (m_activeRampIdx + 1) % 2;
        Transform rampTransform = m_rampTs[swapIdx];

        // Update position and scale of ramp
        rampTransform.position = (m_touchPos + currentPos) * 0.5f;
        float dist = (currentPos - m_touchPos).magnitude;
        // Below the minimum length the facing is kept, since LookAt over near-zero distance gives
        // an unstable direction; length is raised to 0.5.
        if(m_minRampLength <= dist)
        {
            rampTransform.LookAt(currentPos);
        }
        else
        {
            dist = m_minRampLength;
        }

        Vector3 scale = rampTransform.localScale;
        scale.z = dist;

        // Push changes
        rampTransform.localScale = scale;

        // Make sure the current ramp is visible before swapping
        if(false == m_activeRamp.activeSelf)
            Debug.LogError("Trying to swap ramps when not active!");

        // Disable old ramp
        m_activeRamp.SetActive(false);
        
        // Update ramp transform
        m_activeRampIdx = swapIdx;
        
        // Cache new active ramp, makes accessing the gameobject and transform easier for other calls
        m_activeRamp = m_ramps[m_activeRampIdx];
        m_activeRampT = m_rampTs[m_activeRampIdx];

        // Toggle ramps
        m_activeRamp.SetActive(true);

        // Update control points
        UpdateControlPointPositions();
    }

    bool IsWithinRampZone(Vector3 pos)
    {
        // Verify position is within the yZone
        if(pos.y > (m_rampZonePos.y + m_rampZoneHalfSize.y))
            return false;
        else if(pos.y < (m_rampZonePos.y - m_rampZoneHalfSize.y))
            return false;

        // Verify position is within the zZone
        if(pos.z > (m_rampZonePos.z + m_rampZoneHalfSize.z))
            return false;
        else if(pos.z < (m_rampZonePos.z - m_rampZoneHalfSize.z))
            return false;

        // Non failures indicated success
        return true;
    }

    bool IsNearRampZone(Vector3 pos)
    {
        // Calculate our near padding in world space
        Camera camera = CameraController.m_sSingleton.GetCamera();
        // World units per pixel for an orthographic camera, e.g. size 5 over 1000 px is 0.01, so
        // 40 px padding is 0.4 units.
        float pixelSize = camera.orthographicSize * 2.0f / camera.pixelHeight;
        float padding = m_pixelPadding * pixelSize;

        // Verify position is within the yZone
        if(pos.y > (m_rampZonePos.y + (m_rampZoneHalfSize.y + padding)))
            return false;
        else if(pos.y < (m_rampZonePos.y - (m_rampZoneHalfSize.y + padding)))
            return false;

        // Verify position is within the zZone
        if(pos.z > (m_rampZonePos.z + (m_rampZoneHalfSize.z + padding)))
            return false;
        else if(pos.z < (m_rampZonePos.z - (m_rampZoneHalfSize.z + padding)))
            return false;

        // Non failures indicated success
        return true;
    }

    public Vector3 GetRampZonePos()
    {
        return m_rampZonePos;
    }

    public Vector3 GetRampZoneHalfSize()
    {
        return m_rampZoneHalfSize;
    }

    void StartDragSound()
    {
        // Cache
        SoundSystem soundSystem = SoundSystem.m_singleton;

        // Play drag sound
        m_dragSoundPtr = soundSystem.StartEvent(m_soundEventGroup, m_soundEventName);

        // Get the height parameter
        m_dragHeightParam = soundSystem.GetEventParameter(m_dragSoundPtr, "Height");
    }

    void StopDragSound()
    {
        // Stop playing sound
        SoundSystem.m_singleton.StopEvent(m_dragSoundPtr);
    }

    void UpdateDragSound()
    {
        // Ramp can never go below the lowest corner, so we calculate 0 - 1 values for the range of
        // ramp positions
        Vector3 currentPos = m_activeRampT.position + (m_activeRampT.forward * m_activeRampT.localScale.z * 0.5f);

        float lowestY = m_rampZonePos.y - m_rampZoneHalfSize.y;
        float range = m_rampZoneHalfSize.y;

        // Lowest corner gives 0, the middle 0.5 and the top 1, because the full height is twice
        // the half size.
        float percent = 0.5f * (currentPos.y - lowestY) / range;

        // Update drag sound height
        SoundSystem.m_singleton.SetEventParameterValue(m_dragHeightParam,percent);
    }
}
