/*
 * Swaps the road noise through the GameController when the vehicle enters this trigger and again
 * when it leaves. It counts overlapping Player colliders, so several colliders cause one swap each
 * way.
 */
using UnityEngine;

public class SwapRoadNoiseTrigger : Obstacle
{
    private int m_touchCount;
    private GameController m_gameController;

    protected override void Awake()
    {
        GameObject gameController = GameObject.Find("Game Controller");
        m_gameController = gameController.GetComponent<GameController>();
    }

    void OnTriggerEnter(Collider other)
    {
        GameObject go = other.gameObject;
        if (go.CompareTag("Player"))
        {
            m_touchCount++;
            if (1 == m_touchCount)
            {
                m_gameController.SwapRoadNoise();
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        GameObject go = other.gameObject;
        // The count check keeps an exit after ResetObstacle from going below zero. Example: two
        // colliders enter (the first swaps), then leave (the last swaps).
        if (go.CompareTag("Player") && m_touchCount > 0)
        {
            m_touchCount--;
            if (0 == m_touchCount)
            {
                m_gameController.SwapRoadNoise();
            }
        }
    }

    public override void ResetObstacle(Score score)
    {
        m_touchCount = 0;
    }
}
