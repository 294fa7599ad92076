/*
 * Plays a click as the GameController's finish timer falls past 3, 2 and 1, by comparing this
 * frame's value with the last frame's; Update stays off until Init runs.
 */
using UnityEngine;

public class TimerSound : MonoBehaviour
{
    private float m_oldTimer;
    private GameController m_gameController;

    void Awake()
    {
        // turn this off untill we call init
        enabled = false;
    }

    void Update()
    {
        float timer = m_gameController.GetFinishTimer();
        // At most one click plays per frame, so a drop from 3.1 to 1.9 clicks once. Starting
        // m_oldTimer at 0 keeps the first frame silent.
        if (3.0f < m_oldTimer && 3.0f >= timer)
        {
            PlaySound();
        }
        else if (2.0f < m_oldTimer && 2.0f >= timer)
        {
            PlaySound();
        }
        else if (1.0f < m_oldTimer && 1.0f >= timer)
        {
            PlaySound();
        }
        m_oldTimer = timer;
    }

    public void Init(GameController gameController)
    {
        m_gameController = gameController;
        m_oldTimer = 0f;
        enabled = true; // enable update
    }

    void PlaySound()
    {
        SoundSystem.m_singleton.StartEvent(3, "Timer_click");
    }
}
