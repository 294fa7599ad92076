using UnityEngine;

// Shown when a take fails: why, the number of the next take, and Restart or Bailout. A delayed
// show waits so the crash can be watched first.
public class FailScreen : GUIScreen
{
	// The order matches m_reasonKeys.
	public enum FailReason
	{
		FailTrigger,
		HitHead,
		StoppedOutOfFlags,
		TimeOut,
		VehicleDestroyed
	}

	public GUIButton m_restartButton;
	public GUIButton m_bailoutButton;
	public TextMesh m_reasonText;
	public TextMesh m_takeText;
	public float m_delayTime = 2.0f;
	public string[] m_reasonKeys = { "FAIL_TRIGGER", "FAIL_HIT_HEAD", "FAIL_OUT_OF_FLAGS", "FAIL_TIME_OUT", "FAIL_VEHICLE_DESTROYED" };
	public string m_takeKey = "FAIL_TAKE";

	private Transform m_transform;
	private float m_delayTimer = 0.0f;

	protected override void Awake()
	{
		base.Awake();
		if (null == m_restartButton)
		{
			Debug.LogError("Missing Restart Button!");
		}
		if (null == m_bailoutButton)
		{
			Debug.LogError("Missing Bailout Button!");
		}
		m_transform = transform;
	}

	private void Update()
	{
		ClearButtons();
		if (0.0f < m_delayTimer)
		{
			m_delayTimer -= Time.deltaTime;
			if (0.0f < m_delayTimer)
			{
				return;
			}
			ShowChildren(true);
		}
		UpdateButtonStates();
	}

	public void Show(bool delay, FailReason failReason, int takeNum)
	{
		gameObject.SetActive(true);
		m_reasonText.text = Language.Get(m_reasonKeys[(int)failReason]);
		m_takeText.text = Language.Get(m_takeKey) + " " + takeNum;
		m_delayTimer = delay ? m_delayTime : 0.0f;
		ShowChildren(!delay);
		ClearButtons();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	// While paused the screen is put away, and the delay resumes with it. A press from before
	// the pause must not be read after it.
	public void SetPaused(bool paused)
	{
		gameObject.SetActive(!paused);
		ClearButtons();
	}

	public bool RestartPressed()
	{
		return m_restartButton.IsJustPressed();
	}

	public bool BailoutPressed()
	{
		return m_bailoutButton.IsJustPressed();
	}

	private void ClearButtons()
	{
		m_restartButton.Clear();
		m_bailoutButton.Clear();
	}

	private void ShowChildren(bool show)
	{
		for (int i = 0; i < m_transform.childCount; ++i)
		{
			m_transform.GetChild(i).gameObject.SetActive(show);
		}
	}
}
