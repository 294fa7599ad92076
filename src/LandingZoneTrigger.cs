/*
 * Tells the GameController, found by object name in Start, that the landing zone was touched
 * whenever a collider tagged Player or StuntMan enters this trigger.
 */
using UnityEngine;

public class LandingZoneTrigger : MonoBehaviour
{
    GameController m_gameController;

    void Start()
    {
        GameObject gameController = GameObject.Find("Game Controller");
        m_gameController = gameController.GetComponent<GameController>();
    }

    void OnTriggerEnter(Collider other)
    {
        GameObject go = other.gameObject;
        if (go.CompareTag("Player") || go.CompareTag("StuntMan"))
        {
            m_gameController.TouchedLandingZone();
        }
    }
}
