/*
 * Shows a full-screen help panel and reports itself done once a mouse click or skip input arrives.
 * Each Show activates it, clears the done flag and records the viewing in save data and analytics.
 */
using UnityEngine;

public class HelpScreen : MonoBehaviour
{
    private GameObject m_gameObject;
    private bool m_done;

    private void Awake()
    {
        m_gameObject = gameObject;
    }

    private void Update()
    {
        if (Utils.GetMouseButtonDown() || Utils.IsSkipPressed())
        {
            m_done = true;
        }
    }

    public void Show()
    {
        m_gameObject.SetActive(true);
        m_done = false;

        bool viewedHelpScreen = SaveGame.m_singleton.m_saveGameData.SetHelpScreenViewed();
        Analytics.ViewHelpScreen(viewedHelpScreen);
    }

    public void Hide()
    {
        m_gameObject.SetActive(false);
    }

    public bool IsDone()
    {
        return m_done;
    }
};
