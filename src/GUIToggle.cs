/*
 * Runs a two-position slide toggle: Start spawns a toggle object at the right locator, and the
 * code then moves only its world Z between the cached Z values of the left and right locators.
 * Left and Right are rest states; while a press is held, Update builds a pan speed from touch or
 * mouse motion, and once that speed's X change passes a small threshold the toggle enters Dragging
 * and follows a damped pan speed clamped to the locators. SetInteracting(false) starts a timed
 * slide: from a rest state it goes to the other side, so a tap flips it, and from Dragging it goes
 * to the nearer side. When a slide ends, SetPosition sets the rest state and a sound plays, and
 * subclasses may override SetPosition to react. Start must run before SetInitialPos, Hide or
 * Update, because they use the spawned transform and the cached Z values.
 */
using UnityEngine;

public class GUIToggle : GUIButton
{
    protected enum State
    {
        Left,
        Right,
        Dragging,
        MovingLeft,
        MovingRight
    }

    public GameObject       m_togglePrefab;                         // the toggle that we slid around between
    public Transform        m_leftToggleLocator;                    // where we want the toggle when it's at the left
    public Transform        m_rightToggleLocator;                   // where we want the toggle when it's at the right

    /// <summary>
    /// The spawned toggle, created in Start and moved under this button's parent; m_toggleInstanceT
    /// caches its transform.
    /// </summary>
    private GameObject		m_toggleInstance;                  		
    private Transform		m_toggleInstanceT;                  	
    /// <summary>
    /// World Z of each locator, cached in Start. Clamping, the nearest-side test and the timer
    /// maths assume left is less than right, and Start logs an error when it is not.
    /// </summary>
    private float			m_leftToggleLocatorZ;    	
    private float			m_rightToggleLocatorZ;   	

    private State           m_state = State.Right;                  // current state
    /// <summary>
    /// True from SetInteracting(true) until SetInteracting(false); Update only looks for a drag
    /// while it is set, and a release only starts a slide if it was set.
    /// </summary>
    private bool            m_interacting           = false;	
    /// <summary>
    /// Elapsed slide time, kept from 0 to m_moveTime; m_timer / m_moveTime is the slide fraction.
    /// </summary>
    private float           m_timer                 = 0f;	
    private float           m_moveTime              = 0.2f;         // how long it takes to slide between the left and the right 
    private Vector2         m_panSpeed              = Vector2.zero; // current pan speed
    private float           m_panSpeedDelta         = 0f;           // how much has the pan speed changed in the last frame
    private float           m_inputScale            = 1.0f;         // used to scale touch input so it is same across all platforms 
    private float           m_dragToPanMultipler    = 0.04f;        // how much we need to drag to apply pan speed change 
    
    /// <summary>
    /// Baseline for mouse deltas: it is set on a press in a rest state and advanced every frame the
    /// mouse button is held.
    /// </summary>
    private Vector3           m_lastMouseDownPos      = Vector3.zero;
    
    protected override void Awake () 
    {
        base.Awake();
        
        if ( null == m_togglePrefab )
        {
            Debug.LogError( "Missing toggle prefab!" );
        }
        
        if ( null == m_leftToggleLocator )
        {
            Debug.LogError( "Missing left toggle locator!" );
        }
        
        if ( null == m_rightToggleLocator )
        {
            Debug.LogError( "Missing right toggle locator!" );
        }
        
        // Scale steps: every non-iPhone platform halves the scale, iPads then multiply by 0.83333,
        // and iPad retina halves again. Android replaces the result with 320 / dpi, so a 160 dpi
        // screen gives 2.0.
        if( Platform.iPhone != Platforms.platform )
        {
            m_inputScale *= 0.5f;    // half for high res 
        }

        if( Platforms.IsiPad )
        {
            m_inputScale *= 0.83333f;// 0.833f for landscape orientation
        }
        
        if( Platform.iPadRetina == Platforms.platform )
        {
            m_inputScale *= 0.5f;
        }
    
        if( Platform.Android == Platforms.platform )
        {
            m_inputScale = 320.0f / Screen.dpi; // calc scale based on dpi
        }
    }
    
    protected virtual void Start()
    {
        m_leftToggleLocatorZ        = m_leftToggleLocator.transform.position.z;  
        m_rightToggleLocatorZ       = m_rightToggleLocator.transform.position.z;  
        
        if ( m_leftToggleLocatorZ >= m_rightToggleLocatorZ )
        {
            Debug.LogError( "Left locator not to the left of the right locator!" );
        }
        
        // Spawned at the right locator to match the default Right state.
        m_toggleInstance = Instantiate( m_togglePrefab, m_rightToggleLocator.position, m_rightToggleLocator.rotation ) as GameObject;
        if( null == m_toggleInstance )
        {
            Debug.LogError( "Failed to create toggle instance!" );
        }
        
        m_toggleInstanceT = m_toggleInstance.transform;
        // Setting Transform.parent keeps the world position, so the toggle stays at the locator
        // but becomes a sibling of the button rather than its child.
        m_toggleInstanceT.parent    = transform.parent;
    }

    /// <summary>
    /// Snaps Z straight to one side and sets the rest state, with no slide, no sound and no
    /// SetPosition call, so overrides of SetPosition are not told.
    /// </summary>
    protected void SetInitialPos( bool right )
    {
        if ( right )
        {
            Vector3 pos     = m_toggleInstanceT.position;
            pos.z           = m_rightToggleLocatorZ;
            m_toggleInstanceT.position   = pos;
            m_state = State.Right;
        }
        else
        {
            Vector3 pos     = m_toggleInstanceT.position;
            pos.z           = m_leftToggleLocatorZ;
            m_toggleInstanceT.position   = pos;
            m_state = State.Left;
        }
    }
    
    
    private void Update ()
    {
        switch ( m_state )
        {
            case State.Left:
            case State.Right:
            {
                if( m_interacting )
                {
                	float timeDelta = RealTime.m_singleton.GetDelta();
                	// Snapshot so a frame whose movement stays under the drag threshold can be
                	// undone below.
                	Vector2 initialSpeed = m_panSpeed;

					// should we go into draggin mode?
					if( Utils.IsMultiTouchEnabled() )
					{
						UpdateTouchScrolling( timeDelta );
					}
					else
					{
						UpdateMouseScrolling( timeDelta );
					}

					// m_panSpeedDelta adds up the X change since the press, while m_panSpeed is
					// restored each frame until the threshold is crossed. Example: a 10-pixel
					// mouse move at scale 0.5 with a 0.016 s delta adds 10 × 0.5 × 0.04 × 0.016 =
					// 0.0032, which is above 0.0025, so dragging starts.
					m_panSpeedDelta += ( m_panSpeed.x - initialSpeed.x );
					if( 0.0025f < Mathf.Abs( m_panSpeedDelta ) )
					{
						m_state = State.Dragging;
					}
					else
					{
						m_panSpeed = initialSpeed;
					}
                }
                break;
            }
	
			case State.Dragging:
			{
				UpdateDragging();

				break;
			}
            
            case State.MovingLeft:
            {
                // Clamping to m_moveTime makes the last fraction exactly 1 and lets the equality
                // check below end the slide.
                m_timer += RealTime.m_singleton.GetDelta();
                if ( m_timer > m_moveTime )
                {
                    m_timer = m_moveTime;
                }
                
                Vector3 pos     = m_toggleInstanceT.position;
                // The fraction runs from 0 to 1 as the toggle moves from the right Z toward the
                // left Z.
                pos.z           = Utils.InterpolateFloat( ( m_timer / m_moveTime ), m_rightToggleLocatorZ, m_leftToggleLocatorZ );
                m_toggleInstanceT.position   = pos;
                
                // On arrival SetPosition records the rest state, so this branch runs once per
                // slide.
                if ( m_timer == m_moveTime )
                {
                    SetPosition( State.Left );
                    SoundSystem.m_singleton.StartEvent(SFXType.MENU, "Select");
                }
                break;
            }
            
            case State.MovingRight:
            {
                m_timer += RealTime.m_singleton.GetDelta();
                if ( m_timer > m_moveTime )
                {
                    m_timer = m_moveTime;
                }
                
                Vector3 pos     = m_toggleInstanceT.position;
                // Mirrors MovingLeft, blending from the left Z toward the right Z.
                pos.z           = Utils.InterpolateFloat( ( m_timer / m_moveTime ), m_leftToggleLocatorZ, m_rightToggleLocatorZ );
                m_toggleInstanceT.position   = pos;
                
                if ( m_timer == m_moveTime )
                {
                    SetPosition( State.Right );
                    SoundSystem.m_singleton.StartEvent(SFXType.MENU, "Select");
                }
                break;
            }
        }                
    }
    
    /// <summary>
    /// Only Left or Right are expected; any other value is logged but still stored.
    /// </summary>
    protected virtual void SetPosition( State state )
    {	
        if ( ( state != State.Right ) &&
             ( state != State.Left ) )
        {
            Debug.LogError( "Unexpected state " + state );
        }
                
        m_state = state;
    }
    
    /// <summary>
    /// Releases input first, and that call can itself start a slide if a press was held (from Left
    /// it starts MovingRight). Any slide then in progress is finished at once at its target, so a
    /// hide while pressed still leaves the toggle at rest on one side.
    /// </summary>
    public void Hide()
    {
        SetInteracting( false );

        if ( m_state == State.MovingRight )
        {
            // snap into place
            Vector3 pos                 = m_toggleInstanceT.position;
            pos.z                       = m_rightToggleLocatorZ;
            m_toggleInstanceT.position  = pos;
            
            SetPosition( State.Right );
        }
        else if ( m_state == State.MovingLeft )
        {
            // snap into place
            Vector3 pos                 = m_toggleInstanceT.position;
            pos.z                       = m_leftToggleLocatorZ;
            m_toggleInstanceT.position  = pos;
            
            SetPosition( State.Left );
        }
    }
    /// <summary>
    /// The switch compares the stored m_interacting, which is the old value, with the new one, so
    /// the assignment at the end must stay last.
    /// </summary>
    public void SetInteracting( bool interacting )
    {
		switch ( m_state )
					{
			case State.Left:
			{
				// A release after a press in a rest state flips the toggle. A new press records
				// the mouse baseline for UpdateMouseScrolling.
				if ( m_interacting && !interacting )
				{
					m_state = State.MovingRight;	
					m_timer = 0f;
				}
				else if( interacting )
				{
					m_lastMouseDownPos = Input.mousePosition;
				}
				break;
            }
			
            case State.Right:
            {
                if ( m_interacting && !interacting )
                {
                    m_state = State.MovingLeft;	
                    m_timer = 0f;
                }
				else if( interacting )
				{
					m_lastMouseDownPos = Input.mousePosition;
				}
                break;
            }

            // On release the toggle slides to the nearer locator, and a tie goes left. The timer
            // is preset to the fraction already covered, so the slide keeps the same speed.
            // Example: left 0, right 1, m_moveTime 0.2, z 0.3: 0.3 ≤ 0.7 gives MovingLeft with
            // timer (0.3 − 1) / (0 − 1) × 0.2 = 0.14, leaving 0.06 s.
            case State.Dragging:
            {
                if ( m_interacting && !interacting )
                {
                    // is the toggle closer to left or the right?
                    float z         = m_toggleInstanceT.position.z;
                    float leftCalc  = z - m_leftToggleLocatorZ;
                    float rightCalc = m_rightToggleLocatorZ - z;

                    if ( leftCalc <= rightCalc )
                    {
                        m_state = State.MovingLeft;
                        m_timer = ( ( ( z - m_rightToggleLocatorZ ) / ( m_leftToggleLocatorZ - m_rightToggleLocatorZ ) ) * m_moveTime );
                    }
                    else
                    {
                        m_state = State.MovingRight;
                        m_timer = ( ( ( z - m_leftToggleLocatorZ ) / ( m_rightToggleLocatorZ - m_leftToggleLocatorZ ) ) * m_moveTime );
                    }
                }
                break;
            }
            
            // A press during a slide catches the toggle mid-way and drags it from where it is.
            case State.MovingLeft:
            case State.MovingRight:
            {
                if ( interacting )
                {
                    m_state = State.Dragging;
                }
                break;
            }
        }
        
        // Every press starts the pan speed and the drag threshold from zero.
        if ( interacting )
        {
            m_panSpeed      = Vector2.zero;
            m_panSpeedDelta = 0f;	
        }
        
        m_interacting = interacting;
    }
    
    
    /// <summary>
    /// Returns true once input no longer holds the toggle: the touch count is not exactly one, or
    /// the mouse button is up. Slide states always count as finished.
    /// </summary>
    public bool IsFinishedInteracting()
    {
        // if we are interacting, and we're not any more..
        switch ( m_state )
        {
            case State.Left:
            case State.Right:
            case State.Dragging:
            {
                if ( Utils.IsMultiTouchEnabled() )
                {
                    if ( Input.touchCount != 1 )
                    {
                        return true;
                    }
                }
                else
                {
                    if ( !Utils.GetMouseButton() )
                    {
                        return true;
                    }
                }
                
                
                break;
            }
            
            default:
            {
                return true;
            }
        }
        return false;
    }
    
    
    private void UpdateTouchScrolling( float timeDelta )
    {
        // Input is ignored while the alert screen is active, and only a single finger's Moved
        // phase adds speed.
        if ( !AlertScreen.m_singleton.IsActive() )
        {        
            if ( 1 == Input.touchCount )
            {	
                Touch touch = Input.GetTouch( 0 );
                if( TouchPhase.Moved == touch.phase )
                {
                    Vector2 delta   = touch.deltaPosition * m_inputScale;
                    
                    m_panSpeed += ( delta * m_dragToPanMultipler * timeDelta );
                }
            }
        }
    }
    
    private void UpdateMouseScrolling( float timeDelta )
    {
        if ( Utils.GetMouseButton() )
        {
            Vector3 mouse   = Input.mousePosition;
            // Per-frame mouse delta from the last position; the Vector3 result becomes a Vector2,
            // which drops Z.
            Vector2 delta   = ( mouse - m_lastMouseDownPos ) * m_inputScale;
                
            m_panSpeed += ( delta * m_dragToPanMultipler * timeDelta );
                
            m_lastMouseDownPos = mouse;
        }
    }
    
    private void UpdateDragging()
    {
        float timeDelta = RealTime.m_singleton.GetDelta();
        if ( Utils.IsMultiTouchEnabled() )
        {
            UpdateTouchScrolling( timeDelta );
        }
        else
        {
            UpdateMouseScrolling( timeDelta );
        }
				
        // Damping: at a 0.016 s delta the speed keeps 1 − 0.08 = 92% each frame.
        m_panSpeed *= ( 1f - ( timeDelta * 5f ) );

        Vector3 pos = m_toggleInstanceT.position;
        // Horizontal input, the X of the pan speed, drives the toggle's world Z.
        pos.z += m_panSpeed.x;
        m_toggleInstanceT.position = pos;

		CheckScrollLimits();
    }

	/// <summary>
	/// Clamps Z to the locator range and zeroes the X speed at an end, so built-up momentum does
	/// not keep pressing past it.
	/// </summary>
	private void CheckScrollLimits()
	{
		Vector3 pos = m_toggleInstanceT.position;
		if ( pos.z < m_leftToggleLocatorZ )
		{
			m_panSpeed.x = 0f;
			pos.z = m_leftToggleLocatorZ;
			m_toggleInstanceT.position = pos;
		}
		else if ( pos.z > m_rightToggleLocatorZ )
		{
			m_panSpeed.x = 0f;
			pos.z = m_rightToggleLocatorZ;
			m_toggleInstanceT.position = pos;
		}
	}
}
