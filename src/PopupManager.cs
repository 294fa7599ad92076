/*
 * Queues popups and passes them one at a time to PopupDisplay whenever it is idle. The object
 * stays active only while entries are waiting, so Update runs only then. Add activates it, and
 * Update deactivates it after handing out the last entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupManager : MonoBehaviour {

	private class Popup {
		public Popup(string title, string message, float duration) {
			m_title = title;
			m_message = message;
			m_duration = duration;
		}

		public string			m_title;
		public string			m_message;
		public float			m_duration;
	}

	private GameObject					m_gameObject;
	private Queue<Popup>				m_popups = new Queue<Popup>();
	
	private void Awake () {
		m_gameObject = gameObject;
		// Starts inactive, so Update does not run until the first Add.
		m_gameObject.SetActive(false);
	}
	
	private void Update () {
		PopupDisplay pd = PopupDisplay.m_singleton;
		if(null == pd) return;
		
		// Waits while a popup is still showing, so each entry keeps its full duration.
		if(pd.IsActive()) return;
		
		Popup p = m_popups.Dequeue();
		if(null == p) Debug.LogError("Error in PopupManager! Active when no popups in queue!");
		
		pd.Display(p.m_title, p.m_message, p.m_duration);
		
		// Deactivating once the queue is empty stops the per-frame polling until the next Add.
		if(0 == m_popups.Count) {
			m_gameObject.SetActive(false);
		}
	}
	
	public void Add(string title, string message, float duration) {
		m_gameObject.SetActive(true);
		m_popups.Enqueue(new Popup(title, message, duration));
	}
}
