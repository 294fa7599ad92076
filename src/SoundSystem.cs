using System.Collections.Generic;
using UnityEngine;

// Other names callers use for the event groups (see SoundSystem).
public enum SoundBankIndex { SFX = 3 }
public enum SFXType { MENU = 3 }
public enum EVENT_ID { MENU_SELECT = 3 }
public enum SoundEvent { SOUND___CROWD_CHEER = 0, Common = 3, SOUND___SFX = 3 }

// The game's sound facade. Events are started by event group and name and played by
// UnitySoundSystem; this adds the listener-wide parts: mute, paused categories and the volume fade
// around level loads. Event groups: 0 ambience (and the win music), 1 vehicle, 2 misc, 3 UI,
// 4 score and effects.
public class SoundSystem : MonoBehaviour
{
	public enum GroupType { Ambient = 0, Singleton = 3 }
	public enum SoundGroup { Vehicle = 1, AmbientLocation = 4 }
	public enum Source { FX = 3 }
	public enum Voices { Confirm = 3 }
	public const int s_gidUI = 3;
	public const int s_gidFE = 0;
	
	public float m_fadeInTime = 0.5f;
	
	private bool m_mute;
	private float m_volume = 1.0f;
	private float m_fadeSpeed;
	private HashSet<string> m_pausedCategories = new HashSet<string>();
	
	public static SoundSystem m_singleton = null;
	
	void Awake()
	{
		if(m_singleton)
		{
			return;
		}
		m_singleton = this;
	}
	
	void Start()
	{
		if(null == UnitySoundSystem.m_singleton)
		{
			Debug.LogError("Missing UnitySoundSystem");
		}
	}
	
	void Update()
	{
		if(0.0f != m_fadeSpeed)
		{
			m_volume = Mathf.Clamp(m_volume + m_fadeSpeed * RealTime.m_singleton.GetDelta(), 0.0f, 1.0f);
			if(0.0f == m_volume || 1.0f == m_volume)
			{
				m_fadeSpeed = 0.0f;
			}
			ApplyVolume();
		}
	}
	
	public System.IntPtr StartEvent(int eventGroup, string eventName)
	{
		return UnitySoundSystem.m_singleton.StartEvent(eventGroup, eventName);
	}
	
	public System.IntPtr StartEvent(System.Enum eventGroup, string eventName)
	{
		return StartEvent(System.Convert.ToInt32(eventGroup), eventName);
	}
	
	public void StopEvent(System.IntPtr eventPtr)
	{
		UnitySoundSystem.m_singleton.StopEvent(eventPtr);
	}
	
	public void SetEvent3DAttributes(System.IntPtr eventPtr, Vector3 pos)
	{
		UnitySoundSystem.m_singleton.SetEvent3DAttributes(eventPtr, pos);
	}
	
	public System.IntPtr GetEventParameter(System.IntPtr eventPtr, string parameterName)
	{
		return UnitySoundSystem.m_singleton.GetEventParameter(eventPtr, parameterName);
	}
	
	public void SetEventParameterValue(System.IntPtr eventParameter, float value)
	{
		UnitySoundSystem.m_singleton.SetEventParameterValue(eventParameter, value);
	}
	
	public void Set3DListenerAttributes(Vector3 pos, Vector3 forward, Vector3 up)
	{
		UnitySoundSystem.m_singleton.Set3DListenerAttributes(pos, forward, up);
	}
	
	// Pausing any category ("master", "Sounds", "music") pauses the listener; events set to ignore
	// the listener pause (the UI sounds) still play.
	public void SetPauseEventCategory(bool pause, string category)
	{
		if(pause)
		{
			m_pausedCategories.Add(category);
		}
		else
		{
			m_pausedCategories.Remove(category);
		}
		AudioListener.pause = 0 < m_pausedCategories.Count;
	}
	
	public bool GetMute()
	{
		return m_mute;
	}
	
	public void SetMute(bool mute)
	{
		m_mute = mute;
		ApplyVolume();
	}
	
	public void FadeOut(float duration)
	{
		m_fadeSpeed = -1.0f / duration;
	}
	
	public void FadeIn()
	{
		m_fadeSpeed = 1.0f / m_fadeInTime;
	}
	
	private void ApplyVolume()
	{
		AudioListener.volume = m_mute ? 0.0f : m_volume;
	}
}
