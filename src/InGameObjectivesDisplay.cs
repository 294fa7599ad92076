/*
 * Controls a screen that pairs the ObjectivesDisplay on the same GameObject with a flashing go
 * button. Show activates the screen but keeps the go button hidden until EnableGoButton is called;
 * Init, DeInit and Hide pass through to ObjectivesDisplay. Callers poll UpdateUpdateGoButton each
 * frame to learn whether the player chose to continue.
 */
using UnityEngine;

public class InGameObjectivesDisplay : GUIScreen
{
    public FlashingButton   m_goButton;

    private GameObject      m_gameObject;

    // cached gameobjects and transforms
    private GameObject      m_goButtonGO;
    
    private ObjectivesDisplay m_objectivesDisplay;
    
#region FRAMEWORK

    protected override void Awake()
    {
        base.Awake();
        
        m_gameObject                = gameObject;

        // cache components and gameobjects
        m_goButtonGO                = m_goButton.gameObject;
        m_objectivesDisplay         = GetComponent<ObjectivesDisplay>();
        
        if ( null == m_objectivesDisplay )
        {
            Debug.LogError( "Missing ObjectivesDisplay!" );
        }
    }
    
#endregion
    
    /// <summary>
    /// Clears last frame's press, refreshes button states through the GUIScreen base, and returns
    /// true on a go-button press, or on D or Return while no alert screen is active.
    /// </summary>
    public bool UpdateUpdateGoButton()
    {
        m_goButton.Clear();
        UpdateButtonStates();
        return ( m_goButton.IsJustPressed() || 
            ( !AlertScreen.m_singleton.IsActive() && 
             ( Input.GetKeyDown( KeyCode.D ) || (Input.GetKeyDown( KeyCode.Return ) ) ) ) ); 
    }
    
    public void Init()
    {
        m_objectivesDisplay.Init();
    }

    public void DeInit()
    {
        m_objectivesDisplay.DeInit();
    }
        
    public void Show()
    {
        // Acts only when the screen is inactive, so repeated calls do not rerun
        // ObjectivesDisplay.Show or hide the go button again.
        if ( !m_gameObject.activeSelf )
        {
            m_gameObject.SetActive( true );
            m_objectivesDisplay.Show();
            
            // don't show go button until we know that the objectives are fully loaded
            m_goButtonGO.SetActive( false );
        }
    }
    
    public void Hide()
    {        
        m_gameObject.SetActive( false );
        m_objectivesDisplay.Hide();
    }    
    
    public void EnableGoButton()
    {
        // Activates the go button once; later calls do nothing.
        if ( !m_goButtonGO.activeSelf )
        {
            m_goButtonGO.SetActive( true );
        }
    }
    
    public void StartFlashingGoButton()
    {
        m_goButton.StartFlashing();
    }
    
    public void StopFlashingGoButton()
    {
        m_goButton.StopFlashing();
    }
}
