/*
 * Runs one shot of an intro sequence. The camera waits, may then run a ramp tutorial or wait for a
 * director speech to be dismissed, and finally glides its position and size to the next
 * IntroCamera's start, or reports finished. UpdateState must be called every frame after Activate,
 * and SetPaused hides and restores the tutorial objects and the speech.
 */
using UnityEngine;

public class IntroCamera : GameCamera
{
	private enum State
	{
		Waiting,
		Tutorial,
		DirectorSpeech,
		Interpolating,
		Finished
	};
	private State m_state;
	
	public GameObject m_nextIntroCamera;
	private IntroCamera m_nextIntroCameraComponent;
	
	public GameObject m_rampTutorialGO;
	private RampTutorial m_rampTutorial;
	public GameObject[] m_tutorialObjects;
	
	public bool m_skippable = true;

	private DirectorSpeech m_directorSpeech;
	
	public float m_waitTime = 2.0f;
	public float m_interoplateTime = 1.0f;
	private Vector3 m_startPos;
	private float m_startSize;
	
	protected override void Awake()
	{
		base.Awake();
		
		m_startPos = m_transform.position;
		// The size is scaled by the viewport height, so a rect height of 0.7 and a size of 10 give
		// 7.
		m_startSize = camera.rect.height * camera.orthographicSize;
		camera.orthographicSize = m_startSize;
		
		if(0.0f > m_waitTime)
		{
			Debug.LogError("Wait Time less than zero in IntroCamera "+name);
		}
		if(0.0f >= m_interoplateTime)
		{
			Debug.LogError("Interoplate Time not greater than zero in IntroCamera "+name);
		}

		if(m_nextIntroCamera)
		{
			m_nextIntroCameraComponent = m_nextIntroCamera.GetComponent<IntroCamera>();
			if(null == m_nextIntroCameraComponent)
			{
				Debug.LogError("Missing Intro Camera in "+m_nextIntroCamera.name);
			}
		}
		else
		{
			m_nextIntroCameraComponent = null;
		}
		
		if(m_rampTutorialGO)
		{
			m_rampTutorial = m_rampTutorialGO.GetComponent<RampTutorial>();
			if(null == m_rampTutorial)
			{
				Debug.LogError("Missing ramp tutorial component!");
			}
		}
		
		if(m_rampTutorialGO)
		{
			m_rampTutorialGO.SetActive(false);
		}
		
		m_directorSpeech = GetComponent<DirectorSpeech>();
		if(m_directorSpeech)
		{
			// Any camera with a DirectorSpeech component reports itself as not skippable.
			m_skippable = false;
		}
	}
	public override void Activate()
	{
		base.Activate();
		m_state = State.Waiting;
		m_transform.position = m_startPos;
		
		// With a ramp tutorial, the tutorial objects stay hidden until it finishes.
		if(!m_rampTutorial)
		{
			EnableTutorialObjects();
		}
		
		if(m_directorSpeech)
		{
			m_directorSpeech.Show(true, false);
		}
	}

	public override void Deactivate()
	{
		base.Deactivate();
		DisableTutorialObjects();
	}
	
	private void EnableTutorialObjects()
	{
		for(int i=0; i < m_tutorialObjects.Length; ++i)
		{
			m_tutorialObjects[i].SetActive(true);
		}
	}
	
	private void DisableTutorialObjects()
	{
		for(int i=0; i < m_tutorialObjects.Length; ++i)
		{
			m_tutorialObjects[i].SetActive(false);
		}
	}
	
	public void UpdateState()
	{
		switch(m_state)
		{
		case State.Waiting:
			m_timer += Time.deltaTime;
			if(m_timer >= m_waitTime)
			{
				// Resetting here lets the shared timer start from zero for the later position and
				// zoom blend.
				m_timer = 0;
				if(m_rampTutorial)
				{
					m_state = State.Tutorial;
					m_rampTutorialGO.SetActive(true);
					m_rampTutorial.Init();
					// The tutorial is initialised and stepped through both UpdateState and Update
					// on the frame it starts.
					m_rampTutorial.UpdateState();
					m_rampTutorial.Update();
				}
				else if(m_directorSpeech)
				{
					m_state = State.DirectorSpeech;
				}
				else
				{
					DisableTutorialObjects();
					GoToFinish();
				}
			}
			else if(m_directorSpeech)
			{
				// Skipping is checked only during the wait and only when a speech exists; a skip
				// or an active gamebot goes straight to the finish steps.
				if(Utils.IsSkipPressed()
				|| LoadingScreen.m_singleton.IsGamebotActive())
				{
					DisableTutorialObjects();
					GoToFinish();
				}
			}
			break;
		case State.Tutorial:
			m_rampTutorial.UpdateState();
			
			if(m_rampTutorial.IsFinished())
			{
				m_rampTutorialGO.SetActive(false);
				EnableTutorialObjects();
			}
			
			// With a speech, finishing needs the next press; without one, the tutorial's end
			// finishes the shot on the same frame that re-shows the tutorial objects, and
			// DisableTutorialObjects hides them again.
			if((m_directorSpeech && m_directorSpeech.GetNextPressed())
			|| (!m_directorSpeech && m_rampTutorial.IsFinished()))
			{
				DisableTutorialObjects();
				GoToFinish();
			}
			break;
		case State.DirectorSpeech:
			if(m_directorSpeech.GetNextPressed())
			{
				DisableTutorialObjects();
				GoToFinish();
			}
			break;
		case State.Interpolating:
			// Both ends come from start values captured in Awake, so the glide ends exactly where
			// the next camera begins.
			if(InterpolatePosZoom(m_interoplateTime, m_startPos,
				m_nextIntroCameraComponent.GetStartPos(),
				m_startSize, m_nextIntroCameraComponent.GetStartSize()))
			{
				m_state = State.Finished;
			}
			break;
		}
	}
	
	public void SetPaused(bool paused)
	{
		for(int i=0; i < m_tutorialObjects.Length; ++i)
		{
			m_tutorialObjects[i].SetActive(!paused);
		}
		if(m_directorSpeech)
		{
			if(paused)
			{
				m_directorSpeech.Hide();
			}
			else
			{
				// On unpause the speech returns only in the states before GoToFinish, which hides
				// it.
				switch(m_state)
				{
				case State.Waiting:
				case State.Tutorial:
				case State.DirectorSpeech:
					m_directorSpeech.Show(null == m_rampTutorial, false);
					break;
				}
			}
		}
	}
	
	public IntroCamera GetNextIntroCamera()
	{
		return m_nextIntroCameraComponent;
	}
	
	public bool IsFinished()
	{
		return State.Finished == m_state;
	}

	public bool IsSkippable()
	{
		return m_skippable;
	}

	public DirectorSpeech GetDirectorSpeech()
	{
		return m_directorSpeech;
	}

	private Vector3 GetStartPos()
	{
		return m_startPos;
	}
	private float GetStartSize()
	{
		return m_startSize;
	}
	private void GoToFinish()
	{
		if(m_directorSpeech)
		{
			m_directorSpeech.Hide();
		}
		if(m_rampTutorial)
		{
			m_rampTutorial.Disable();
			m_rampTutorialGO.SetActive(false);
		}
		
		// Without a next camera, the glide is skipped and the shot ends at once.
		if(m_nextIntroCamera)
		{
			m_state = State.Interpolating;
		}
		else
		{
			m_state = State.Finished;
		}
	}
}
