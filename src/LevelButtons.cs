/*
 * Builds a fixed grid of 30 level buttons once, then fills it for each chapter from LoadingScreen,
 * hiding unused buttons and optionally attaching a highlight to one level. Selecting a button
 * plays a sound, may show an ad, and asks LoadingScreen to load that chapter and level. After each
 * SetChapter the scroll range is recomputed, and a highlighted level in a lower row moves the list
 * along its scroll range toward it.
 */
using UnityEngine;

public class LevelButtons : GUIListScreen
{
	public GameObject m_levelButtonPrefab;

	public GameObject m_levelHighlightPrefab;

	private GameObject[] m_levelButtonGOs;

	private GameObject m_levelHighlightInstance;

	private Transform m_levelHighlightT;

	private LevelButton[] m_levelButtons;

	private bool m_paused;

	private bool m_showAd;

	public float m_buttonSpacingX = 0.05f;

	/// <summary>
	/// Buttons are created for this many levels, so a chapter with more levels shows only its first
	/// 30.
	/// </summary>
	private int m_maxLevels = 30;

	/// <summary>
	/// Chapter passed to LoadLevel; it stays -1 until SetChapter runs.
	/// </summary>
	private int m_currentChapter = -1;

	protected override void Awake()
	{
		base.Awake();
		if (null == m_levelButtonPrefab)
		{
			Debug.LogError("Missing Level Button Prefab!");
		}
		// The single highlight is reparented under the highlighted button in SetChapter and is
		// hidden otherwise.
		m_levelHighlightInstance = Object.Instantiate(m_levelHighlightPrefab) as GameObject;
		if (null == m_levelHighlightInstance)
		{
			Debug.LogError("Failed to create " + m_levelHighlightPrefab.name);
		}
		m_levelHighlightT = m_levelHighlightInstance.transform;
		m_levelHighlightT.parent = transform;
		m_levelHighlightInstance.SetActive(false);
		Vector3 position = m_buttonPosition.position;
		m_levelButtonGOs = new GameObject[m_maxLevels];
		m_levelButtons = new LevelButton[m_maxLevels];
		m_buttons = new GUIButton[m_maxLevels];
		for (int i = 0; i < m_maxLevels; i++)
		{
			GameObject levelButtonGO = Object.Instantiate(m_levelButtonPrefab) as GameObject;
			if (null == levelButtonGO)
			{
				Debug.LogError("Failed to create " + m_levelButtonPrefab.name);
			}
			Transform levelButtonT = levelButtonGO.transform;
			levelButtonT.parent = m_transform;
			levelButtonT.position = position;
			levelButtonT.rotation = m_buttonPosition.rotation;
			BoxCollider boxCollider = levelButtonGO.GetComponentInChildren<BoxCollider>();
			// Buttons run six per row along z. After every sixth button (i = 5, 11, ...), z
			// returns to the row start and y drops by one collider height plus m_buttonSpacing.
			if ((i + 1) % 6 == 0)
			{
				position.z = m_buttonPosition.position.z;
				position.y -= boxCollider.size.y + m_buttonSpacing;
			}
			else
			{
				position.z += boxCollider.size.x + m_buttonSpacingX;
			}
			LevelButton levelButton = levelButtonGO.GetComponent<LevelButton>();
			if (null == levelButton)
			{
				Debug.LogError("Missing LevelButton component!");
			}
			m_levelButtons[i] = levelButton;
			m_buttons[i] = levelButton;
			m_levelButtonGOs[i] = levelButtonGO;
		}
		CalcMaxY();
	}

	protected override void OnDestroy()
	{
		Object.Destroy(m_levelHighlightInstance);
		m_levelHighlightInstance = null;
		m_levelButtons = null;
		m_buttons = null;
		for (int i = 0; i < m_levelButtonGOs.Length; i++)
		{
			Object.Destroy(m_levelButtonGOs[i]);
		}
		m_levelButtonGOs = null;
		base.OnDestroy();
	}

	protected override void Update()
	{
		if (!m_paused)
		{
			base.Update();
		}
	}

	public void SetShowAd(bool showAd)
	{
		m_showAd = showAd;
	}

	public override bool Select(int index)
	{
		SoundSystem.m_singleton.StartEvent(SoundEvent.Common, "Confirm");
		if (m_showAd)
		{
			Chartboost.m_singleton.ShowAd();
		}
		// The chapter is whatever the last SetChapter set. The index is the button's position,
		// which matches the level index because buttons are filled in order.
		LoadingScreen.m_singleton.LoadLevel(m_currentChapter, index, LevelTime.m_singleton.GetLevelTime());
		return true;
	}

	public void SetChapter(int chapter, string levelToHighlight)
	{
		if (0 > chapter)
		{
			Debug.LogError("Error! LevelButtons.SetChapter " + chapter);
		}
		m_currentChapter = chapter;
		LoadingScreen loadingScreen = LoadingScreen.m_singleton;
		int numLevels = Mathf.Min(loadingScreen.GetNumberLevels(chapter), m_maxLevels);
		for (int i = 0; i < numLevels; i++)
		{
			m_levelButtonGOs[i].SetActive(true);
			m_levelButtons[i].Set(loadingScreen.GetLevelCompletion(chapter, i), loadingScreen.GetLevelDisplayName(chapter, i), loadingScreen.GetLevelIcon(chapter, i));
		}
		// The index is used only when the highlighted level is in this chapter and has a button.
		int levelIdx = loadingScreen.GetLevelIdx(levelToHighlight);
		bool showHighlight = loadingScreen.GetLevelChapterIdx(levelToHighlight) == chapter && levelIdx < numLevels;
		if (showHighlight)
		{
			m_levelHighlightInstance.SetActive(true);
			m_levelHighlightT.parent = m_levelButtonGOs[levelIdx].transform;
			m_levelHighlightT.localPosition = Vector3.zero;
			m_levelHighlightT.localRotation = Quaternion.identity;
		}
		else
		{
			m_levelHighlightInstance.SetActive(false);
		}
		if (numLevels < m_maxLevels)
		{
			for (int j = numLevels; j < m_maxLevels; j++)
			{
				m_levelButtonGOs[j].SetActive(false);
			}
		}
		ResetList();
		CalcMaxY();
		if (showHighlight)
		{
			// With 24 or fewer levels (at most four rows), a highlight at index 12 or higher
			// scrolls to the end. With more levels, index 18 or higher scrolls to the end and
			// indices 12 to 17 scroll to the midpoint. Example: 30 levels with levelIdx 14 gives y
			// = (max + min) / 2.
			if (24 >= numLevels)
			{
				if (12 <= levelIdx)
				{
					Vector3 localPosition = m_transform.localPosition;
					localPosition.y = GetMaxY();
					m_transform.localPosition = localPosition;
				}
			}
			else if (18 <= levelIdx)
			{
				Vector3 localPosition = m_transform.localPosition;
				localPosition.y = GetMaxY();
				m_transform.localPosition = localPosition;
			}
			else if (12 <= levelIdx)
			{
				Vector3 localPosition = m_transform.localPosition;
				localPosition.y = 0.5f * (GetMaxY() + GetMinY());
				m_transform.localPosition = localPosition;
			}
		}
	}

	public void SetPaused(bool paused)
	{
		m_paused = paused;
	}
}
