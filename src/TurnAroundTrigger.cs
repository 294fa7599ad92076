/*
 * Calls GameController.StuntManFailTurnAround whenever a collider tagged StuntManFail enters this
 * trigger. The controller is looked up by object name in Start.
 */
using UnityEngine;

public class TurnAroundTrigger : MonoBehaviour
{
    private GameController m_gameController;

    void Start()
    {
        GameObject gameController = GameObject.Find("Game Controller");
        m_gameController = gameController.GetComponent<GameController>();
    }

    void OnTriggerEnter(Collider other)
    {
        GameObject go = other.gameObject;
        if (go.CompareTag("StuntManFail"))
        {
            m_gameController.StuntManFailTurnAround();
        }
    }
}
