using UnityEngine;

/// <summary>
/// Collectible that either is touched directly or is drawn toward the player by its attract
/// trigger, and counts once when it arrives or is touched.
/// </summary>
[RequireComponent(typeof(SpawnFX))]
public class Pickup : Obstacle
{
    public AttractTrigger   m_attractTrigger;
    float m_interpDuration = 1f;
    private	GameObject	    m_gameObject;
    GameController  m_gameController;
    SpawnFX         m_spawnFX;

    bool    m_interpToPlayer;
    float   m_timer;

    protected override void Awake ()
    {
        // Grab parents awake stuff
        base.Awake();

        // Validate
        if(null == m_attractTrigger)
            Debug.LogError("Missing Attract Trigger!");

        // Cache
        m_gameObject = gameObject;
    }

    void Start()
    {
        // Cache
        GameObject go = GameObject.Find("Game Controller");
        m_gameController = go.GetComponent<GameController>();
        m_spawnFX = GetComponent<SpawnFX>();

        // Make sure we have a spawn FX on this thing
        if(null == m_spawnFX)
            Debug.LogError("Missing Spawn FX on Pickup!");
    }

    void OnTriggerEnter(Collider other)
    {
        GameObject gameObject = other.gameObject;

        if (gameObject.CompareTag("Player") || gameObject.CompareTag("StuntMan"))
            PickedUp();
    }

    public void InterpToPlayer()
    {
        m_interpToPlayer = true;

        // Play magnetism
        if (m_gameController.GetVehicleUpgrades().m_magnetism)
            SoundSystem.m_singleton.StartEvent(4, "Magnet");
    }

    /// <summary>
    /// Deactivating first stops further triggers and FixedUpdate calls so the score is added once.
    /// </summary>
    private void PickedUp()
    {
        // Disable
        m_gameObject.SetActive(false);

        // Update the score
        m_score.AddPickup();

        // Play sound
        SoundSystem.m_singleton.StartEvent(3, "Star");

        // Spawn the FX
        m_spawnFX.Spawn();
    }

	void FixedUpdate ()
    {
        if(m_interpToPlayer)
        {
            // Get lerp target position
            Vector3 targetPos;
            // If no target position is available the pickup vanishes without scoring.
            if(false == m_gameController.GetPickupTargetPos(out targetPos))
            {
                // No target?
                m_gameObject.SetActive(false);
                return;
            }

            // Time.deltaTime inside FixedUpdate returns the fixed step, so the flight lasts
            // m_interpDuration seconds of game time.
            m_timer += Time.deltaTime;

            // Arriving scores the pickup even if the player was never touched directly.
            if(m_timer >= m_interpDuration)
            {
                // Arrived!
                PickedUp();
                return;
            }

            // Calculate interp amount
            float t = m_timer / m_interpDuration;

            // Interp to player
            m_transform.position = Vector3.Lerp(m_transform.position, targetPos, t);
        }
	}

    /// <summary>
    /// Returns the pickup to its idle state for reuse; the trigger radius is reapplied because the
    /// attract multiplier may have changed since the last run.
    /// </summary>
    public override void ResetObstacle(Score score)
    {
        // Grab parents function
        base.ResetObstacle(score);

        // Stop lerping
        m_interpToPlayer = false;

        // Reset timer
        m_timer = 0.0f;

        // Stop FX
        if(m_spawnFX)
            m_spawnFX.Stop();

        // Set all collider radius
        m_attractTrigger.ResetCollider();

        // Enable gameobject
        m_gameObject.SetActive(true);
    }
}
