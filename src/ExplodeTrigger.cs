/*
 * Blows up the vehicle when it drives into this trigger. Awake checks the tuning values and finds
 * the GameController by object name, and OnTriggerEnter passes the force, this trigger's position
 * and the radius to GameController.ExplodeVehicle.
 */
using UnityEngine;

public class ExplodeTrigger : MonoBehaviour
{
    public float m_explosionForce = 20000f;
    public float m_explosionRadius = 10f;

    private Transform m_transform;
    private GameController m_gameController;

    void Awake()
    {
        // Negative values are only logged, and Awake carries on.
        if (0f > m_explosionForce)
        {
            Debug.LogError("Explosion Force needs to be greater than or equal to 0 on " + gameObject.name);
        }
        if (0f > m_explosionRadius)
        {
            Debug.LogError("Explosion Radius needs to be greater than or equal to 0 on " + gameObject.name);
        }
        m_transform = transform;
        GameObject gameController = GameObject.Find("Game Controller");
        m_gameController = gameController.GetComponent<GameController>();
    }

    void OnTriggerEnter(Collider other)
    {
        GameObject go = other.gameObject;
        // Each entering collider tagged Player or Wheel makes its own call.
        if (go.CompareTag("Player") || go.CompareTag("Wheel"))
        {
            m_gameController.ExplodeVehicle(m_explosionForce, m_transform.position, m_explosionRadius);
        }
    }
}
