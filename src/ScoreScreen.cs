/*
 * A GUIListScreen of twelve score rows, one per Score.ScoreType index. Start stacks the rows
 * downward by m_buttonSpacing and sets the list's maximum Y. Show fills each row's Points text and
 * resets the position. PlayAnimation slides the list up by one row over m_animLength, and callers
 * poll IsAnimationFinished. Finish jumps to the maximum Y and lets the base class handle
 * scrolling.
 */
using UnityEngine;

// ScoreScreen shows the stage details about score, such that the CrowdMeter
// doesn't completely block it.
public class ScoreScreen : GUIListScreen
{
    public Score m_score;
    public GameObject[] m_scoreGOs;

    /// <summary>
    /// Idle means stopped between row animations; only Done passes Update to the base list, so
    /// scrolling is off until Finish.
    /// </summary>
    private enum State
    {
        Idle,
        Animating,
        Done,
    }
    private State m_state = State.Idle;

    private float m_timer = 0;
    public float m_animLength = 0.5f;
    private float m_startY = 0;
    private float m_endY = 0;

    private Vector3 m_initLocalPos = Vector3.zero;

    protected override void Awake()
    {
        if (0 >= m_animLength)
        {
            Debug.LogError("Anim Length must be greater than zero!");
        }
        if (null == m_score)
        {
            Debug.LogError("Missing score!");
        }
        if (m_scoreGOs.Length != 12)
        {
            Debug.LogError("Incorrect number of score GOs!");
        }
        base.Awake();
    }

    // Use this for initialization
    void Start ()
    {
        // Row i ends up at the first row's world Y minus i times m_buttonSpacing.
        Vector3 p = m_scoreGOs[0].transform.position;
        for (int i = 1; i < m_scoreGOs.Length; ++i)
        {
            p.y -= m_buttonSpacing;
            m_scoreGOs[i].transform.position = p;
        }
        m_initLocalPos = m_transform.localPosition;
        // With spacing 0.3, the maximum is the initial Y plus 3.3, far enough for the last row to
        // reach the first row's place.
        SetMaxY(m_initLocalPos.y + m_buttonSpacing * (m_scoreGOs.Length - 1));
    }
	
	// Update is called once per frame
	protected override void Update ()
    {
        switch (m_state)
        {
        case State.Animating:
            m_timer += Time.deltaTime;
            // Clamping makes the fraction end at exactly 1 and lets the equality check below end
            // the animation.
            if (m_timer > m_animLength)
            {
                m_timer = m_animLength;
            }
            Vector3 p = m_transform.localPosition;
            p.y = Utils.InterpolateFloat(m_timer / m_animLength, m_startY, m_endY);
            m_transform.localPosition = p;
            if (m_timer == m_animLength)
            {
                m_state = State.Idle;
            }
            break;
        case State.Done:
            base.Update();
            break;
        }
	}

    public void Show()
    {
        m_state = State.Idle;
        m_transform.localPosition = m_initLocalPos;
        for (int i = 0; i < m_scoreGOs.Length; ++i)
        {
            GameObject go = Utils.FindChild(m_scoreGOs[i], "Points");
            TextMesh text = go.GetComponent<TextMesh>();
            // Row i shows the score for ScoreType i, so the row order must match the enum order.
            text.text = m_score.GetScore((Score.ScoreType)i).ToString();
        }
    }

    public void PlayAnimation()
    {
        m_state = State.Animating;
        m_timer = 0;
        m_startY = m_transform.localPosition.y;
        // Each call moves one row from the current position, so repeated calls step the list up
        // row by row.
        m_endY = m_startY + m_buttonSpacing;
    }

    public bool IsAnimationFinished()
    {
        return (State.Idle == m_state);
    }

    public void Finish()
    {
        GoToMaxY();
        m_state = State.Done;
    }
}
