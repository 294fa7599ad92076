/*
 * Keeps one instance of this object alive across scene loads and exposes it through the static
 * m_singleton field.
 */
using UnityEngine;

public class GameScripts : MonoBehaviour 
{
	public static GameScripts m_singleton = null;

	void Awake()
	{
		// A later copy finds the first instance already registered and removes itself before it
		// can take over.
		if (m_singleton) 
		{			
			DestroyImmediate(gameObject);
			return;
		}

		// Unity's DontDestroyOnLoad applies only to root objects, so the object is detached from
		// its parent first.
		transform.parent = null;
		DontDestroyOnLoad( gameObject );
		m_singleton = this;
	}
	
	void OnEnable()
	{		
		DontDestroyOnLoad( gameObject );
		m_singleton = this;	
	}	
}
