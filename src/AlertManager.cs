/*
 * Queues modal alerts for the single AlertScreen. AlertInfo holds an alert's text, buttons and
 * callbacks, with a text-prompt variant whose callbacks receive the typed text. When a new alert
 * arrives while one is shown, the shown one is pushed on a stack and the manager object is
 * activated. Its Update then waits until the screen closes and shows the most recently pushed
 * alert again, deactivating itself once the stack is empty.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.Collections;

public class AlertInfo
{
	public string m_title = string.Empty;
	public string m_message = string.Empty;
	public Action m_backedOutCB;
	
	//
	// Text Prompt
	//
	public string m_promptText = string.Empty;
	public int m_maxPromptTextLength;
	/// <summary>
	/// Selects which callback array the button handlers use; only the prompt constructor sets it.
	/// </summary>
	public bool m_textPrompt;

	// Buttons
	public string[]	m_buttons;
	public Action[] m_buttonPressedCBs;
	public Action<string>[] m_buttonPressedPromptCBs;

	// Without text prompt, also title
	public AlertInfo(string title, 
					 string message,
					 string[] buttons, 
					 Action[] buttonPressedCBs, 
					 Action backedOutCB)
	{
		m_title = title;
		m_message = message;
		m_buttons= buttons;
		m_buttonPressedCBs = buttonPressedCBs;
		m_backedOutCB = backedOutCB;
	}
		
	// With text prompt, also title
	public AlertInfo(string title,
					 string message,
					 string promptText,
	 				 int maxPromptTextLength,
					 string[] buttons, 
					 Action<string>[] buttonPressedPromptCBs,
					 Action backedOutCB)
	{
		m_title = title;
		m_message = message;
		m_promptText = promptText;
		m_maxPromptTextLength = maxPromptTextLength;
		m_buttons= buttons;
		m_buttonPressedPromptCBs = buttonPressedPromptCBs;
		m_backedOutCB = backedOutCB;
		m_textPrompt = true;
	}
	
	/// <summary>
	/// Calls the first callback of the array matching the alert type, passing the typed text for
	/// prompts; a null array, a too-short array or a null entry does nothing.
	/// </summary>
	public void FirstButtonPressed()
	{
		if (m_textPrompt)
		{
			if (null != m_buttonPressedPromptCBs
		    && m_buttonPressedPromptCBs.Length > 0
		    && null != m_buttonPressedPromptCBs[0])
			{
				m_buttonPressedPromptCBs[0](m_promptText);
			}
		}
		else
		{
			if (null != m_buttonPressedCBs
		    && m_buttonPressedCBs.Length > 0
		    && null != m_buttonPressedCBs[0])
			{
				m_buttonPressedCBs[0]();
			}
		}
	}
	
	/// <summary>
	/// Same as FirstButtonPressed but for index 1, so an alert with a single callback ignores it.
	/// </summary>
	public void SecondButtonPressed()
	{
		if (m_textPrompt)
		{
			if (null != m_buttonPressedPromptCBs
		    && m_buttonPressedPromptCBs.Length > 1
		    && null != m_buttonPressedPromptCBs[1])
			{
				m_buttonPressedPromptCBs[1](m_promptText);
			}
		}
		else
		{
			if (null != m_buttonPressedCBs
		    && m_buttonPressedCBs.Length > 1
		    && null != m_buttonPressedCBs[1])
			{
				m_buttonPressedCBs[1]();
			}
		}
	}
}

public class AlertManager : MonoBehaviour 
{
	public static AlertManager m_singleton = null;
	
	public AlertScreen		m_alertScreen;
	
	private GameObject m_gameObject;

	/// <summary>
	/// Alerts interrupted by newer ones; the last one pushed is the first shown again.
	/// </summary>
	private Stack<AlertInfo> m_alerts = new Stack<AlertInfo>();
	
	// Use this for initialization
	void Awake ()
	{
		if (m_singleton)
		{
			Debug.LogError("AlertManager.Awake called for a second time!");
			return;
		}
		m_singleton = this;
		
		m_gameObject = gameObject;
		// Starts inactive so Update runs only while alerts are waiting on the stack.
		m_gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Passes once the screen has closed itself, which its button handling does before invoking
		// callbacks.
		if (!m_alertScreen.IsActive())
		{
			AlertInfo alertInfo = m_alerts.Pop();
			if (null == alertInfo)
			{
				Debug.LogError("Error in AlertManager! Active when no alerts in stack!");
			}
			
			m_alertScreen.Show(alertInfo);
			if (0 == m_alerts.Count)
			{
				m_gameObject.SetActive(false);
			}
		}
	}
	
	public void Add(string title, 
					string message,  
					string[] buttons, 
					Action[] buttonPressedCBs,
					Action backedOutCB)
	{
		if (m_alertScreen.IsActive())
		{
			m_gameObject.SetActive(true);
			// The displaced alert is saved before Show replaces it; showing B over A and then C
			// over B stacks A then B, so closing C brings back B, then A.
			m_alerts.Push(m_alertScreen.GetAlertInfo());
		}
		m_alertScreen.Show(new AlertInfo(title, message, buttons, buttonPressedCBs, backedOutCB));
	}
	
	public void AddWithTextPrompt(string title, 
							      string message, 
								  string promptText,
								  int maxTextLength,
									string[] buttons, 
									Action<string>[] buttonPressedCBs,
									Action backedOutCB)
	{
		if (m_alertScreen.IsActive())
		{
			m_gameObject.SetActive(true);
			m_alerts.Push(m_alertScreen.GetAlertInfo());
		}
		m_alertScreen.Show(new AlertInfo(title, message, promptText, maxTextLength, buttons, buttonPressedCBs, backedOutCB));
	}
}
