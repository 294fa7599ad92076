/*
 * Lists the leaderboards and shows the player's rank on each, which arrives through a callback
 * from Scoreoid. Show requests every rank, and the callback stores each result in a per-entry
 * LeaderboardRank. Update copies any newly set rank onto its button and marks the entry idle.
 * Select only records the index, which the owning screen polls through GetSelectedIdx.
 */
using UnityEngine;

public class LeaderboardsList : GUIListScreen
{
	/// <summary>
	/// Tracks one rank request. It starts as UnInit, Get moves it to Getting, the callback's Set
	/// moves it to Set, and Clear moves it to Idle once the value is shown. The rank and count stay
	/// cached after Clear.
	/// </summary>
	private class LeaderboardRank
	{
		private enum State
		{
			UnInit,
			Getting,
			Set,
			Idle
		}

		private State m_state;

		public int m_rank = -1;

		public int m_count = -1;

		public bool IsSet()
		{
			return State.Set == m_state;
		}

		public void Get()
		{
			m_state = State.Getting;
		}

		public bool IsIdle()
		{
			return State.Idle == m_state;
		}

		public bool IsGetting()
		{
			return State.Getting == m_state;
		}

		public void Clear()
		{
			m_state = State.Idle;
		}

		public void Set(int rank, int count)
		{
			m_rank = rank;
			m_count = count;
			m_state = State.Set;
		}
	}

	public LeaderboardButton[] m_leaderboardsList;

	private LeaderboardRank[] m_ranks;

	private bool m_paused;

	private int m_selectedIdx = -1;

	protected override void Awake()
	{
		base.Awake();
		int numLeaderboards = m_leaderboardsList.Length;
		m_buttons = new GUIButton[numLeaderboards];
		for (int i = 0; i < numLeaderboards; i++)
		{
			m_buttons[i] = m_leaderboardsList[i];
		}
		// Scroll range is the distance from the list origin to the last button; an empty list
		// makes numLeaderboards - 1 index out of range.
		SetMaxY(m_transform.localPosition.y - m_buttons[numLeaderboards - 1].transform.localPosition.y);
		m_ranks = new LeaderboardRank[numLeaderboards];
		for (int j = 0; j < numLeaderboards; j++)
		{
			m_ranks[j] = new LeaderboardRank();
		}
	}

	protected override void OnDestroy()
	{
		for (int i = 0; i < m_ranks.Length; i++)
		{
			m_ranks[i] = null;
		}
		m_ranks = null;
		base.OnDestroy();
	}

	protected override void Update()
	{
		if (m_paused)
		{
			return;
		}
		for (int i = 0; i < m_leaderboardsList.Length; i++)
		{
			LeaderboardRank leaderboardRank = m_ranks[i];
			if (leaderboardRank.IsSet())
			{
				m_leaderboardsList[i].Set(leaderboardRank.m_rank, leaderboardRank.m_count);
				leaderboardRank.Clear();
			}
		}
		base.Update();
	}

	public override bool Select(int index)
	{
		m_selectedIdx = index;
		return true;
	}

	public void Show()
	{
		for (int i = 0; i < m_leaderboardsList.Length; i++)
		{
			// Once OnDestroy has cleared the ranks, requests are still sent, but the callback
			// discards their results.
			if (m_ranks == null)
			{
				m_leaderboardsList[i].ClearText();
				Scoreoid.m_singleton.GetLeaderboardRank(i, ReceievedLeaderboardRank);
				continue;
			}
			LeaderboardRank leaderboardRank = m_ranks[i];
			// A request already in flight is not repeated, and the label stays blank until it
			// answers.
			if (leaderboardRank.IsGetting())
			{
				m_leaderboardsList[i].ClearText();
				continue;
			}
			// Set or Idle means a rank arrived earlier, so the cached value is shown while it
			// refreshes; UnInit shows a blank label.
			if (leaderboardRank.IsSet() || leaderboardRank.IsIdle())
			{
				m_leaderboardsList[i].Set(leaderboardRank.m_rank, leaderboardRank.m_count);
			}
			else
			{
				m_leaderboardsList[i].ClearText();
			}
			leaderboardRank.Get();
			Scoreoid.m_singleton.GetLeaderboardRank(i, ReceievedLeaderboardRank);
		}
		m_selectedIdx = -1;
	}

	public void SetPaused(bool paused)
	{
		m_paused = paused;
	}

	public int GetSelectedIdx()
	{
		return m_selectedIdx;
	}

	private void ReceievedLeaderboardRank(int id, int rank, int count)
	{
		if (m_ranks != null)
		{
			m_ranks[id].Set(rank, count);
		}
	}
}
