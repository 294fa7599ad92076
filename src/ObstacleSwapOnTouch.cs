/*
 * Replaces an original object with a swapped one when the player or a wheel touches this trigger,
 * optionally after a delay. OnTriggerEnter either swaps at once or arms m_delayTimer. Update
 * counts the timer down and calls Swap, which hides the original, shows the replacement and
 * deactivates this trigger object. ResetObstacle reactivates everything, restores the saved poses
 * when m_resetPhysics is set, and rewinds both sprites.
 */
using UnityEngine;

public class ObstacleSwapOnTouch : Obstacle
{
    public GameObject   m_original        = null;
    public GameObject   m_swapped         = null;
    public float        m_delay           = 0f;
    public bool         m_resetPhysics    = false;

    GameObject m_gameObject                 = null;
    float      m_delayTimer                 = 0f;
    tk2dAnimatedSprite m_originalAnimatedSprite   = null;
    tk2dAnimatedSprite m_swappedAnimatedSprite    = null;

    /// <summary>
    /// Awake fills the poses and rigidbodies below only when m_resetPhysics is true.
    /// </summary>
    Transform  m_originalT          = null;
    Vector3    m_orignalPos         = Vector3.zero;
    Quaternion m_origninalRot       = Quaternion.identity;
    Rigidbody  m_originalRB         = null;

    Transform  m_swappedT           = null;
    Vector3    m_swappedPos         = Vector3.zero;
    Quaternion m_swappedRot         = Quaternion.identity;
    Rigidbody  m_swappedRB          = null;

    protected override void Awake()
    {
        base.Awake();

        m_gameObject                = gameObject;
        m_originalAnimatedSprite    = m_original.GetComponentInChildren<tk2dAnimatedSprite>();
        m_swappedAnimatedSprite     = m_swapped.GetComponentInChildren<tk2dAnimatedSprite>();

        if (m_resetPhysics) {
            m_originalT        = m_original.transform;
            m_originalRB       = m_original.rigidbody;
            m_orignalPos       = m_originalT.position;
            m_origninalRot     = m_originalT.rotation;

            m_swappedT         = m_swapped.transform;
            m_swappedRB        = m_swapped.rigidbody;
            m_swappedPos       = m_swappedT.position;
            m_swappedRot       = m_swappedT.rotation;
        } 
    }

    void Start()
    {
        m_original.SetActive(true);
        m_swapped.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        // Do NOT either attack during delay, and don't trigger mutliple spawns
        // Also don't check for 'Enabled' here, since we need to continue
        // on the GameObject, and continue the swap after the delay.
        if (0f == m_delayTimer) {
            GameObject go = other.gameObject;
            if (go.CompareTag("Player") || go.CompareTag("Wheel")) {
                // A zero or negative m_delay swaps on the same touch. Otherwise the timer is
                // armed, and because it is now nonzero, later touches are ignored.
                if (0f < m_delay) {
                    m_delayTimer = m_delay;
                } else {
                    Swap();
                }
            }
        }
    }

    void Update()
    {
        if (0f < m_delayTimer) {
            // Example: with m_delay 0.5 at 60 fps the countdown takes about 30 frames and ends
            // slightly below zero, e.g. -0.01. The timer stays nonzero, so OnTriggerEnter ignores
            // touches until ResetObstacle sets it back to 0.
            m_delayTimer -= Time.deltaTime;
            if (0f >= m_delayTimer) {
                Swap();
            }
        }
    }

    private void Swap()
    {
        m_original.SetActive(false);
        m_swapped.SetActive(true);

        // An inactive object gets no Update or trigger callbacks until ResetObstacle reactivates
        // it.
        m_gameObject.SetActive(false);
    }

    public override void ResetObstacle(Score score)
    {
        m_gameObject.SetActive(true);
        m_delayTimer      = 0f;

        m_original.SetActive(true);
        // Both objects are active while their poses and velocities are restored. The swapped one
        // is hidden again afterwards, so only the original remains visible.
        m_swapped.SetActive(true);

        if (m_resetPhysics) {
            m_originalT.position        = m_orignalPos;
            m_originalT.rotation        = m_origninalRot;

            if (m_originalRB) {
                m_originalRB.velocity        = Vector3.zero;
                m_originalRB.angularVelocity = Vector3.zero;
            }

            m_swappedT.position        = m_swappedPos;
            m_swappedT.rotation        = m_swappedRot;

            if (m_swappedRB) {
                m_swappedRB.velocity        = Vector3.zero;
                m_swappedRB.angularVelocity = Vector3.zero;
            }
        }

        m_swapped.SetActive(false);

        // Either object may lack a tk2dAnimatedSprite, hence the null checks; each sprite found is
        // replayed from frame 0.
        if (m_originalAnimatedSprite) {
            m_originalAnimatedSprite.Play();
            m_originalAnimatedSprite.SetFrame(0);
        }

        if (m_swappedAnimatedSprite) {
            m_swappedAnimatedSprite.Play();
            m_swappedAnimatedSprite.SetFrame(0);
        }
    }

}
