/*
 * Displays one AlertInfo at a time: Show fills the title, message and one or two button labels,
 * Update maps button presses and Escape to the alert's callbacks, and OnGUI draws an editable text
 * area for prompt alerts. The text area's screen rectangles come from two box colliders placed in
 * the scene, converted once in Start and then destroyed. IsActive is what AlertManager checks to
 * decide whether to stack alerts.
 */
using UnityEngine;

public class AlertScreen : GUIScreen 
{
	public static AlertScreen m_singleton = null;
	
	public GUIButton		m_middleButton;
	public GUIButton		m_leftButton;
	public GUIButton		m_rightButton;
	
	public TextMesh			m_titleText;
	public TextMesh			m_messageText;
	public TextMesh			m_smallMessageText;
	
	public TextMesh			m_middleText;
	public TextMesh			m_leftText;
	public TextMesh			m_rightText;
	public BoxCollider		m_textPromptArea;
	public BoxCollider		m_smallTextPromptArea;
	
	private GameObject		m_gameObject;
	private GameObject		m_messageTextGO;
	private GameObject		m_smallMessageTextGO;
	
	private GameObject		m_middleTextGO;
	private GameObject		m_leftTextGO;
	private GameObject		m_rightTextGO;
	
	private AlertInfo		m_alertInfo;
	
	private Rect m_promptRect;
	private Rect m_smallPromptRect;

	// Use this for initialization
	protected override void Awake () 
	{
		if (m_singleton)
		{
			Debug.LogError("AlertScreen.Awake called for a second time!");
			return;
		}
		m_singleton = this;
		
		base.Awake();
		
		m_gameObject = gameObject;
		m_gameObject.SetActive(false);
		
		m_messageTextGO = m_messageText.gameObject;
		m_smallMessageTextGO = m_smallMessageText.gameObject;
		
		m_middleTextGO = m_middleText.gameObject;
		m_leftTextGO = m_leftText.gameObject;
		m_rightTextGO = m_rightText.gameObject;
	}
	
	/// <summary>
	/// Converts each collider to a GUI rect once; only the rects are kept after the collider
	/// components are destroyed.
	/// </summary>
	void Start()
	{
	    m_promptRect = CreatePromptRect(m_textPromptArea);
	    Destroy(m_textPromptArea);
	    m_textPromptArea = null;
	    
	    m_smallPromptRect = CreatePromptRect(m_smallTextPromptArea);
	    Destroy(m_smallTextPromptArea);
	    m_smallTextPromptArea = null;
	}
	
	// Update is called once per frame
	void Update () 
	{
		m_middleButton.Clear();
		m_leftButton.Clear();
		m_rightButton.Clear();
		UpdateButtonStates(true);
		
		// Middle and left both trigger the first callback, since one-button alerts use the middle
		// button and two-button alerts put the first button on the left.
		if (m_middleButton.IsJustPressed() || m_leftButton.IsJustPressed())
		{
			SoundSystem.m_singleton.StartEvent((int)SoundBankIndex.SFX, "Confirm");					
			// Deactivating before the callback means a callback that adds a new alert finds the
			// screen inactive and shows it directly instead of stacking this one.
			m_gameObject.SetActive(false);
			m_alertInfo.FirstButtonPressed();
		}
		else if (m_rightButton.IsJustPressed())
		{
			SoundSystem.m_singleton.StartEvent((int)SoundBankIndex.SFX, "Confirm");					
			m_gameObject.SetActive(false);
			m_alertInfo.SecondButtonPressed();
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			SoundSystem.m_singleton.StartEvent((int)SoundBankIndex.SFX, "Cancel");									
			m_gameObject.SetActive(false);
			if (null != m_alertInfo.m_backedOutCB)
			{
				m_alertInfo.m_backedOutCB();
			}
		}
	}
	
	void OnGUI()
	{
		if (m_alertInfo.m_textPrompt)
		{
			int startFontSize = GUI.skin.textArea.fontSize;
			// Font size scales with screen height from 14 at 320 pixels, so a 640 pixel screen
			// gives 28; the old size is restored afterwards because the skin is shared.
			GUI.skin.textArea.fontSize = Mathf.FloorToInt(((float)Screen.height) / 320 * 14);
			// The edited text is written back so button callbacks receive it; the smaller rect is
			// used when a message shares the space, matching Show.
			m_alertInfo.m_promptText = GUI.TextArea(m_alertInfo.m_message != string.Empty ? m_smallPromptRect : m_promptRect, m_alertInfo.m_promptText, m_alertInfo.m_maxPromptTextLength);
			GUI.skin.textArea.fontSize = startFontSize;
		}
	}
	
	public void Show(AlertInfo alertInfo)
	{
		m_alertInfo = alertInfo;
		
		m_gameObject.SetActive(true);
		m_titleText.text = alertInfo.m_title;
		
		if (alertInfo.m_textPrompt)
		{
			m_messageTextGO.SetActive(false);
			if (string.Empty != alertInfo.m_message)
			{
				m_smallMessageTextGO.SetActive(true);
				m_smallMessageText.text = alertInfo.m_message;
			}
			else
			{
				m_smallMessageTextGO.SetActive(false);
			}
		}
		else
		{
			m_messageTextGO.SetActive(true);
			m_smallMessageTextGO.SetActive(false);
			m_messageText.text = alertInfo.m_message;
		}
		
		string[] buttons = alertInfo.m_buttons;
		// One label uses the middle button; any other count fills left and right from the first
		// two entries.
		if (1 == buttons.Length)
		{
			m_middleTextGO.SetActive(true);
			m_middleText.text = buttons[0];
	
			m_leftTextGO.SetActive(false);
			m_rightTextGO.SetActive(false);
		}
		else
		{
			m_middleTextGO.SetActive(false);
			
			m_leftTextGO.SetActive(true);
			m_rightTextGO.SetActive(true);
			m_leftText.text = buttons[0];
			m_rightText.text = buttons[1];
		}
	}
	
	public AlertInfo GetAlertInfo()
	{
		return m_alertInfo;
	}

	public bool IsActive()
	{
		return m_gameObject.activeSelf;
	}
	
	/// <summary>
	/// Projects the collider's world-space corners through the GUI camera and builds an IMGUI rect,
	/// whose y axis runs down from the top, unlike screen points.
	/// </summary>
	private Rect CreatePromptRect(BoxCollider promptArea)
	{
		Vector3 promptLocation = promptArea.transform.position;
		float deltaX = 0.5f * promptArea.size.x;
		float deltaY = 0.5f * promptArea.size.y;
		Vector3 topLeft = new Vector3(promptLocation.x - deltaX, promptLocation.y + deltaY);
		Vector3 bottomRight = new Vector3(promptLocation.x + deltaX, promptLocation.y - deltaY);
		
		Vector3 topLeftScreen = m_GUICamera.WorldToScreenPoint(topLeft);
		topLeftScreen.x = Mathf.RoundToInt(topLeftScreen.x);
		topLeftScreen.y = Mathf.RoundToInt(topLeftScreen.y);
		Vector3 bottomRightScreen = m_GUICamera.WorldToScreenPoint(bottomRight);
		bottomRightScreen.x = Mathf.RoundToInt(bottomRightScreen.x);
		bottomRightScreen.y = Mathf.RoundToInt(bottomRightScreen.y);
		
		// Screen height 480, top at 300 and bottom at 200 give y 180 and height 100.
		return new Rect(topLeftScreen.x, Screen.height - topLeftScreen.y, 
			            bottomRightScreen.x - topLeftScreen.x, topLeftScreen.y - bottomRightScreen.y);
	}
}
