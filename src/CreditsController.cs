/*
 * Runs the credits scene. Awake makes sure the persistent and game-script prefabs exist, activates
 * their objects so their scripts initialize and AppPausedScreen can be found, then deactivates
 * them again. Update cycles the credit texts through wait, fade-out and fade-in states driven by
 * one shared timer, lets a skip input load the last played level, and routes back presses and app
 * suspension into a pause screen that freezes time.
 */
using UnityEngine;

public class CreditsController : MonoBehaviour 
{
	public GameObject	m_persistentPrefab;
	public GameObject	m_gameScriptsPrefab;
	
	public GameObject[]	m_textGOs;
	
	public float		m_waitTime = 3.0f;
	public float		m_fadeTime = 0.5f;
	
	private float		m_timer;
	private int			m_textIdx;

	private AppPausedScreen m_appPausedScreen;
	
	private State m_state;
	
	// Use this for initialization
	void Awake () 
	{
		//
		// Make sure game scripts are loaded
		//
		if (null == GameObject.Find("Persistent(Clone)"))
		{
			// Found by the clone name Instantiate gives, so a Persistent object that already
			// exists is reused instead of duplicated.
			if (null == m_persistentPrefab)
			{
				Debug.LogError("Missing Persistent Prefab!");
			}
			GameObject persistentGO = Instantiate(m_persistentPrefab) as GameObject;
			if (null == persistentGO)
			{
				Debug.LogError("Failed to create Persistent game object!");
			}
		}
		GameObject gameScriptsGO = GameObject.Find("GameScripts(Clone)");
		if (null == gameScriptsGO)
		{
			if (null == m_gameScriptsPrefab)
			{
				Debug.LogError("Missing Game Scripts Prefab!");
			}
			gameScriptsGO = Instantiate(m_gameScriptsPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			if (null == gameScriptsGO)
			{
				Debug.LogError("Failed to create game scripts!");
			}
		}
		// Activates the root, its children and grandchildren; GameObject.Find below only finds
		// active objects.
		gameScriptsGO.SetActive(true);
		// Make the game scripts active
		Transform gameScriptsTransform = gameScriptsGO.transform;		
		foreach (Transform t in gameScriptsTransform)
		{
			t.gameObject.SetActive(true);
			for (int i=0; i < t.childCount; i++)
			{
				t.GetChild(i).gameObject.SetActive(true);
			}
		}

		// Force Awake on the app paused screen
		GameObject appPausedGO = GameObject.Find("AppPausedScreen");
		if (null == appPausedGO)
		{
			Debug.LogError("Missing AppPausedScreen!");
		}
		m_appPausedScreen = appPausedGO.GetComponent<AppPausedScreen>();
		if (null == m_appPausedScreen)
		{
			Debug.LogError("Missing App Paused Screen component!");
		}
		
		// Deactivate all scripts and GUI
		foreach (Transform t in gameScriptsTransform)
		{
			// GUI stays active itself and only its children are switched off; every other child is
			// deactivated whole.
			if ("GUI" == t.name)
			{
				for (int i=0; i < t.childCount; i++)
				{
					t.GetChild(i).gameObject.SetActive(false);
				}
			}
			else
			{
				t.gameObject.SetActive(false);
			}
		}
	}
	
	void Start()
	{
		m_textGOs[m_textIdx].SetActive(true);
		m_appPausedScreen.Hide();
	}
	
	// Update is called once per frame
	void Update () 
	{	
		// While paused only the Resume result is checked; credits and skip handling run only when
		// not paused.
		if (!m_appPausedScreen.IsActive() && Utils.IsBackPressed())
		{
			AppPause(true);
		}
		else if (m_appPausedScreen.IsActive())
		{
			if (AppPausedScreen.Result.Resume == m_appPausedScreen.GetResult())
			{
				AppPause(false);
			}
		}
		else
		{
			// Skip credits
			if (Utils.IsSkipPressed())
			{
				LoadingScreen.m_singleton.LoadLevel(SaveGame.m_singleton.m_saveGameData.GetLastLoadedLevel(), LevelTime.m_singleton.GetLevelTime());
			}
			
			// Update timer
			m_timer += Time.deltaTime;
			
			switch(m_state)
			{
			case State.Wait:
				if (m_timer > m_waitTime)
				{
					// Subtracting rather than zeroing carries the overshoot: timer 3.02 with wait
					// 3 starts the fade at 0.02.
					m_timer -= m_waitTime;
					m_state = State.FadeOut;
				}
				break;
			case State.FadeOut:
				if (m_timer > m_fadeTime)
				{
					m_timer -= m_fadeTime;
					m_state = State.FadeIn;
					
					// Next text
					m_textGOs[m_textIdx].SetActive(false);
					// Wraps around, so with 3 texts index 2 becomes 0 and the credits loop.
					m_textIdx = ++m_textIdx % m_textGOs.Length;
					m_textGOs[m_textIdx].SetActive(true);
					
					// Reset alpha
					SetAlpha(0);
				}
				else
				{
					// Passes the elapsed fraction of the fade with end values 1 and 0; SetAlpha
					// applies it to the current text only.
					float textAlpha = Utils.InterpolateFloat(m_timer / m_fadeTime, 1, 0);
					SetAlpha(textAlpha);
				}
				break;
			case State.FadeIn:
				if (m_timer > m_fadeTime)
				{
					m_timer -= m_fadeTime;
					m_state = State.Wait;

					// Make sure alpha is correct
					SetAlpha(1);
				}
				else
				{
					float textAlpha = Utils.InterpolateFloat(m_timer / m_fadeTime, 0, 1);
					SetAlpha(textAlpha);
				}
				break;
			}
		}
	}
	
	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			AppPause(true);
		}
	}
	
	private void AppPause(bool pause)
	{
		// Ignores repeat requests, so the sound pause and time scale change once per transition.
		if (m_appPausedScreen.IsActive() == pause)
		{
			return;
		}

		SoundSystem soundSystem = SoundSystem.m_singleton;
		soundSystem.SetPauseEventCategory(pause, "master");
		if (pause)
		{
			// A zero time scale also stops Time.deltaTime, freezing the credits timer.
			Time.timeScale = 0;
			m_appPausedScreen.Show();
		}
		else
		{
			m_appPausedScreen.Hide();
			Time.timeScale = 1;
		}
	}
	
	void SetAlpha(float alpha)
	{
		// Covers a TextMesh on the object itself as well as those in its children.
		TextMesh mesh = m_textGOs[m_textIdx].GetComponent<TextMesh>();
		if (mesh)
		{
			Color color = mesh.color;
			color.a = alpha;
			mesh.color = color;
		}
		
		TextMesh[] meshes = m_textGOs[m_textIdx].GetComponentsInChildren<TextMesh>();
		foreach(TextMesh mesh2 in meshes)
		{
			Color color = mesh2.color;
			color.a = alpha;
			mesh2.color = color;
		}
	}
	
	private enum State
	{
		Wait,
		FadeOut,
		FadeIn
	}
}
