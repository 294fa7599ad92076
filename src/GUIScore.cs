/*
 * Shows a running score total and two floating score items that appear above the vehicle and fly
 * to the total. Each change to a non-zero score launches the next item in turn with the
 * difference. Before that, an item still showing is banked into the total, and the other item, if
 * still bouncing, is sent moving. Items that finish their flight add their value to the shown
 * total. Enable must supply a GameController before a score change, because launch positions come
 * from its camera target.
 */
using UnityEngine;

public class GUIScore : MonoBehaviour
{
	public Camera m_GUICamera;
	public Vector3 m_vehicleOffset;
	public GameObject[] m_scoreItemGOs;
	public TextMesh m_textMesh;
	public MeshRenderer m_meshRenderer;
	private GameController m_gameController;
	private int m_oldScore;
	private int m_scoreStrInt;
	/// <summary>
	/// Two items are expected; OnEnable fills them by index from m_scoreItemGOs.
	/// </summary>
	private GUIScoreItem[] m_scoreItems = new GUIScoreItem[2];
	private int m_nextScoreItem;

	void Awake()
	{
		if (2 != m_scoreItemGOs.Length)
		{
			Debug.LogError("Must have 2 score items!");
		}
	}

    /// <summary>
    /// Start runs after OnEnable, so the items are already found when ResetGUIScore uses them.
    /// </summary>
    void Start()
    {
        ResetGUIScore();
        Disable();
    }

	void OnEnable()
	{
		for (int i = 0; i < m_scoreItems.Length; ++i)
		{
			m_scoreItems[i] = m_scoreItemGOs[i].GetComponentInChildren<GUIScoreItem>();
			if (null == m_scoreItems[i])
			{
				Debug.LogError("Missing GUIScoreItem!");
			}
		}
	}

	/// <summary>
	/// Items still showing are banked into the total so no points are lost; the references are
	/// dropped and found again on the next OnEnable.
	/// </summary>
	void OnDisable()
	{
		for (int i = 0; i < m_scoreItems.Length; ++i)
		{
			if (true == m_scoreItems[i].IsActive())
			{
				m_scoreStrInt += m_scoreItems[i].GetScore();
				m_scoreItems[i].ResetItem();
				UpdateText();
			}

			m_scoreItems[i] = null;
		}
	}

	public void Enable(GameController gameController, int newScore, Color lastScoreColor)
	{
		m_gameController = gameController;

		UpdateScore(newScore, lastScoreColor);

		m_meshRenderer.enabled = true;

		foreach (GUIScoreItem scoreItem in m_scoreItems)
		{
			if (true == scoreItem.IsActive())
			{
				scoreItem.Enable();
			}
		}
	}

	public void Disable()
	{
		m_meshRenderer.enabled = false;

		foreach (GUIScoreItem scoreItem in m_scoreItems)
		{
			if (null != scoreItem)
			{
				scoreItem.Disable();
			}
		}
	}

	public void UpdateScore(int newScore, Color lastScoreColor)
	{
		// A score of 0 resets everything; any other change animates the difference, for example
		// from 150 to 200 an item shows 50.
		if (m_oldScore != newScore)
		{
			if (0 == newScore)
			{
				ResetGUIScore();
			}
			else
			{
				GUIScoreItem scoreItem = m_scoreItems[m_nextScoreItem];
				// This item is being reused while still showing, so its value goes into the total
				// first.
				if (true == scoreItem.IsActive())
				{
					m_scoreStrInt += scoreItem.GetScore();
					UpdateText();
				}

				// The vehicle target plus offset is projected to the screen by the game camera,
				// then back into world space through the GUI camera.
				Vector3 cameraTargetPos = m_gameController.GetCameraTargetPos() + m_vehicleOffset;
				Camera camera = CameraController.m_sSingleton.GetCamera();
				Vector2 screenPos = camera.WorldToScreenPoint(cameraTargetPos);
				Vector3 startPos = m_GUICamera.ScreenToWorldPoint(screenPos);

				scoreItem.Go(newScore - m_oldScore, startPos, transform.position, lastScoreColor);

				for (int i = 0; i < m_scoreItems.Length; ++i)
				{
					if (i != m_nextScoreItem && true == m_scoreItems[i].IsAboveVehicle())
					{
						m_scoreItems[i].StartMoving();
					}
				}

				// Alternates between the two items.
				m_nextScoreItem = (m_nextScoreItem + 1) % m_scoreItems.Length;

				m_oldScore = newScore;
			}
		}

		// Runs on every call, even when the score is unchanged, so calling this each frame drives
		// the item animations.
		foreach (GUIScoreItem scoreItem in m_scoreItems)
		{
			if (true == scoreItem.IsActive())
			{
				if (false == scoreItem.UpdateItem())
				{
					m_scoreStrInt += scoreItem.GetScore();
					scoreItem.ResetItem();
					UpdateText();
				}
			}
		}
	}

	private void ResetGUIScore()
	{
		for (int i = 0; i < m_scoreItems.Length; ++i)
		{
			m_scoreItems[i].ResetItem();
		}

		m_oldScore = 0;
		m_scoreStrInt = 0;
		UpdateText();
		m_nextScoreItem = 0;
	}

	/// <summary>
	/// m_scoreStrInt is the banked total; it trails m_oldScore by values still in flight.
	/// </summary>
	void UpdateText()
	{
		m_textMesh.text = m_scoreStrInt.ToString();
	}
}
