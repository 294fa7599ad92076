/*
 * Pause overlay that a caller opens with Show, polls through GetResult each frame until it reports
 * Resume, and closes with Hide. Update does nothing once a result is set. Otherwise it may first
 * settle a pending quit confirmation from m_quitScreen. It then refreshes its buttons and turns a
 * Resume press or the back key into Resume. The result stays latched until the next Show resets
 * it.
 */
using UnityEngine;
using Prime31;

public class AppPausedScreen : GUIScreen
{
  // EXTERNAL REFERENCES

  public QuitScreen m_quitScreen;

  public GUIButton m_resumeButton;
  public GUIButton m_quitButton;

  // INTERNAL MODEL
  public enum Result
  {
    None,
    Resume,
  }

  enum State
  {
    Idle,
    QuitConfirmation,
  }

  GameObject m_gameObject; // the menu object
  Transform m_transform; // the menu transform

  Result m_result;

  State m_state;

  GameObject m_quitButtonGO;
  
  protected override void Awake()
  {
    base.Awake();

    if (null == m_resumeButton)
      Debug.LogError("Missing Resume Button!");
    if (null == m_quitButton)
      Debug.LogError("Missing Quit Button!");

    m_gameObject = gameObject;
    m_transform  = transform;

    m_quitButtonGO = m_quitButton.gameObject;
  }

  public void Show()
  {
    m_result = Result.None;
	m_gameObject.SetActive(true);
    // The quit button is hidden each time the screen opens, whatever state it was left in.
    m_quitButtonGO.SetActive(false);
  }

  public void Hide()
  {
    m_gameObject.SetActive(false);
  }

  public bool IsActive()
  {
    return m_gameObject.activeSelf;
  }

  public Result GetResult()
  {
    return m_result;
  }
  void Update()
  {
    // A latched result freezes the screen until Show resets it to None.
    if (Result.None != m_result) return;

    if (State.QuitConfirmation == m_state)
    {
      switch (m_quitScreen.GetResult())
      {
        // Done restores this menu and all its children, then breaks rather than returns, so the
        // buttons are still driven in the same frame.
        case QuitScreen.Result.Done:
          m_quitScreen.Hide();
          m_gameObject.SetActive(true);
          
          for (int index = 0; index < m_transform.childCount; index++)
          {
            m_transform.GetChild(index).gameObject.SetActive(true);
          }

          m_state = State.Idle;
          break;

        case QuitScreen.Result.Quit:
          // Quit also restores the menu, but returns so no button press is read in this frame.
          Utils.Quit();
          m_quitScreen.Hide();
          m_gameObject.SetActive(true);
          
          for (int index = 0; index < m_transform.childCount; index++)
          {
            m_transform.GetChild(index).gameObject.SetActive(true);
          }
          
          m_state = State.Idle;
          return;
      }
    }

    // drive the GUI
    m_resumeButton.Clear();
    m_quitButton.Clear();

    // The buttons are cleared first, so the presses tested below come from this refresh.
    UpdateButtonStates();

    // The platform back key counts as Resume and plays the same Cancel sound.
    if (m_resumeButton.IsJustPressed() || Utils.IsBackPressed())
    {
      m_result = Result.Resume;
      
      SoundSystem.m_singleton.StartEvent(SoundSystem.Source.FX, "Cancel");
    }
  }
}
