using UnityEngine;

// The director's speech bubble, one bubble object per size, and the next button that the
// in-game speeches use. A bubble pops in by scaling up on real time, as it also shows while paused.
public class DirectorBubbles : GUIScreen
{
	public enum Size
	{
		Small,
		Medium,
		Large
	}

	public static DirectorBubbles m_singleton = null;

	public GameObject[] m_bubbles;		// In Size order, each with a TextMesh in its children.
	public GUIButton m_nextButton;
	public float m_popTime = 0.2f;

	private Vector3[] m_bubbleScales;
	private Transform m_poppingT = null;
	private Vector3 m_poppingScale;
	private float m_popStartTime;

	protected override void Awake()
	{
		base.Awake();
		m_singleton = this;
		if (3 != m_bubbles.Length)
		{
			Debug.LogError("Must be one bubble per size!");
		}
		if (null == m_nextButton)
		{
			Debug.LogError("Missing Next Button!");
		}
		m_bubbleScales = new Vector3[m_bubbles.Length];
		for (int i = 0; i < m_bubbles.Length; ++i)
		{
			m_bubbleScales[i] = m_bubbles[i].transform.localScale;
		}
	}

	private void Update()
	{
		m_nextButton.Clear();
		UpdateButtonStates();

		if (m_poppingT)
		{
			float f = Mathf.Min((Time.realtimeSinceStartup - m_popStartTime) / m_popTime, 1.0f);
			m_poppingT.localScale = m_poppingScale * f;
			if (1.0f <= f)
			{
				m_poppingT = null;
			}
		}
	}

	// Without animation the bubble keeps its scale, so a button parented to it stays in place.
	public void Show(string text, Size size, bool animate = true)
	{
		gameObject.SetActive(true);
		for (int i = 0; i < m_bubbles.Length; ++i)
		{
			m_bubbles[i].SetActive(i == (int)size);
		}
		m_bubbles[(int)size].GetComponentInChildren<TextMesh>().text = text;
		m_nextButton.Clear();
		m_nextButton.gameObject.SetActive(false);
		if (animate)
		{
			ResetScale(size);
			m_poppingT = GetBubbleTransform(size);
			m_poppingScale = m_poppingT.localScale;
			m_popStartTime = Time.realtimeSinceStartup;
			m_poppingT.localScale = Vector3.zero;
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void ResetScale(Size size)
	{
		m_poppingT = null;
		GetBubbleTransform(size).localScale = m_bubbleScales[(int)size];
	}

	public Transform GetBubbleTransform(Size size)
	{
		return m_bubbles[(int)size].transform;
	}
}
