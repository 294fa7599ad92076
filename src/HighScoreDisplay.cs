/*
 * Shows either the regular high score (a label plus a points text) or a separate new-high-score
 * object, and can loop between that and a next-trophy display. Show fills in the texts, resets the
 * state to Idle and disables the component, so Update does not run. ShowNextTrophyScore enables
 * it, and Update then cross-fades through the State values using the two alpha helpers. The cycle
 * repeats until Show is called again. Unpause restores which objects are active according to the
 * phase the cycle is in.
 */
using UnityEngine;

// HighScoreDisplay handles showing the current high score as well as what the next
// high score is, if there is a next high score.
//
public class HighScoreDisplay : MonoBehaviour
{
    /// <summary>
    /// Fade phase of the loop; the non-Idle values run in declared order, and Highscore wraps back
    /// to FadingOutHighscore, while Idle means no animation is running.
    /// </summary>
    private enum State
    {
        Idle,
        FadingOutHighscore,
        FadingInNextTrophyScore,
        NextTrophyScore,
        FadingOutNextTrophyScore,
        FadingInHighscore,
        Highscore
    }

    public GameObject m_highScoreGO;
    public TextMesh m_highScoreText;
    public TextMesh m_highScorePoints;
    public GameObject m_newHighScoreGO;
    public TextMesh  m_newHighScoreText;
    public GameObject m_nextTrophyParentGO;
    public GameObject[] m_nextTrophyGOs;
    public tk2dSprite[] m_nextTrophySprites;
    public TextMesh m_nextTrophyText;

    /// <summary>
    /// Index into both m_nextTrophyGOs and m_nextTrophySprites; only 0 to 2 lets the animation
    /// start.
    /// </summary>
    private int m_nextTrophyIdx = 0;
    /// <summary>
    /// Chooses which high-score object the visibility and alpha code works on: m_newHighScoreGO
    /// when true, m_highScoreGO otherwise.
    /// </summary>
    private bool m_newHighScore = false;

    private State m_state = State.Idle;
    /// <summary>
    /// Seconds spent in the current phase; each phase change subtracts the phase length instead of
    /// zeroing it, so any overshoot carries into the next phase.
    /// </summary>
    private float m_timer = 0;
    public float m_fadingTime = 0.5f;
    public float m_waitTime = 2.0f;

    public void Unpause()
    {
        switch(m_state)
        {
        // Idle also disables the component, so Update never reaches its idle error after an
        // unpause.
        case State.Idle:
            // By default don't show the next high score
            if (m_newHighScore)
            {
                m_highScoreGO.SetActive(false);
            }
            else
            {
                m_newHighScoreGO.SetActive(false);
            }
            m_nextTrophyParentGO.SetActive(false);
            enabled = false;
            break;

        // In any trophy phase the trophy is shown and both high-score objects are hidden; alpha is
        // not reset, so the faded value set last stays in place.
        case State.FadingInNextTrophyScore:
        case State.NextTrophyScore:
        case State.FadingOutNextTrophyScore:
            ShowNextTrophy();
            break;

        // The high-score phases leave the object in use as it is, hide the other one and the
        // trophy, and keep the component enabled so the loop continues.
        default:
            // By default don't show the next high score
            if (m_newHighScore)
            {
                m_highScoreGO.SetActive(false);
            }
            else
            {
                m_newHighScoreGO.SetActive(false);
            }
            m_nextTrophyParentGO.SetActive(false);
            break;
        }
    }

    public void Show(bool newHighScore, int highScore, int nextTrophyIdx, int nextTrophyScore)
    {
        m_state = State.Idle;
        m_nextTrophyIdx = nextTrophyIdx;
        m_newHighScore = newHighScore;
        if (newHighScore)
        {
            m_highScoreGO.SetActive(false);
            m_newHighScoreGO.SetActive(true);
        }
        else
        {
            m_newHighScoreGO.SetActive(false);
            m_highScoreGO.SetActive(true);
            // For example, a high score of 1200 gives "1200 " followed by the localized
            // CURRENCY_SHORT text.
            m_highScorePoints.text = highScore.ToString() + " " + Language.Get("CURRENCY_SHORT");
        }
        // Restores full opacity in case an earlier cycle left the high score partly faded.
        SetHighScoreAlpha(1);

        m_nextTrophyText.text = string.Format("= {0} {1}", nextTrophyScore, Language.Get("CURRENCY_SHORT"));
        m_nextTrophyParentGO.SetActive(false);

        // Disabled so Update, which treats Idle as an error, is not called until
        // ShowNextTrophyScore.
        enabled = false;
    }

    public void ShowNextTrophyScore()
    {
        // An index outside 0 to 2, such as -1, means there is no next trophy, so the display stays
        // Idle and disabled.
        if (0 > m_nextTrophyIdx || 2 < m_nextTrophyIdx)
        {
            return;
        }
        m_state = State.FadingOutHighscore;
        enabled = true;
        m_timer = 0;
    }
    private void ShowNextTrophy()
    {
        m_highScoreGO.SetActive(false);
        m_newHighScoreGO.SetActive(false);

        m_nextTrophyParentGO.SetActive(true);
        // Activates only the object matching the index; the loop expects at least three entries in
        // m_nextTrophyGOs.
        for (int i = 0; i < 3; ++i)
        {
            m_nextTrophyGOs[i].SetActive(i == m_nextTrophyIdx);
        }
    }

    private void Update()
    {
        if (State.Idle == m_state)
        {
            Debug.LogError("HighScoreDisplay.Update() In idle state!");
            return;
        }

        switch (m_state)
        {
        case State.FadingOutHighscore:
            m_timer += Time.deltaTime;
            if (m_timer >= m_fadingTime)
            {
                m_state = State.FadingInNextTrophyScore;
                // With m_fadingTime 0.5 and a timer of 0.52, the fade-in starts 0.02 seconds in.
                m_timer -= m_fadingTime;
                ShowNextTrophy();
                // The trophy becomes visible only after being set transparent, so it does not
                // flash at full opacity before the fade-in.
                SetNextTrophyScoreAlpha(0);
            }
            else
            {
                // The elapsed fraction m_timer / m_fadingTime runs from 0 toward 1 and is passed
                // with endpoints 1 and 0 to produce the fade-out.
                float alpha = Utils.InterpolateFloat(m_timer / m_fadingTime, 1, 0);
                SetHighScoreAlpha(alpha);
            }
            break;
        case State.FadingInNextTrophyScore:
            m_timer += Time.deltaTime;
            if (m_timer >= m_fadingTime)
            {
                m_state = State.NextTrophyScore;
                m_timer -= m_fadingTime;
                SetNextTrophyScoreAlpha(1);
            }
            else
            {
                float alpha = Utils.InterpolateFloat(m_timer / m_fadingTime, 0, 1);
                SetNextTrophyScoreAlpha(alpha);
            }
            break;
        case State.NextTrophyScore:
            m_timer += Time.deltaTime;
            if (m_timer >= m_waitTime)
            {
                m_state = State.FadingOutNextTrophyScore;
                m_timer -= m_waitTime;
            }
            break;
        case State.FadingOutNextTrophyScore:
            m_timer += Time.deltaTime;
            if (m_timer >= m_fadingTime)
            {
                m_state = State.FadingInHighscore;
                m_timer -= m_fadingTime;
                // Reactivates only the high-score object in use; its alpha stays at the last
                // fade-out value until the first FadingInHighscore frame sets it.
                if (m_newHighScore)
                {
                    m_newHighScoreGO.SetActive(true);
                }
                else
                {
                    m_highScoreGO.SetActive(true);
                }
                m_nextTrophyParentGO.SetActive(false);
            }
            else
            {
                float alpha = Utils.InterpolateFloat(m_timer / m_fadingTime, 1, 0);
                SetNextTrophyScoreAlpha(alpha);
            }
            break;
        case State.FadingInHighscore:
            m_timer += Time.deltaTime;
            if (m_timer >= m_fadingTime)
            {
                m_state = State.Highscore;
                m_timer -= m_fadingTime;
                SetHighScoreAlpha(1);
            }
            else
            {
                float alpha = Utils.InterpolateFloat(m_timer / m_fadingTime, 0, 1);
                SetHighScoreAlpha(alpha);
            }
            break;
        case State.Highscore:
            m_timer += Time.deltaTime;
            if (m_timer >= m_waitTime)
            {
                // Going back to the first phase makes the cycle repeat indefinitely.
                m_state = State.FadingOutHighscore;
                m_timer -= m_waitTime;
            }
            break;
        }
    }

    private void SetHighScoreAlpha(float alpha)
    {
        // A new high score fades only its single text, while the regular display fades both the
        // label and the points.
        if (m_newHighScore)
        {
            Color color = m_newHighScoreText.color;
            color.a = alpha;
            m_newHighScoreText.color = color;
        }
        else
        {
            Color color = m_highScoreText.color;
            color.a = alpha;
            m_highScoreText.color = color;
            color = m_highScorePoints.color;
            color.a = alpha;
            m_highScorePoints.color = color;
        }
    }
    private void SetNextTrophyScoreAlpha(float alpha)
    {
        Color color = m_nextTrophyText.color;
        color.a = alpha;
        m_nextTrophyText.color = color;
        // Only the sprite for the current trophy index is faded, since the other trophy objects
        // are inactive.
        color = m_nextTrophySprites[m_nextTrophyIdx].color;
        color.a = alpha;
        m_nextTrophySprites[m_nextTrophyIdx].color = color;
    }
}
