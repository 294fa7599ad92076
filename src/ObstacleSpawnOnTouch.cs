/*
 * Reveals a pre-built object when the player or a wheel enters this trigger. Awake instantiates
 * m_prefab at the spawn locator and hides it, and OnTriggerEnter shows it. ResetObstacle moves it
 * back to the locator and hides it again.
 */
using UnityEngine;

public class ObstacleSpawnOnTouch : Obstacle
{
    public GameObject m_prefab       = null;
    public Transform  m_spawnLocator = null;

    GameObject m_instance   = null;
    Transform  m_instanceT  = null;

    protected override void Awake()
    {
        print("ObstacleSpawnOnTouch.Awake()");
        if (null == m_prefab) {
            Debug.LogError("Missing Prefab!");
        }

        if (null == m_spawnLocator) {
            Debug.LogError("Missing SpawnLocator!");
        }

        base.Awake();

        // The instance is created once here and reused for every touch and reset, rather than
        // spawned on each touch.
        m_instance = Instantiate(m_prefab, m_spawnLocator.position, m_spawnLocator.rotation) as GameObject;
        if (null == m_instance) {
            Debug.LogError("Failed to spawn " + m_prefab);
        }

        m_instanceT = m_instance.transform;

        m_instance.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        GameObject go = other.gameObject;
        if (go.CompareTag("Player") || go.CompareTag("Wheel")) {
            enabled = false;
            m_instance.SetActive(true);
        }
    }

    public override void ResetObstacle(Score score)
    {
        enabled                 = true;
        // Puts back the locator's pose, undoing any movement made while the instance was shown.
        m_instanceT.position    = m_spawnLocator.position;
        m_instanceT.rotation    = m_spawnLocator.rotation;

        m_instance.SetActive(false);
    }

}
