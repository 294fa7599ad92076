/*
 * Runs one leaderboard page: each frame it polls its buttons and the LeaderboardList, switches
 * between the friends and all-time views, and records a Result that the caller reads through
 * GetResult. Once a result is set, or while paused, Update stops handling input until Show resets
 * the result to None. A load error in the list shows a message and forces Result.Back.
 */
using UnityEngine;

public class LeaderboardScreen : GUIScreen
{
	public enum Result
	{
		None,
		Back,
		Leaderboards
	}

	public LeaderboardList m_leaderboardList;

	public GUIButton m_backButton;

	public GUIButton m_leaderboardsButton;

	public GUIButton m_friendsButton;

	public GUIButton m_allTimeButton;

	public TextMesh m_titleText;

	public string[] m_leaderboardTitleKeys;

	private GameObject m_gameObject;

	private TextMesh m_friendText;

	private TextMesh m_allTimeText;

	private Result m_result;

	private bool m_paused;

	private DoubleClick m_doubleClick = new DoubleClick();

	protected override void Awake()
	{
		base.Awake();
		if (null == m_backButton)
		{
			Debug.LogError("Missing Back Button!");
		}
		if (null == m_leaderboardsButton)
		{
			Debug.LogError("Missing Leaderboards Button!");
		}
		if (null == m_friendsButton)
		{
			Debug.LogError("Missing Friends Button!");
		}
		m_friendText = m_friendsButton.GetComponentInChildren<TextMesh>();
		if (null == m_allTimeButton)
		{
			Debug.LogError("Missing All Time Button!");
		}
		if (null == m_titleText)
		{
			Debug.LogError("Missing Title Text!");
		}
		m_allTimeText = m_allTimeButton.GetComponentInChildren<TextMesh>();
		m_gameObject = gameObject;
	}

	private void Update()
	{
		if (Result.None != m_result || m_paused)
		{
			return;
		}
		// An error takes priority over input, and the message appears only once because the Back
		// result stops further updates.
		if (m_leaderboardList.HasError())
		{
			Utils.ShowErrorMessage("LB_LOADFAIL", null);
			m_result = Result.Back;
			return;
		}
		m_backButton.Clear();
		m_leaderboardsButton.Clear();
		m_friendsButton.Clear();
		m_allTimeButton.Clear();
		UpdateButtonStates();
		if (m_backButton.IsJustPressed() || Utils.IsBackPressed())
		{
			m_result = Result.Back;
		}
		else if (m_leaderboardsButton.IsJustPressed())
		{
			m_result = Result.Leaderboards;
		}
		else if (m_leaderboardList.IsIdle())
		{
			if (m_friendsButton.IsJustPressed())
			{
				// The active tab's label is white and the other is grey.
				m_allTimeText.color = Color.grey;
				m_friendText.color = Color.white;
				m_leaderboardList.ShowFriends();
				m_doubleClick.Reset();
				SoundSystem.m_singleton.StartEvent(SoundEvent.Common, "Select");
			}
			else if (m_allTimeButton.IsJustPressed())
			{
				m_friendText.color = Color.grey;
				m_allTimeText.color = Color.white;
				m_leaderboardList.ShowAllTime();
				m_doubleClick.Reset();
				SoundSystem.m_singleton.StartEvent(SoundEvent.Common, "Select");
			}
			else if (m_leaderboardList.IsShowingAllTime() && m_doubleClick.Update())
			{
				m_leaderboardList.ToggleShowTop();
			}
		}
		else
		{
			m_doubleClick.Reset();
		}
	}

	public void Show()
	{
		// An index outside the title keys is logged and replaced by 0, so the call below stays
		// within the array.
		int idx = m_leaderboardList.GetIdx();
		if (0 > idx || m_leaderboardTitleKeys.Length <= idx)
		{
			Debug.LogError("LeadboardScreen.Show() Invalid idx!");
			idx = 0;
		}
		Show(idx);
		m_doubleClick.Reset();
	}

	/// <summary>
	/// Starts the list on the given leaderboard with the all-time tab highlighted; idx is not
	/// range-checked here.
	/// </summary>
	public void Show(int idx)
	{
		m_gameObject.SetActive(true);
		m_leaderboardList.Show(idx);
		m_friendText.color = Color.grey;
		m_allTimeText.color = Color.white;
		m_titleText.text = Language.Get(m_leaderboardTitleKeys[idx]);
		m_result = Result.None;
	}

	public void Hide()
	{
		m_leaderboardList.Hide();
		m_gameObject.SetActive(false);
	}

	public void SetPaused(bool paused)
	{
		m_paused = paused;
		// The screen object is hidden while paused, and the list is paused with it.
		m_gameObject.SetActive(!paused);
		m_leaderboardList.SetPaused(paused);
		if (paused)
		{
			m_doubleClick.Reset();
		}
	}

	public Result GetResult()
	{
		return m_result;
	}
}
