/*
 * Runs a language picker that persists across scene loads as a singleton. While it is shown,
 * Update polls each language button. A press switches the language, logs it to analytics, stores
 * the code in the save data, plays a confirm sound and marks the screen done; when Show(true) was
 * used, the back input also marks it done. Callers poll IsDone and then call Hide.
 */
using UnityEngine;

public class LanguageSelect : GUIScreen
{
	public GUIButton[] m_langButtons;

	public static LanguageSelect m_singleton = null;
	protected override void Awake ()
	{
		// A second instance logs and returns before base.Awake and before caching m_gameObject, so
		// OnEnable ignores it afterwards.
		if ( m_singleton )
		{
			Debug.LogError( "Mulitple LanguageSelect instances!" );
			return;
		}
		else
		{
			DontDestroyOnLoad( gameObject );
			m_singleton = this;
		}
        
        m_gameObject = gameObject;

		base.Awake();
		
		Hide();
	}
	/// <summary>
	/// Each enable of an initialised instance claims the singleton again.
	/// </summary>
	private void OnEnable()
	{
		if ( m_gameObject == null )
		{
			return;
		}
		DontDestroyOnLoad( gameObject );
		m_singleton = this;
	}
	private void Update()
	{
		// After a choice or a back press, input is ignored until Show clears m_done.
		if ( m_done )
		{
			return;
		}
		
		foreach( GUIButton button in m_langButtons )
		{
			button.Clear();
		}
		UpdateButtonStates();
		
		foreach( GUIButton button in m_langButtons )
		{
			if( button.IsJustPressed() )
			{
				// Every language button must carry a LanguageSelection. Adding string.Empty turns
				// the enum into its name for analytics and the save data.
				LanguageCode code = button.GetComponent<LanguageSelection>().m_code;
				Analytics.SwitchLanguage( false , code + string.Empty );
				Language.SwitchLanguage( code );
				
                // save game setting
                SaveGameData saveGameData   = SaveGame.m_singleton.m_saveGameData;
                saveGameData.StoreLangauge( code + string.Empty );
                
                SoundSystem.m_singleton.StartEvent(SFXType.MENU, "Confirm");
				m_done = true;
				return;
			}
		}
        
        if ( m_backButton &&
            Utils.IsBackPressed() )
        {
            m_done = true;
        }
	}
	public void Show( bool backButton )
	{
        m_backButton = backButton;
		m_gameObject.SetActive( true );

		m_done = false;
	}
	public void Hide()
	{
		m_gameObject.SetActive( false );

	}
	public bool IsDone()
	{
		return m_done;
	}
	
	private GameObject m_gameObject;
	private bool m_done;
    private bool m_backButton;
}
