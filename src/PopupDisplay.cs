/*
 * Keeps one popup on screen for a set time, using a single instance stored in a static field.
 * Display refuses a new popup while one is still timing. Update counts the remaining time down by
 * RealTime's delta unless paused, and deactivates the object at zero. Once inactive, Update no
 * longer runs until Display activates it again.
 */
using UnityEngine;

public class PopupDisplay : MonoBehaviour {

	public static PopupDisplay m_singleton = null;

	public TextMesh				m_title;
	public TextMesh				m_message;
	
	private GameObject			m_gameObject;
	private float				m_displayTimeLeft = 0;
	private bool				m_paused = false;
	
	private void Awake () {
		// A second instance logs an error and leaves the first one registered.
		if(m_singleton) {
			Debug.LogError("PopupDisplay.Awake called for a second time!");
			return;
		}
		m_singleton = this;
		m_gameObject = gameObject;
	}
	
	private void Update () {
		if(m_paused) return;
		
		m_displayTimeLeft -= RealTime.m_singleton.GetDelta();
		if(0 >= m_displayTimeLeft) {
			m_gameObject.SetActive(false);
		}
	}
	
	public void SetPaused(bool pause) {
		m_paused = pause;
	}
	
	public bool IsActive() {
		// Stays true until the countdown passes zero, so callers can check for a free slot before
		// calling Display.
		return m_displayTimeLeft > 0;
	}
	
	public bool Display(string title, string message, float time) {
		if(0 >= time) {
			Debug.LogError("PopupDisplay.Display() Invalid time! " + time + " " + title);
			return false;
		}
	
		// A popup already showing is not replaced; the call just returns false.
		if(0 < m_displayTimeLeft) return false;

		m_gameObject.SetActive(true);
		
		m_displayTimeLeft = time;
		m_title.text = title;
		m_message.text = message;
		
		return true;
	}
}
