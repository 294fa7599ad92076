/*
 * Child trigger of a Pickup: a Player or StuntMan collider entering its capsule starts the
 * parent's pull toward the player and switches the trigger off, until ResetCollider rescales the
 * capsule and turns it back on.
 */
using UnityEngine;

public class AttractTrigger : MonoBehaviour
{
    GameObject m_gameObject;
    Pickup m_parentPickup;
    float m_initRadius;

	void Awake ()
    {
	    m_gameObject = gameObject;
        m_parentPickup = transform.parent.gameObject.GetComponent<Pickup>();

        if(null == m_parentPickup)
            Debug.LogError("Failed to find pickup parent!");

        CapsuleCollider collider = GetComponent<CapsuleCollider>();
        // Kept from Awake so each reset scales from the original radius instead of compounding:
        // with radius 2 and multiplier 1.5, every reset gives 3.
        m_initRadius = collider.radius;
	}

    void OnTriggerEnter(Collider other)
    {
        GameObject gameObject = other.gameObject;

        if (gameObject.CompareTag("Player") || gameObject.CompareTag("StuntMan"))
        {
            m_parentPickup.InterpToPlayer();

            // Disable trigger
            m_gameObject.SetActive(false);
        }
    }

    public void ResetCollider()
    {
        GameObject go = GameObject.Find("Game Controller");
        GameController gameController = go.GetComponent<GameController>();

        CapsuleCollider collider = GetComponent<CapsuleCollider>();
        collider.radius = m_initRadius * gameController.GetPickupAttractSizeMultiplier();

        m_gameObject.SetActive(true);
    }
}
