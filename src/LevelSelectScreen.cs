/*
 * Runs the level select menu as a per-frame state machine. Show activates it, selects the chapter
 * holding the level to highlight and may start the intro animations. Each Update then either polls
 * the open sub-screen (achievements, a leaderboard, the leaderboard list, quit confirmation) or
 * reads the menu buttons. Opening a sub-screen hides the main buttons, and its Back or Done result
 * restores them and returns to Idle. Play runs the clapper-shut and slide-out animations before
 * m_result becomes Play. The owner polls GetResult, and any result other than None stops Update
 * until Show clears it.
 */
using System;
using UnityEngine;
[RequireComponent(typeof(NonPausingAnimation))]
public class LevelSelectScreen : GUIScreen
{
    /// <summary>
    /// Outcome the owner polls through GetResult. Quit is assigned around the Utils.Quit call and
    /// reset to None right after it.
    /// </summary>
    public enum Result
    {
        None,
        Back,
        Play,
        Quit,
    };

    /// <summary>
    /// Which part of the menu Update handles this frame. The sub-screen states make Update poll
    /// that screen instead of the main buttons.
    /// </summary>
    private enum State
    {
        AnimatingIn,
        Idle,
        Achievements,
        FBScorePerm,
        Leaderboard,
        Leaderboards,
        Waiting,
        QuitConfirmation,
        ShuttingClapper,
        AnimatingOut,
    };

    public AchievementsScreen m_achievementsScreen;
    public LeaderboardScreen m_leaderboardScreen;
    public LeaderboardsScreen m_leaderboardsScreen;
    public QuitScreen m_quitScreen;

    public LevelButtons m_levelButtons;
    public GUIButton m_playButton;
    public GUIButton m_exitButton;
    public GUIButton m_backButton;
    public GUIButton m_achievementsButton;
    public GUIButton m_leaderboardsButton;
    public ChapterButton[] m_chapterButtons;

    public NonPausingAnimation m_clapperAnimation;
    public GameObject m_offScreenCameraGO;

    private GameObject m_gameObject;
    private GameObject m_playButtonGO;
    private GameObject m_exitButtonGO;
    private GameObject m_backButtonGO;
    private GameObject m_achievementsButtonGO;
    private GameObject m_leaderboardsButtonGO;

    private NonPausingAnimation m_nonPausingAnimation;
    /// <summary>
    /// Anything but None makes Update return at once, so the screen stops reacting until Show
    /// resets it to None.
    /// </summary>
    private Result m_result = Result.None;

    private State m_state = State.Idle;
    /// <summary>
    /// Time left in the Waiting state, decremented each frame by RealTime's delta.
    /// </summary>
    private float m_timer;
    /// <summary>
    /// Chosen in Show. It decides whether the back input means Back (true) or starts play (false).
    /// </summary>
    private bool m_backButtonEnabled;

    /// <summary>
    /// Index of the selected chapter button, or -1 for none. Select skips all work when asked for
    /// this same index.
    /// </summary>
    private int m_currentChapter = -1;
    /// <summary>
    /// Passed to the level buttons on every chapter change so they can mark that level.
    /// </summary>
    private string m_levelToHighlight = string.Empty;

    /// <summary>
    /// Set by SetPaused; while true, Update does nothing.
    /// </summary>
    private bool m_paused = false;

    ///////////////  event handlers

    void FBScorePermButtonClicked()
    {
        // Alert callback for the first option. It records consent, then opens the first
        // leaderboard just as the leaderboards button does when consent already exists.
        SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
        saveGameData.SetAllowedFBScores();

        HideButtons();
        m_leaderboardScreen.Show(0);
        m_state = State.Leaderboard;
    }

    void FBScorePermCancelled()
    {
        // Used both for the second option and for dismissing the alert. The main buttons were
        // never hidden for the alert, so returning to Idle is enough to resume normal button
        // handling.
        m_state = State.Idle;
    }

    protected override void Awake()
    {
        base.Awake();

        // Each button must be assigned in the inspector, since its GameObject is read and cached
        // further down.
        if (null == m_playButton)
        {
            Debug.LogError("Missing Play Button!");
        }

        if (null == m_exitButton)
        {
            Debug.LogError("Missing Exit Button!");
        }

        if (null == m_backButton)
        {
            Debug.LogError("Missing Back Button!");
        }

        if (null == m_achievementsButton)
        {
            Debug.LogError("Missing Achievements Button!");
        }

        if (null == m_leaderboardsButton)
        {
            Debug.LogError("Missing Leaderboards Button!");
        }

        // Cached once so that HideButtons, ShowButtons and Show can toggle these objects directly.
        m_gameObject = gameObject;
        m_playButtonGO = m_playButton.gameObject;
        m_exitButtonGO = m_exitButton.gameObject;
        m_backButtonGO = m_backButton.gameObject;
        m_achievementsButtonGO = m_achievementsButton.gameObject;
        m_leaderboardsButtonGO = m_leaderboardsButton.gameObject;

        m_nonPausingAnimation = GetComponent<NonPausingAnimation>();
        if (null == m_nonPausingAnimation)
        {
            Debug.LogError("Missing NonPausingAnimation!");
        }
    }

    //  Update is called once per frame
    void Update()
    {
        // FBScorePerm parks Update here until one of the alert callbacks changes the state.
        if (Result.None != m_result || m_paused || State.FBScorePerm == m_state)
        {
            return;
        }

        if (State.Waiting == m_state)
        {
            // For example, 0.5 left and a 0.6 delta gives -0.1, which ends the wait and returns to
            // Idle.
            m_timer -= RealTime.m_singleton.GetDelta();
            if (0.0f >= m_timer)
            {
                m_state = State.Idle;
            }

            return;
        }

        if (State.Achievements == m_state)
        {
            if (m_achievementsScreen.IsDone())
            {
                m_achievementsScreen.Hide();
                ShowButtons();

                m_state = State.Idle;
                SoundSystem.m_singleton.StartEvent(3, "Cancel");
            }

            return;
        }

        if (State.Leaderboard == m_state)
        {
            // A single leaderboard can go back to the main menu or up to the list of leaderboards.
            // Any other result keeps polling on the next frame.
            LeaderboardScreen.Result result;
            result = m_leaderboardScreen.GetResult();
            if (LeaderboardScreen.Result.Back == result)
            {
                m_leaderboardScreen.Hide();
                ShowButtons();

                m_state = State.Idle;
                SoundSystem.m_singleton.StartEvent(3, "Cancel");

                return;
            }

            if (LeaderboardScreen.Result.Leaderboards == result)
            {
                m_leaderboardScreen.Hide();
                m_leaderboardsScreen.Show();

                m_state = State.Leaderboards;
                SoundSystem.m_singleton.StartEvent(3, "Select");

                return;
            }

            return;
        }

        if (State.Leaderboards == m_state)
        {
            LeaderboardsScreen.Result result;
            result = m_leaderboardsScreen.GetResult();
            if (LeaderboardsScreen.Result.Back == result)
            {
                m_leaderboardsScreen.Hide();
                ShowButtons();

                m_state = State.Idle;
                SoundSystem.m_singleton.StartEvent(3, "Cancel");
                return;
            }

            if (LeaderboardsScreen.Result.SelectedLeaderboard == result)
            {
                m_leaderboardsScreen.Hide();

                // The chosen list entry is handed to the single-leaderboard view, so the two
                // screens alternate between the Leaderboard and Leaderboards states without
                // showing the main buttons.
                int idx = m_leaderboardsScreen.GetSelectedIdx();
                m_leaderboardScreen.Show(idx);

                m_state = State.Leaderboard;
                return;
            }

            return;
        }

        if (State.QuitConfirmation == m_state)
        {
            QuitScreen.Result result;
            result = m_quitScreen.GetResult();
            if (QuitScreen.Result.Done == result)
            {
                ShowButtons();
                m_quitScreen.Hide();

                m_state = State.Idle;
                SoundSystem.m_singleton.StartEvent(3, "Cancel");
            }
            else if (QuitScreen.Result.Quit == result)
            {
                // m_result is Quit only while Utils.Quit runs. If the application keeps running
                // afterwards, the quit screen closes and the menu resets to Idle with no result,
                // so input keeps being read.
                m_result = Result.Quit;
                Utils.Quit();

                //  In case we're in the Android store view
                ShowButtons();
                m_quitScreen.Hide();

                m_state = State.Idle;
                m_result = Result.None;
            }

            return;
        }

        // This block does not return, so the code below still reads button presses while the intro
        // animation plays.
        if (State.AnimatingIn == m_state)
        {
            if (!m_nonPausingAnimation.IsPlaying("LoadoutIn"))
            {
                m_state = State.Idle;
            }
        }

        // First step of the play sequence: once the clapper has shut, the menu slides out with
        // sounds. The AnimatingOut step below turns the finished slide-out into Result.Play.
        if (State.ShuttingClapper == m_state)
        {
            if (!m_clapperAnimation.IsPlaying("ClapperShut"))
            {
                m_state = State.AnimatingOut;
                m_nonPausingAnimation.Play("LoadoutOut");
                SoundSystem ss = SoundSystem.m_singleton;
                ss.StartEvent(3, "Clapper");
                ss.StartEvent(3, "Swoosh");
            }

            return;
        }

        if (State.AnimatingOut == m_state)
        {
            if (!m_nonPausingAnimation.IsPlaying("LoadoutOut"))
            {
                m_result = Result.Play;
            }

            return;
        }


        // Per-frame button state is cleared, then refreshed by UpdateButtonStates before the
        // IsJustPressed checks read it.
        m_playButton.Clear();
        m_exitButton.Clear();
        m_backButton.Clear();
        m_achievementsButton.Clear();
        m_leaderboardsButton.Clear();
        for (int i = 0; i < m_chapterButtons.Length; ++i)
        {
            m_chapterButtons[i].Clear();
        }

        UpdateButtonStates();

        // The else-if chain handles at most one menu button per frame, in this priority order. The
        // back input starts play when the back button is disabled and gives Back when it is
        // enabled. For example, Show(false, ...) makes back close the clapper.
        if (m_playButton.IsJustPressed() || (!m_backButtonEnabled && Utils.IsBackPressed()))
        {
            m_state = State.ShuttingClapper;
            m_clapperAnimation.Play("ClapperShut");
        }
        else if (m_backButton.IsJustPressed() || (m_backButtonEnabled && Utils.IsBackPressed()))
        {
            m_result = Result.Back;
        }
        else if (m_exitButton.IsJustPressed())
        {
            HideButtons();
            m_quitScreen.Show();
            m_state = State.QuitConfirmation;
            SoundSystem.m_singleton.StartEvent(3, "Confirm");
        }
        else if (m_achievementsButton.IsJustPressed())
        {
            SoundSystem.m_singleton.StartEvent(3, "Select");

            //  Let the analytics know we've viewed/clicked on the achievements
            bool firstTime = SaveGame.m_singleton.m_saveGameData.SetAchievementsViewed();
            Analytics.ViewAchievements(firstTime);

            HideButtons();
            m_achievementsScreen.Show();
            m_state = State.Achievements;
        }
        else if (m_leaderboardsButton.IsJustPressed())
        {
            SoundSystem.m_singleton.StartEvent(3, "Select");

            //  Let the analytics know we've viewed/clicked on the leaderboards
            SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
            bool firstTime = saveGameData.SetLeaderboardsViewed();
            Analytics.ViewLeaderboards(firstTime);

            //  If a FB user is OK with posting scores, jump directly to the leaderboards
            if (saveGameData.GetAllowedFBScores())
            {
                HideButtons();
                m_leaderboardScreen.Show(0);
                m_state = State.Leaderboard;
            }
            else
            {
                m_state = State.FBScorePerm;
                saveGameData.SetAskedFBScoresPerm();
                AlertManager.m_singleton.Add(
                    Language.Get("FB_LOGIN_TITLE"),
                    Language.Get("FB_LOGIN_REQUEST"),
                    new string[] { Language.Get("FB_LOGIN_YES"), Language.Get("FB_LOGIN_NO") },
                    new Action[] { FBScorePermButtonClicked, FBScorePermCancelled },
                    FBScorePermCancelled);
            }
        }
        else
        {
            // Each pressed chapter button calls Select. If several report a press in one frame,
            // the highest index ends up selected.
            for (int i = 0; i < m_chapterButtons.Length; ++i)
            {
                if (m_chapterButtons[i].IsJustPressed())
                {
                    SoundSystem.m_singleton.StartEvent(3, "Select");
                    Select(i);
                }
            }
        }
    }

    ///////////////   end of MonoBehaviour

    public void Show(bool backButton, bool animatingIn, bool showAd, string levelToHighlight)
    {
        // Clearing the result lets Update run again after an earlier Play, Back or Quit.
        m_result = Result.None;
        m_backButtonEnabled = backButton;
        m_levelToHighlight = levelToHighlight;

        m_gameObject.SetActive(true);
        m_levelButtons.SetShowAd(showAd);

        // With animatingIn, the intro plays and the state waits on it. Otherwise the slide-out and
        // clapper-shut animations are set to their first frames and the menu is Idle at once.
        if (animatingIn)
        {
            m_state = State.AnimatingIn;
            m_nonPausingAnimation.PlayDirectly("LoadoutIn");
            m_clapperAnimation.PlayDirectly("ClapperOpen");
        }
        else
        {
            m_state = State.Idle;
            m_nonPausingAnimation.SetFirstFrame("LoadoutOut");
            m_clapperAnimation.SetFirstFrame("ClapperShut");
        }

        // Resetting to -1 makes the Select call below refresh the chapter buttons even when the
        // same chapter was selected before.
        m_currentChapter = -1;

        m_backButtonGO.SetActive(backButton);

        LoadingScreen ls = LoadingScreen.m_singleton;
        // A level found in no chapter (-1) falls back to chapter 0.
        int idx = ls.GetLevelChapterIdx(levelToHighlight);
        if (-1 == idx)
        {
            idx = 0;
        }

        Select(idx);
    }

    public void Hide()
    {
        // Hiding every sub-screen and going Idle means the next Show starts from the main menu,
        // whatever was open before.
        m_state = State.Idle;

        m_achievementsScreen.Hide();
        m_leaderboardScreen.Hide();
        m_leaderboardsScreen.Hide();
        m_quitScreen.Hide();

        m_gameObject.SetActive(false);
    }

    public void SetPaused(bool paused)
    {
        m_paused = paused;
        // Pausing passes the pause to whichever sub-screen is open and hides the main buttons.
        if (paused)
        {
            if (State.Achievements == m_state)
            {
                m_achievementsScreen.SetPaused(true);
            }
            else if (State.Leaderboard == m_state)
            {
                m_leaderboardScreen.SetPaused(true);
            }
            else if (State.Leaderboards == m_state)
            {
                m_leaderboardsScreen.SetPaused(true);
            }

            HideButtons();
        }
        else
        {
            // Unpausing first restores the whole menu, then re-hides the main buttons if a
            // sub-screen is open, so only that sub-screen is shown.
            m_gameObject.SetActive(true);
            ShowButtons();

            // ShowButtons does not touch the back button, so this keeps it hidden when Show
            // disabled it.
            if (false == m_backButtonEnabled)
            {
                m_backButtonGO.SetActive(false);
            }

            //  Refresh the selection highlighting
            ForceSelect(m_currentChapter);

            if (State.Achievements == m_state)
            {
                HideButtons();
                m_achievementsScreen.SetPaused(false);
            }
            else if (State.Leaderboard == m_state)
            {
                HideButtons();
                m_leaderboardScreen.SetPaused(false);
            }
            else if (State.Leaderboards == m_state)
            {
                HideButtons();
                m_leaderboardsScreen.SetPaused(false);
            }
        }
    }

    public Result GetResult()
    {
        return m_result;
    }

    public int GetCurrentChapter()
    {
        return m_currentChapter;
    }

    public void ForceSelect(int index)
    {
        // Clearing the current index bypasses Select's same-index early return, so the highlight
        // is always reapplied.
        m_currentChapter = -1;
        Select(index);
    }

    /// <summary>
    /// Leaves the back button as it is, and also pauses the level buttons and turns off the
    /// off-screen camera object.
    /// </summary>
    private void HideButtons()
    {
        m_playButtonGO.SetActive(false);
        m_exitButtonGO.SetActive(false);
        m_achievementsButtonGO.SetActive(false);
        m_leaderboardsButtonGO.SetActive(false);
        m_levelButtons.SetPaused(true);
        m_offScreenCameraGO.SetActive(false);
    }

    private void ShowButtons()
    {
        m_playButtonGO.SetActive(true);
        m_exitButtonGO.SetActive(true);
        m_achievementsButtonGO.SetActive(true);
        m_leaderboardsButtonGO.SetActive(true);
        m_levelButtons.SetPaused(false);
        m_offScreenCameraGO.SetActive(true);
    }

    /// <summary>
    /// Deselects every chapter button, selects the one at index and loads that chapter's levels.
    /// index must be a valid position in m_chapterButtons.
    /// </summary>
    private void Select(int index)
    {
        if (m_currentChapter == index)
        {
            return;
        }

        m_currentChapter = index;
        for (int i = 0; i < m_chapterButtons.Length; ++i)
        {
            m_chapterButtons[i].SetSelected(false);
        }

        m_chapterButtons[index].SetSelected(true);
        m_levelButtons.SetChapter(index, m_levelToHighlight);
    }
}
