using UnityEngine;

/// <summary>
/// Keeps a single instance alive across scene loads; later copies destroy themselves in Awake.
/// </summary>
public class Persistent : MonoBehaviour
{
	// Singleton accessor for this class
	public static Persistent m_singleton = null;
	
	// This is called before OnEnable
	void Awake()
	{
		// If I already exist, then destroy myself
		if (m_singleton)
		{
			// Immediate destroy stops the duplicate's own OnEnable and other callbacks from
			// running and overwriting the singleton.
			DestroyImmediate(gameObject);
		}
		// Otherwise I need to initialize myself and become singleton
		else
		{
			// Do this when we initialize
			transform.parent = null;
			// DontDestroyOnLoad only works on root objects, so the parent is cleared first.
			DontDestroyOnLoad(gameObject);
			
			// Set singleton to point to me
			m_singleton = this;
		}
	}
	
	// Awake is called before OnEnable
	void OnEnable()
	{
		// Prevent the object from being destroyed even when loading new scenes
		DontDestroyOnLoad(gameObject);
		
		// Set singleton to point to me
		m_singleton = this;
	}
}
