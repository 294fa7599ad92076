/*
 * Swaps an original object for a replacement when the original itself enters this trigger,
 * optionally after a delay, and then deactivates the trigger object. The delay countdown, Swap and
 * reset follow the same pattern as the touch-triggered swap. ResetObstacle shows only the original
 * again and rewinds both sprites.
 */
using UnityEngine;

public class ObstacleSwapToucherOnTouch : Obstacle
{
    public GameObject   m_original    = null;
    public GameObject   m_swapped     = null;
    public float        m_delay       = 0f;

    GameObject m_gameObject                 = null;
    float      m_delayTimer                 = 0f;
    tk2dAnimatedSprite m_originalAnimatedSprite   = null;
    tk2dAnimatedSprite m_swappedAnimatedSprite    = null;

    protected override void Awake()
    {
        base.Awake();

        m_gameObject                = gameObject;
        m_originalAnimatedSprite    = m_original.GetComponentInChildren<tk2dAnimatedSprite>();
        m_swappedAnimatedSprite     = m_swapped.GetComponentInChildren<tk2dAnimatedSprite>();
    }

    void Start()
    {
        // Only the replacement is hidden at start; the original keeps whatever active state it has
        // in the scene.
        m_swapped.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        // Any other collider, including the player, is ignored. A nonzero timer means a swap is
        // pending or already done.
        if (0f == m_delayTimer && m_original == other.gameObject) {
            if (0f < m_delay) {
                m_delayTimer = m_delay;
            } else {
                Swap();
            }
        }
    }

    void Update()
    {
        if (0f < m_delayTimer) {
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

        m_gameObject.SetActive(false);
    }

    public override void ResetObstacle(Score score)
    {
        m_gameObject.SetActive(true);
        m_delayTimer      = 0f;

        m_original.SetActive(true);
        m_swapped.SetActive(false);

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
