/*
 * Reports a failure to the GameController, found by object name in Start: the vehicle (tag Player)
 * and the stunt man (tag StuntMan) each go to their own fail method.
 */
using UnityEngine;

public class FailTrigger : MonoBehaviour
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
        if (go.CompareTag("Player"))
        {
            m_gameController.VehicleFailTrigger();
        }
        else if (go.CompareTag("StuntMan"))
        {
            m_gameController.StuntManFailTrigger();
        }
    }
}
