using System;
using UnityEngine;

/// <summary>
/// Win celebration: it shows one random animation, different from the last one, and can turn the
/// stunt man around every m_flipTime seconds.
/// </summary>
public class StuntManWin : MonoBehaviour
{
    // public members
    public float m_flipTime = 3f;
    public AnimatedWin[] m_animatedGameObjects;

    // private members
    float m_timer = 0f;
    bool m_forward = true; // forward is the default state, where we go fwd / bwd
    /// <summary>
    /// Quaternion (x,y,z,w) = (0,1,0,0) is a 180 degree turn about y. (0,0,0,-1) is identity,
    /// because -q gives the same rotation as q.
    /// </summary>
    Quaternion m_forwardRot = new Quaternion(0, 1, 0, 0); // account for mesh, quat to rotate stunt dude by 180 degrees
    Quaternion m_backwardRot = new Quaternion(0, 0, 0, -1); // identity rotation, back facing forwards
    Transform m_transform;
    GameController m_gameController;
    int m_lastActive = -1;

    void Awake()
    {
        m_transform = transform;
        GameObject gameController = GameObject.Find("Game Controller");
        m_gameController = gameController.GetComponent<GameController>();
    }

    [Serializable]
    public class AnimatedWin
    {
        public GameObject m_gameObject;
        public bool m_flip = true;
    }

    public void Spawn()
    {
        // disable all children
        for (int child = 0; child < m_animatedGameObjects.Length; ++child)
        {
            m_animatedGameObjects[child].m_gameObject.SetActive(false);
        }

        // activate a random one
        int index = GetRandomIndex();
        m_animatedGameObjects[index].m_gameObject.SetActive(true);

        // if this one doesn't want to be flipped update, disable this update function
        if (!m_animatedGameObjects[index].m_flip)
        {
            // Turns off Update so this animation never turns around. ResetWin turns it back on.
            enabled = false;
        }
    }
  
    public void ResetWin()
    {
        enabled = true;
        m_timer = 0f;
        m_forward = true;
    }

    void Update()
    {
        m_timer += Time.deltaTime;
        if (m_timer > m_flipTime)
        {
            m_forward = !m_forward;
            if (m_forward)
            {
                m_transform.rotation = m_forwardRot;
            }
            else
            {
                m_transform.rotation = m_backwardRot;
            }
            // Subtracting instead of zeroing keeps the leftover time. Example: flip time 3 and
            // timer 3.2 leave 0.2.
            m_timer -= m_flipTime;
        }
    }

    // two functions below for selecting a random one, but making sure its not the last one played
    int GetRandomIndex()
    {
        bool danceMoves = m_gameController.GetVehicleUpgrades().m_danceMoves;
        // Without dance moves, only the first three entries are picked from.
        int numAnims = danceMoves ? m_animatedGameObjects.Length : 3; // 3 is hard coded on purpose to break without dance moves
        if (-1 == m_lastActive)
        {
            m_lastActive = UnityEngine.Random.Range(0, numAnims);
        }
        else
        {
            // Picks from n-1 slots and skips the last index, so the same animation never repeats
            // twice in a row. Example: n=3, last=1; r=1 becomes 2, and r=0 stays 0.
            int r = UnityEngine.Random.Range(0, numAnims - 1);
            if (r >= m_lastActive)
            {
                m_lastActive = r + 1;
            }
            else
            {
                m_lastActive = r;
            }
        }
        return m_lastActive;
    }
}
