/*
 * Runs the end-of-level results screen as a per-frame state machine. After the intro clip ends, it
 * tallies twelve score categories into a running total at a fixed points-per-second rate, reveals
 * the earned trophy, optionally tallies a sponsor bonus, and then enables the play and share
 * buttons. Show resets the tally, banks the credits at once and picks the trophy index, and Update
 * then advances through State. SetPaused snapshots animation times on deactivation and rebuilds
 * visibility from m_state on reactivation. Callers poll PlayPressed and call Hide to stop sounds
 * and fireworks.
 */
using UnityEngine;

public class WinScreen : GUIScreen
{
	/// <summary>
	/// Added to the world point at the bottom centre of the screen to give the firework spawn
	/// position.
	/// </summary>
	public UnityEngine.Vector3	m_fxOffset              = UnityEngine.Vector3.zero;
	/// <summary>
	/// A press that raycasts into this collider turns camera movement off, and a press elsewhere
	/// turns it back on.
	/// </summary>
	public BoxCollider			m_noCameraInputCollider;

	/// <summary>
	/// Minimum seconds per category, counted from the start of its tally, before Waiting moves to
	/// the next category.
	/// </summary>
	public float				m_minTotalingTime       = 0.25f;
	public float				m_scoreSpeed            = 1000.0f;	// The rate in points per second that the score should total up.

	/// <summary>
	/// One prefab per trophy tier, in the same order as m_trophies; Awake assumes exactly three.
	/// </summary>
	public GameObject[]			m_fxPrefabs;
	public Score				m_score					= null;
	public GameObject			m_scoreScreenParent		= null;
	public ScoreScreen			m_scoreScreen			= null;
	public GUIButton			m_playButton			= null;
	public TextMesh				m_totalScore			= null;
	public HighScoreDisplay		m_highScoreDisplay		= null;
	/// <summary>
	/// Indexed by m_trophyIdx: Show maps Bronze, Silver and Gold to 0, 1 and 2.
	/// </summary>
	public GameObject[]			m_trophies              = null;
	public GameObject			m_sponsorLogo           = null;
	public GameObject			m_creditsParent			= null;
	public TextMesh				m_credits				= null;
	public GUIButton			m_emailButton			= null;
	public GUIButton			m_twitterButton			= null;
	public GUIButton			m_FBButton				= null;

	GameObject					m_gameObject            = null;
	Animation					m_animation             = null;
	GameObject					m_playButtonGO          = null;
	GameObject					m_emailButtonGO			= null;
	GameObject					m_twitterButtonGO		= null;
	GameObject					m_FBButtonGO			= null;
	GameObject[]				m_fxInstances           = null;
	Firework[]					m_fireworks             = null;
	Animation[]					m_trophyAnims           = null;
	State						m_state                 = State.AnimatingOn;
	/// <summary>
	/// Once this is Play, Update returns early until Show resets it to None.
	/// </summary>
	Result						m_result                = Result.None;
	/// <summary>
	/// -1 when no trophy was earned, otherwise 0 to 2.
	/// </summary>
	int							m_trophyIdx             = -1;
	/// <summary>
	/// Cast to Score.ScoreType to read the category currently being tallied.
	/// </summary>
	int							m_scoreIdx              = 0;
	int							m_scoreTotal            = 0;		// The total score displayed.
	int							m_scoreToTotal          = 0;		// The total score that needs to be tallied.
	float						m_totalingTimer         = 0.0f;
	/// <summary>
	/// Null when no trophy was earned; WaitingForTrophy treats null as an animation that has
	/// already finished.
	/// </summary>
	Animation					m_trophyAnim            = null;
	/// <summary>
	/// Credit balance read before this level's award, so the credits text can count up from it
	/// alongside the running total.
	/// </summary>
	int							m_bankCredits			= 0;

	/// <summary>
	/// Handle returned by StartEvent for the looping counter sound, kept so the sound can be
	/// stopped when tallying ends or is skipped.
	/// </summary>
	System.IntPtr				m_totalingSound         = (System.IntPtr)0;
	int							m_totalingSoundGroup    = SoundSystem.s_gidUI;
	string						m_totalingSoundEvent    = "Counter_Beep";
	System.IntPtr				m_musicSound            = (System.IntPtr)0;
	int							m_musicGoup             = SoundSystem.s_gidFE;
	string						m_musicEvent            = "Music01";

	Vector3						m_fxSpawnPos            = Vector3.zero;

	/// <summary>
	/// Normalized clip times captured by SetPaused(true) and written back on unpause; -1 until
	/// first captured.
	/// </summary>
	float						m_animationTime         = -1.0f;
	float						m_trophyAnimTime        = -1.0f;

	protected override void Awake()
	{
		base.Awake();

		if(null == m_noCameraInputCollider)
		{
			Debug.LogError("Missing no camera input collider!");
		}

		if(m_fxPrefabs.Length != 3)
		{
			Debug.LogError("Must be three FX Prefabs!");
		}

		if(null == m_highScoreDisplay)
		{
			Debug.LogError("Missing High Score Display!");
		}

		if(m_trophies.Length != 3)
		{
			Debug.LogError("Must be three trophies!");
		}

		if(null == m_sponsorLogo)
		{
			Debug.LogError("Missing SponsorLogo");
		}

		if(0.0f >= m_scoreSpeed)
		{
			Debug.LogError("Score Speed must be greater than zero");
		}

		// Caches objects that later code touches every frame or on every show.
		m_gameObject = gameObject;
		m_animation = animation;
		m_playButtonGO = m_playButton.gameObject;
		m_emailButtonGO = m_emailButton.gameObject;
		m_twitterButtonGO = m_twitterButton.gameObject;
		m_FBButtonGO = m_FBButton.gameObject;

		// Spawns one firework per tier as a hidden child, so Show and DoneTotalingScore only need
		// to toggle them.
		m_fxInstances = new GameObject[3];
		m_fireworks = new Firework[3];
		Transform thisTransform = transform;
		for(int trophyIdx=0; trophyIdx<3; ++trophyIdx)
		{
			GameObject newFX = Instantiate(m_fxPrefabs[trophyIdx]) as GameObject;
			if(null == newFX)
			{
				Debug.LogError("Failed to spawn " + m_fxPrefabs[trophyIdx]);
			}
			newFX.transform.parent = thisTransform;

			m_fxInstances[trophyIdx] = newFX;
			m_fireworks[trophyIdx] = newFX.GetComponent<Firework>() as Firework;
			newFX.SetActive(false);
		}

		m_trophyAnims = new Animation[3];
		for(int trophyIdx=0; trophyIdx<3; ++trophyIdx)
		{
			m_trophyAnims[trophyIdx] = m_trophies[trophyIdx].animation;
			if(null == m_trophyAnims[trophyIdx])
			{
				Debug.LogError("Missing animation on " + m_trophies[trophyIdx].name);
			}
		}
	}

	void OnDestroy()
	{
		// The spawned effects belong to this screen, so they are destroyed with it.
		for(int trophyIdx=0; trophyIdx<3; ++trophyIdx)
		{
			m_fireworks[trophyIdx] = null;
			
			Destroy(m_fxInstances[trophyIdx] as Object);
			m_fxInstances[trophyIdx] = null;
		}
		
		m_fxInstances = null;
		m_fireworks = null;
		m_trophyAnims = null;
	}
	
	void Update()
	{
		if(Result.None != m_result)
		{
			// We've pressed the play button, so don't process any more events.
			// The callee we notify will take care of hiding this.
			return;
		}

		// Category 0's amount was loaded by Show, so the first tally starts as soon as the intro
		// clip ends.
		if(State.AnimatingOn == m_state)
		{
			if(!m_animation.IsPlaying("WinScreenOn"))
			{
				m_scoreScreenParent.SetActive(true);
				m_creditsParent.SetActive(true);
				GoToTotalingState();
			}

			return;
		}

		// Once the share manager reports idle, the state drops to Done and is handled later in
		// this same frame.
		if(m_state == State.WaitingFBPost)
		{
			if(FBManager.m_singleton.IsIdle())
			{
				m_state = State.Done;
			}
			else
			{
				return;
			}
		}

		if(m_state == State.WaitingTweet)
		{
			if(TWManager.m_singleton.IsIdleOrUnInit())
			{
				m_state = State.Done;
			}
			else
			{
				return;
			}
		}

		// Reached only outside the intro and outside a pending share, so taps during those phases
		// do not change the camera.
		UpdateCameraMovementEnabled();
		
		switch(m_state)
		{
			case State.Scrolling:
				// CheckForSkip has already set the final total and switched state through
				// DoneTotalingScore.
				if(CheckForSkip())
				{
					break;
				}
				if(m_scoreScreen.IsAnimationFinished())
				{
					GoToTotalingState();
				}
				break;
			case State.Totaling:
				if(CheckForSkip())
				{
					SoundSystem.m_singleton.StopEvent(m_totalingSound);
					break;
				}

				m_totalingTimer += Time.deltaTime;

				// At 1000 points per second and 0.02 s per frame, 20 points are added. The step is
				// clamped to what remains: with 7 left, it adds 7, the total lands exactly, and
				// Waiting begins.
				int scoreDiff = Mathf.FloorToInt((m_scoreSpeed * Time.deltaTime));
				scoreDiff = Mathf.Min(scoreDiff, m_scoreToTotal);
				m_scoreToTotal -= scoreDiff;
				m_scoreTotal += scoreDiff;
				UpdateTotalScoreText();

				if(0 == m_scoreToTotal)
				{
					m_state = State.Waiting;
					SoundSystem.m_singleton.StopEvent(m_totalingSound);
				}
				break;
			case State.Waiting:
				if(CheckForSkip())
				{
					break;
				}
				m_totalingTimer += Time.deltaTime;
				// The timer also holds the time spent totaling, so a category whose tally
				// outlasted the minimum moves on at once.
				if(m_totalingTimer >= m_minTotalingTime)
				{
					m_scoreIdx++;
					// Indices 0 to 11 are tallied; after the last one, the trophy and bonus phase
					// begins.
					if(m_scoreIdx < 12)
					{
						// The next category waits for the strip animation in Scrolling before
						// totaling resumes.
						m_scoreToTotal = m_score.GetScore((Score.ScoreType) m_scoreIdx);
						m_scoreScreen.PlayAnimation();
						m_state = State.Scrolling;
					}
					else
					{
						DoneTotalingScore();
					}
				}
				break;
			case State.WaitingForTrophy:
				// Advances when the trophy drop ends, when there is no trophy, or on skip.
				if(null == m_trophyAnim || !m_trophyAnim.isPlaying || Utils.IsSkipPressed ())
				{
					SoundSystem.m_singleton.StartEvent(SoundSystem.s_gidUI, "Sponsor_Stamp");

					// The trophy is down, let's animate a sponsor bonus!
					m_sponsorLogo.SetActive(true);
					m_state = State.TotalingSponsorship;
					// DoneTotalingScore already loaded the sponsor bonus into m_scoreToTotal, and
					// m_scoreTotal counts on from the base total.
					m_totalingSound = SoundSystem.m_singleton.StartEvent(m_totalingSoundGroup, m_totalingSoundEvent);
				}
				break;
			case State.TotalingSponsorship:
				if(Utils.IsSkipPressed ())
				{
					// A skip jumps the display to base total plus bonus, the same amount Show
					// credited.
					m_scoreTotal = m_score.GetTotalScore() + m_score.GetSponsorBonus();
					UpdateTotalScoreText();
					SoundSystem.m_singleton.StopEvent(m_totalingSound);
					GoToDoneState();
					break;
				}

				// Same clamped rate as the category tally, so the display stops exactly at base
				// total plus bonus.
				int sponsorScoreDiff = Mathf.FloorToInt((m_scoreSpeed * Time.deltaTime));
				sponsorScoreDiff = Mathf.Min(sponsorScoreDiff, m_scoreToTotal);
				m_scoreToTotal -= sponsorScoreDiff;
				m_scoreTotal += sponsorScoreDiff;
				UpdateTotalScoreText();

				if(0 == m_scoreToTotal)
				{
					SoundSystem.m_singleton.StopEvent(m_totalingSound);
					GoToDoneState();
					break;
				}
				break;
			case State.Done:
				{
					m_playButton.Clear();
					m_emailButton.Clear();
					m_twitterButton.Clear();
					m_FBButton.Clear();
					UpdateButtonStates();
					// The else-if chain handles one button per frame, with Play taking priority
					// over sharing.
					if(m_playButton.IsJustPressed() || Utils.IsEnterPressed())
					{
						m_result = Result.Play;
						SoundSystem.m_singleton.StopEvent(m_totalingSound);
					}
					else if(m_emailButton.IsJustPressed())
					{
						Analytics.TappedShareEmail();

						SoundSystem.m_singleton.StartEvent(SoundSystem.s_gidUI, "Confirm");					
						// build a string
						string chapterName = LoadingScreen.m_singleton.GetCurrentChapterDisplayName();
						string levelName = LoadingScreen.m_singleton.GetCurrentLevelDisplayName();
						
						//content example: I got 860 points in Playa de los Squids level, in Hawaii Chapter.
						string emailBody = Language.Get("WIN_EMAIL");
						// The localized template's placeholders are filled with the base total,
						// excluding any sponsor bonus.
						emailBody = emailBody.Replace("<score>", m_score.GetTotalScore().ToString());
						emailBody = emailBody.Replace("<level_name>", levelName);
						emailBody = emailBody.Replace("<chapter_name>", chapterName);
						
						// The salutation, body and link are joined with <br> breaks.
						emailBody = string.Format("{0}<br><br>{1}<br>{2} http://www.stuntgame.example<br>",
						                          Language.Get("WIN_EMAIL_SALUTATION"),
						                          emailBody,
						                          Language.Get("WIN_EMAIL_LINK"));

						Utils.ShowEmailComposer(string.Empty, "Stunt Star: The Hollywood Years", emailBody, true);
					}
					else if(m_twitterButton.IsJustPressed())									
					{
						Analytics.TappedShareTwitter();

						SoundSystem.m_singleton.StartEvent(SoundSystem.s_gidUI, "Confirm");					

						string chapterName = LoadingScreen.m_singleton.GetCurrentChapterDisplayName();
						string levelName = LoadingScreen.m_singleton.GetCurrentLevelDisplayName();

						string tweet = Language.Get("WIN_TWEET");
						tweet = tweet.Replace("<score>", m_score.GetTotalScore().ToString());
						tweet = tweet.Replace("<level_name>", levelName);
						tweet = tweet.Replace("<chapter_name>", chapterName);
						tweet += " http://www.stuntgame.example #StuntStar";

						// On success the screen waits in WaitingTweet until the manager is idle;
						// on failure it stays in Done and shows a localized error.
						bool success = TWManager.m_singleton.Tweet(tweet);
						if(success)
						{
							m_state = State.WaitingTweet;
						}
						else
						{
							// not logged in
							Utils.ShowErrorMessage("WIN_TWEET_LOGIN_FAIL", null);
						}
					}
					else if(m_FBButton.IsJustPressed())
					{
						Analytics.TappedShareFB();

						SoundSystem.m_singleton.StartEvent(SoundSystem.s_gidUI, "Confirm");					
						FBManager.m_singleton.PostMessage(Language.Get("WIN_FBPOST"), "http://www.stuntgame.example", Language.Get("WIN_FBPOST_TITLE"));
						// Update returns early in WaitingFBPost until the manager is idle.
						m_state = State.WaitingFBPost;
					}
				}
				break;
		}
	}

	public void SetPaused(bool pause)
	{
		if(pause)
		{
			// The intro clip's position is always stored; the trophy clip's position is stored
			// only in states reached after the trophy could have started.
			AnimationState animState = m_animation["WinScreenOn"];
			m_animationTime = animState.normalizedTime;

			if(State.WaitingForTrophy == m_state ||
			   State.TotalingSponsorship == m_state ||
			   State.Done == m_state ||
			   State.WaitingFBPost == m_state ||
			   State.WaitingTweet == m_state)
			{
				if(null != m_trophyAnim)
				{
					animState = m_trophyAnim["TrophyDrop"];
					m_trophyAnimTime = animState.normalizedTime;
				}
			}
			
			// Deactivation is what pauses the screen, and everything below rebuilds state after
			// reactivation.
			m_gameObject.SetActive(false);
		}
		else
		{
			m_gameObject.SetActive(true);
			
			if(State.Done == m_state)
			{
				// Re-enables the four buttons, which may not have stayed visible while inactive.
				GoToDoneState();
			}
			
			// Restore trophy related stuff.
			for(int trophyIdx=0; trophyIdx<m_trophies.Length; ++trophyIdx)
			{
				// All trophies are hidden first, and only the awarded one is shown again if the
				// flow has reached it.
				m_trophies[trophyIdx].SetActive(false);
			}
			
			if(State.WaitingForTrophy == m_state ||
			   State.TotalingSponsorship == m_state ||
			   State.Done == m_state ||
			   State.WaitingFBPost == m_state ||
			   State.WaitingTweet == m_state)
			{
				if(0 <= m_trophyIdx)
				{
					m_trophies[m_trophyIdx].SetActive(true);
					// Resumes the drop clip from the captured position instead of restarting it.
					if(0.0f < m_trophyAnimTime)
					{
						AnimationState trophyAnimState = m_trophyAnim["TrophyDrop"];
						trophyAnimState.normalizedTime = m_trophyAnimTime;
						trophyAnimState.enabled = true;
					}
				}
			}
			
			// The logo is shown during the bonus tally, or afterwards if a bonus existed;
			// otherwise it stays hidden.
			int sponsorBonus = m_score.GetSponsorBonus();
			if((0 < sponsorBonus && 
			        (State.Done == m_state ||
			          State.WaitingFBPost == m_state ||
			          State.WaitingTweet == m_state)) ||
			   State.TotalingSponsorship == m_state)
			{
				m_sponsorLogo.SetActive(true);
			}
			else
			{
				m_sponsorLogo.SetActive(false);
			}
			
			m_highScoreDisplay.Unpause();
			
			// Hide the fireworks not belonging to the awarded trophy.
			for(int fxIdx=0; fxIdx<3; ++fxIdx)
			{
				if(fxIdx != m_trophyIdx)
				{
					// Only the awarded tier's firework is left as it was.
					m_fireworks[fxIdx].Hide();
				}
			}
			
			// Update the score.
			if(State.AnimatingOn != m_state)
			{
				// Before the intro ends, score and credits stay hidden, matching Show.
				m_scoreScreenParent.SetActive(true);
				m_creditsParent.SetActive(true);
			}
			else
			{
				m_scoreScreenParent.SetActive(false);
				m_creditsParent.SetActive(false);
			}
			
			// Resumes the intro clip from the position captured on pause.
			AnimationState animState = m_animation["WinScreenOn"];
			animState.normalizedTime = m_animationTime;
			animState.enabled = true;
		}
	}
	
	public void Show(bool newHighScore, int highScore, LoadingScreen.LevelCompletion levelCompletion, int nextTrophyScore)
	{
		// The buttons stay hidden until GoToDoneState.
		m_gameObject.SetActive(true);
		m_animation.Play();
		
		m_playButtonGO.SetActive(false);
		m_emailButtonGO.SetActive(false);
		m_twitterButtonGO.SetActive(false);
		m_FBButtonGO.SetActive(false);
		
		// Since we've made it this far, we definitely have completed the level once.
		if(LoadingScreen.LevelCompletion.Unlocked != levelCompletion &&
		   LoadingScreen.LevelCompletion.Bronze != levelCompletion &&
		   LoadingScreen.LevelCompletion.Silver != levelCompletion &&
		   LoadingScreen.LevelCompletion.Gold != levelCompletion)
		{
			// Only logs; the switch below still maps any other value to no trophy.
			Debug.LogError("Invalid number of levelCompletion " + levelCompletion);
		}
		
		m_state = State.AnimatingOn;
		m_result = Result.None;

		// Let's initialize the score stuff.
		m_scoreIdx = 0;
		m_scoreTotal = 0;
		// Category 0 is loaded now, and the AnimatingOn branch of Update begins totaling it.
		m_scoreToTotal = m_score.GetScore((Score.ScoreType) m_scoreIdx);
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		// Read before GiveCredits below, so the credits text counts up from the old balance to the
		// new one.
		m_bankCredits = saveGameData.GetCredits();
		UpdateTotalScoreText();
		m_scoreScreen.Show();
		
		// Make sure all the trophies are hidden.
		for(int trophyIdx=0; trophyIdx<m_trophies.Length; ++trophyIdx)
		{
			m_trophies[trophyIdx].SetActive(false);
		}
		
		// Make sure to disable the sponsor logo.
		m_sponsorLogo.SetActive(false);

		// Give the player their credits!
		saveGameData.GiveCredits(m_score.GetTotalScore() + m_score.GetSponsorBonus());

		// Unlocked, or any value not listed, means no trophy, and m_trophyIdx is -1.
		switch(levelCompletion)
		{
			case LoadingScreen.LevelCompletion.Bronze:
				m_trophyIdx = 0;
				break;
			case LoadingScreen.LevelCompletion.Silver:
				m_trophyIdx = 1;
				break;
			case LoadingScreen.LevelCompletion.Gold:
				m_trophyIdx = 2;
				break;
			default:
				m_trophyIdx = -1;
				break;
		}

		// Tier passed as 0 to 3, where 0 means no trophy.
		m_highScoreDisplay.Show(newHighScore, highScore, m_trophyIdx + 1, nextTrophyScore);
		
		// Let's animate in some fireworks.
		m_fxSpawnPos = m_GUICamera.ScreenToWorldPoint(new Vector2(Screen.width * 0.5f, 0.0f));
		m_fxSpawnPos += m_fxOffset;
		for(int trophyIdx=0; trophyIdx<3; ++trophyIdx)
		{
			// Silver and gold fireworks start with the screen; bronze fireworks wait for
			// DoneTotalingScore.
			if(trophyIdx == m_trophyIdx && 1 <= m_trophyIdx)
			{
				m_fireworks[m_trophyIdx].Show(m_fxSpawnPos);
			}
			else
			{
				m_fireworks[trophyIdx].Hide();
			}
		}
		
		if(LoadingScreen.m_singleton.IsStadiumLevel())
		{
			m_musicSound = SoundSystem.m_singleton.StartEvent(m_musicGoup, m_musicEvent);
		}
		
		// Hide the score and credits when initializing, make sure they become visible again when the end animation finishes scrolling in
		m_scoreScreenParent.SetActive (false);
		m_creditsParent.SetActive (false);
	}
	
	public void Hide()
	{
		// Stops the counter sound and, on stadium levels, the music started by Show.
		SoundSystem soundSystem = SoundSystem.m_singleton;
		soundSystem.StopEvent(m_totalingSound);
		if(LoadingScreen.m_singleton.IsStadiumLevel())
		{
			soundSystem.StopEvent(m_musicSound);
		}
		
		for(int trophyIdx=0; trophyIdx<3; ++trophyIdx)
		{
			m_fireworks[trophyIdx].Hide();
		}
		
		m_gameObject.SetActive(false);
	}
	
	public bool PlayPressed()
	{
		// Stays true until the next Show.
		return Result.Play == m_result;
	}

	void UpdateTotalScoreText()
	{
		// With a bank of 500 and a running total of 120, the texts read 120 and 620, each followed
		// by the currency suffix.
		string soffCharacter = " " + Language.Get("CURRENCY_SHORT");
		m_totalScore.text = m_scoreTotal.ToString() + soffCharacter;
		m_credits.text = (m_bankCredits + m_scoreTotal) + soffCharacter;
	}

	bool CheckForSkip()
	{
		// Jumps the display to the base total, without the bonus, and finishes the tally; the
		// bonus phase can still follow.
		if(Utils.IsSkipPressed())
		{
			m_scoreTotal = m_score.GetTotalScore();
			UpdateTotalScoreText();
			DoneTotalingScore();
			return true;
		}

		return false;
	}

	void GoToTotalingState()
	{
		m_state = State.Totaling;
		m_totalingTimer = 0.0f;
		// With nothing to tally, a single beep plays and the zero-point category goes straight to
		// Waiting on the next frame.
		if(0 < m_scoreToTotal)
		{	
			m_totalingSound = SoundSystem.m_singleton.StartEvent(m_totalingSoundGroup, m_totalingSoundEvent);
		}
		else
		{
			// FMOD Events return 0 if unsuccessful, so we make sure to not call a null/invalid event
			SoundSystem.m_singleton.StartEvent(SoundSystem.s_gidUI, "counter_beep_single");
		}
	}

	void GoToDoneState()
	{
		// Entering Done also shows the play and share buttons.
		m_state = State.Done;
		m_playButtonGO.SetActive(true);
		m_emailButtonGO.SetActive(true);
		m_twitterButtonGO.SetActive(true);
		m_FBButtonGO.SetActive(true);
	}

	void DoneTotalingScore()
	{
		// Shows the awarded trophy and starts its drop clip; bronze fireworks start here, while
		// higher tiers already started in Show.
		m_scoreScreen.Finish();
		if(0 <= m_trophyIdx)
		{
			m_trophies[m_trophyIdx].SetActive(true);
			m_trophyAnim = m_trophyAnims[m_trophyIdx];
			m_trophyAnim.Play();

			// Let's spawn some fireworks!
			if(0 == m_trophyIdx)
			{
				m_fireworks[m_trophyIdx].Show(m_fxSpawnPos);
			}
		}
		else
		{
			m_trophyAnim = null;
		}
		
		// A positive bonus goes through the trophy wait and the sponsorship tally; otherwise the
		// screen finishes at once.
		int sponsorBonus = m_score.GetSponsorBonus();
		if(0 < sponsorBonus)
		{
			m_scoreToTotal = sponsorBonus;
			m_state = State.WaitingForTrophy;
		}
		else
		{
			GoToDoneState();
		}

		m_highScoreDisplay.ShowNextTrophyScore();
	}

	void UpdateCameraMovementEnabled()
	{
		// While an alert is open, the camera setting is left as it is.
		if(AlertScreen.m_singleton.IsActive())
		{
			return;
		}
		
		bool pressed = false;
		bool withinMovementDisableArea = false;
		// With multi-touch, any new touch counts as a press, and the search stops at the first new
		// touch inside the collider.
		if(Utils.IsMultiTouchEnabled())
		{
			for(int touchIdx=0; touchIdx<Input.touchCount; ++touchIdx)
			{
				Touch touch = Input.GetTouch(touchIdx);
				if(TouchPhase.Began == touch.phase)
				{
					pressed = true;
					if(WithinInputArea(touch.position))
					{
						withinMovementDisableArea = true;
						break;
					}
				}
			}
		}
		else
		{
			if(Utils.GetMouseButtonDown())
			{
				pressed = true;
				if(WithinInputArea(Input.mousePosition))
				{
					withinMovementDisableArea = true;
				}
			}
		}
		
		// Only a new press changes the setting: it is off if the press lands in the collider and
		// on otherwise, and it is written only when it differs.
		if(pressed)
		{
			bool enabled = !withinMovementDisableArea;
			CameraController cameraController = CameraController.m_sSingleton;
			bool cameraMovementEnabled = cameraController.GetMovementEnabled();
			if(enabled != cameraMovementEnabled)
			{
				cameraController.SetMovementEnabled(enabled);
			}
		}
	}
	
	bool WithinInputArea(Vector2 pos)
	{
		// Projects the screen point through the GUI camera and casts along the camera's forward
		// direction, up to its far clip distance, against the collider alone.
		Vector3 point = m_GUICamera.ScreenToWorldPoint(pos);
		Ray ray = new Ray(point, m_GUICameraGO.transform.forward);
		RaycastHit hitInfo;
		return m_noCameraInputCollider.Raycast(ray, out hitInfo, m_GUICamera.farClipPlane);
	}

	enum Result
	{
		None,
		Play
	}

	/// <summary>
	/// Listed in the order of the normal flow; SetPaused groups the values from WaitingForTrophy
	/// onward as having reached the trophy reveal.
	/// </summary>
	enum State
	{
		AnimatingOn,										// Doing the intro animation.
		Scrolling,											// Scrolling down the strip.
		Totaling,											// Tallying the score.
		Waiting,											// Waiting briefly for the score to finish playing.
		WaitingForTrophy,									// Wait for the trophy to stop animating.
		TotalingSponsorship,								// Tallying the score with sponsorship.
		Done,												// We're done with the score screen.
		WaitingFBPost,										// We're waiting for a facebook post to finish.
		WaitingTweet,										// Waiting for a tweet to be sent.
	}
}
