/*
 * Drives one floating score label through a cycle: it plays its animation above the vehicle
 * (Bounce), glides to the total (Move), then goes Inactive. GUIScore starts it with Go, may cut
 * the bounce short with StartMoving, and advances it by calling UpdateItem each frame until that
 * returns false.
 */
using UnityEngine;

public class GUIScoreItem : MonoBehaviour
{
	enum State
	{
		Inactive,
		Bounce,
		Move
	}

	public TextMesh m_textMesh;
	public MeshRenderer m_meshRenderer;
	private Transform m_transform;
	private int m_score;
	private float m_startPosX;
	private State m_state;
	private float m_bounceDuration = 0.5f;
	private float m_moveDuration = 1f;
	private float m_timer = -1f;
	private Vector3 m_startPos = Vector3.zero;
	private Vector3 m_endPos = Vector3.zero;

	void Awake()
	{
		m_transform = transform;
		// The x captured here is used for every flight, so only y and z follow the given
		// positions.
		m_startPosX = m_transform.position.x;
		ResetItem();
	}

	public void ResetItem()
	{
		m_state = State.Inactive;
		m_timer = -1f;
		Disable();
	}

	public void Enable()
	{
		m_meshRenderer.enabled = true;
	}

	public void Disable()
	{
		if (m_meshRenderer)
		{
			m_meshRenderer.enabled = false;
		}
	}

	public void Go(int score, Vector3 startPos, Vector3 endPos, Color color)
	{
		m_score = score;
		m_startPos = startPos;
		m_startPos.x = m_startPosX;
		m_endPos = endPos;
		m_endPos.x = m_startPosX;
		m_timer = 0f;
		m_state = State.Bounce;

		// Go places the parent, while the flight in UpdateItem moves this transform itself.
		m_transform.parent.position = m_startPos;

		m_textMesh.color = color;
		m_textMesh.text = score.ToString();

		animation.Play();
		// The bounce lasts as long as the animation clip.
		m_bounceDuration = animation.clip.length;

		m_meshRenderer.enabled = true;
	}

	public int GetScore()
	{
		return m_score;
	}

	public bool IsActive()
	{
		return (State.Inactive != m_state);
	}

	public bool IsAboveVehicle()
	{
		return (State.Bounce == m_state);
	}

	public void StartMoving()
	{
		animation.Stop();
		m_transform.localScale = Vector3.one;
		// The move starts from wherever the bounce left the label, with scale set back to one
		// after the animation is stopped.
		m_startPos = m_transform.position;
		m_timer = 0f;
		m_state = State.Move;
	}

	public bool UpdateItem()
	{
		m_timer += Time.deltaTime;

		if (State.Bounce == m_state)
		{
			if (m_timer > m_bounceDuration)
			{
				StartMoving();
			}
		}
		else
		{
			// Position is interpolated over m_moveDuration; after that the item turns Inactive and
			// returns false so the caller banks its score.
			if (m_timer > m_moveDuration)
			{
				m_state = State.Inactive;
				m_timer = -1f;
				return false;
			}
			else
			{
				Vector3 pos;
				Utils.InterpolateVec3(m_timer / m_moveDuration, m_startPos, m_endPos, out pos);
				m_transform.position = pos;
			}
		}

		return true;
	}
}
