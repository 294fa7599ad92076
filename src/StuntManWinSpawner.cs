/*
 * Ground spawner for the celebrating stunt man. It supplies the win prefab to the base class,
 * caches the StuntManWin component, and starts the win animation only when the base spawn finds
 * ground.
 */
using UnityEngine;

public class StuntManWinSpawner : StuntManGroundSpawner
{
    // public members
    public GameObject m_stuntManWinPrefab;

    // private members
    private StuntManWin m_stuntManWin;

    protected override void Awake()
    {
        m_prefab = m_stuntManWinPrefab;
        base.Awake();
        // Activated briefly because GetComponentInChildren skips inactive objects, then
        // deactivated again so the win starts hidden.
        m_stuntManGO.SetActive(true);
        m_stuntManWin = m_stuntManGO.GetComponentInChildren<StuntManWin>();
        if (null == m_stuntManWin)
        {
            Debug.LogError("Missing StuntManWin component!");
        }
        m_stuntManGO.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_stuntManWin = null;
    }

    public override bool Spawn(Vector3 pos)
    {
        if (base.Spawn(pos)) // will only spawn if we can find the ground
        {
            m_stuntManWin.Spawn();
            return true;
        }
        Debug.LogWarning("Failed to find ground for stunt man win to spawn on! Is the ground in the target zone tagged as Ground?");
        return false;
    }

    public override void ResetSpawner()
    {
        // Only an active win is reset; an inactive one also skips base.ResetSpawner.
        if (m_stuntManGO.activeSelf) // if we have an active win, then reset it
        {
            m_stuntManWin.ResetWin();
            base.ResetSpawner();
        }
    }
}
