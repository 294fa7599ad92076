/*
 * Single-instance overlay for a progress message. The first Awake registers itself in m_singleton
 * and starts hidden, while any later instance logs an error and returns before hiding itself. Show
 * appends "...", so "Saving" displays as "Saving...".
 */
using UnityEngine;

public class BusyScreen : MonoBehaviour
{
  // EXTERNAL REFERENCES
  public GameObject m_screenParent;
  public TextMesh   m_messageText;

  public static BusyScreen m_singleton = null;

  // INTERNAL MODEL

  void Awake()
  {
    if (m_singleton)
    {
      Debug.LogError("BusyScreen.Awake called for a second time!");
      return;
    }

    m_singleton = this;

    m_screenParent.SetActive(false);
  }

  public void Show(string message)
  {
    m_screenParent.SetActive(true);
    m_messageText.text = message + "...";
  }

  public void Hide()
  {
    m_screenParent.SetActive(false);
  }
}
