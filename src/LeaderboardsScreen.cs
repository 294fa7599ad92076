/*
 * Shows the leaderboard list and turns a back press or a list selection into a Result that the
 * caller polls with GetResult; the chosen index comes from GetSelectedIdx. After a result is set,
 * or while paused, Update ignores input until Show resets it.
 */
using UnityEngine;

public class LeaderboardsScreen : GUIScreen
{
	public enum Result
	{
		None,
		Back,
		SelectedLeaderboard
	}

	public LeaderboardsList m_leaderboardsList;

	public GUIButton m_backButton;

	private GameObject m_gameObject;

	private Result m_result;

	private bool m_paused;

	protected override void Awake()
	{
		base.Awake();
		if (null == m_backButton)
		{
			Debug.LogError("Missing Back Button!");
		}
		m_gameObject = gameObject;
	}

	private void Update()
	{
		if (Result.None != m_result || m_paused)
		{
			return;
		}
		m_backButton.Clear();
		UpdateButtonStates();
		if (m_backButton.IsJustPressed() || Utils.IsBackPressed())
		{
			m_result = Result.Back;
		}
		else if (-1 != m_leaderboardsList.GetSelectedIdx())
		{
			m_result = Result.SelectedLeaderboard;
		}
	}

	public void Show()
	{
		m_gameObject.SetActive(true);
		m_leaderboardsList.Show();
		m_result = Result.None;
	}

	public void Hide()
	{
		m_gameObject.SetActive(false);
	}

	public void SetPaused(bool paused)
	{
		m_paused = paused;
		m_gameObject.SetActive(!paused);
		m_leaderboardsList.SetPaused(paused);
	}

	public Result GetResult()
	{
		return m_result;
	}

	public int GetSelectedIdx()
	{
		return m_leaderboardsList.GetSelectedIdx();
	}
}
