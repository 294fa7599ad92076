/*
 * Shows "count + localized word" on a singular or plural TextMesh, chosen by the count, and keeps
 * it at the car's upgrade text locator in every LateUpdate. Show sets the Idle state and supplies
 * the controller that LateUpdate reads; FadeOut starts a timer that Update uses to lower the alpha
 * over m_fadeTime before calling Hide; Hide deactivates the object. SetLanguage runs Show again to
 * rebuild the text, then puts the previous state back so a fade carries on.
 */
using UnityEngine;

public class GUIUpgradesConsumed : MonoBehaviour 
{
    public string           m_singularTextKey                   = "OBJECTIVES_ADDON";
    public string           m_pluralTextKey                     = "OBJECTIVES_ADDONS";
    public TextMesh         m_singularText;
    public TextMesh         m_pluralText;
    public float            m_fadeTime                          = 1.0f;
        
    private enum State
    {
        Hidden,
        Idle,
        FadingOut
    };
    
    /// <summary>
    /// SetLanguage only skips refreshing when the state is Hidden.
    /// </summary>
    private State           m_state                             = State.Idle;
    
    private GameObject      m_gameObject;
    private Transform       m_transform;
    private GameObject      m_singularGO;
    private GameObject      m_pluralGO;
    private GameController  m_gameController;
    private float           m_fadingTimer;
    private TextMesh        m_activeText;
    private int             m_count;
    
    private void Awake()
    {
        m_gameObject        = gameObject;
        m_transform         = transform;

        // check text is set
        if ( null == m_singularText )
        {
            Debug.LogError( "Missing Singular Text on GUIUpgradesConsumed!" );
        }
        
        if ( null == m_pluralText )
        {
            Debug.LogError( "Missing Plural Text on GUIUpgradesConsumed!" );
        }
        
        
        m_singularGO = m_singularText.gameObject;
        m_pluralGO   = m_pluralText.gameObject;
    }
    
    private void Update()
    {
        if ( State.FadingOut == m_state  )
        {
            // fade out
            m_fadingTimer -= Time.deltaTime;
            // When the timer runs out the label hides, and the alpha is left at its last faded
            // value.
            if ( 0f >= m_fadingTimer )
            {
                Hide();
            }
            else
            {
                Color colour    = m_activeText.color;
                // The fraction falls from 1 to 0 during the fade. Example: with m_fadeTime 1 and
                // 0.25 s left, 0.25 is passed in.
                colour.a        = Utils.InterpolateFloat( m_fadingTimer / m_fadeTime, 0f, 1f );
                m_activeText.color = colour;
            }
        }
    }    
    
    private void LateUpdate()
    {
        Car car = m_gameController.GetCar();
        if ( car )
        {
            m_transform.position = car.m_upgradeTextLocator.position;
        }
    }
    
    public void Show( GameController gameController, int count, bool resetColour )
    {
        // A zero count hides the label instead of showing "0 ...".
        if ( 0 == count )
        {
            Hide();
            return;
        }
        
        m_state = State.Idle;
        m_gameController = gameController;
        m_count = count;
        m_gameObject.SetActive( true );
        // Positions the label at once, so it does not appear at a stale place for a frame.
        LateUpdate();
        
        if ( 1 == count )
        {
            m_pluralGO.SetActive( false );
            m_singularGO.SetActive( true );
            m_activeText = m_singularText;
            m_singularText.text = string.Format( "{0} {1}", count, Language.Get( m_singularTextKey ) );
        }
        else
        {
            m_singularGO.SetActive( false );
            m_pluralGO.SetActive( true );
            m_activeText = m_pluralText;
            m_pluralText.text = string.Format( "{0} {1}", count, Language.Get( m_pluralTextKey ) );
        }
        
        // SetLanguage passes false here so a fade in progress keeps its current alpha.
        if ( resetColour )
        {
            Color colour    = m_activeText.color;
            colour.a        = 1f;
            m_activeText.color = colour;
        }
    }
    
    public void SetLanguage()
    {
        if ( State.Hidden == m_state )
        {
            return;
        }
        
        // snapshot current state
        State state = m_state;
        
        Show( m_gameController, m_count, false );
        
        // go back to original state
        m_state = state;
    }
    
    public void Hide()
    {
        m_gameObject.SetActive( false );
        m_state = State.Hidden;
    }
    
    
    public void FadeOut()
    {
        m_state = State.FadingOut;
        m_fadingTimer = m_fadeTime;
    }

}
