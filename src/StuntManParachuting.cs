/*
 * Physics for one body of the parachuting stunt man. Until it first collides, each FixedUpdate
 * pushes it along z toward the current wind speed; after that it records the latest contact normal
 * and point, and whether the contact was on layer 19. ResetParachuting sets the wind and restores
 * the local pose captured in Awake. The sprite methods let the spawner restart the animation and
 * detect when it has finished.
 */
using UnityEngine;

public class StuntManParachuting : MonoBehaviour
{
    // public members
    public tk2dAnimatedSprite m_animatedSprite;
    public Vector3 m_area;
    public bool m_stuntMan;

    // private members
    private Transform m_transform;
    private Rigidbody m_rigidbody;
    private bool m_collidedWithSomething = false;
    private GameObject m_animatedSpriteGO;
    private bool m_collidedWithHelicopter = false;
    private float m_windSpeed = 0f;

    // start values
    private Vector3 m_startPos = Vector3.zero;
    private Quaternion m_startRot = Quaternion.identity;

    // parachuting values
    private Vector3 m_normal = Vector3.zero;
    private Vector3 m_collisionPos = Vector3.zero;

    void Awake()
    {
        if (null == m_animatedSprite)
        {
            Debug.LogError("Missing Animated Sprite!");
        }
        m_animatedSpriteGO = m_animatedSprite.gameObject;
        m_transform = transform;
        m_rigidbody = rigidbody;
        m_startPos = m_transform.localPosition;
        m_startRot = m_transform.localRotation;
    }

    void OnCollisionEnter(Collision collision)
    {
        // The flag is set even when there are no contacts, and it stays set until
        // ResetParachuting, so wind is no longer applied from then on.
        m_collidedWithSomething = true;
        if (0 == collision.contacts.GetLength(0))
        {
            // paddles are in the object so they don't have contacts!
            return;
        }
        m_normal = collision.contacts[0].normal;
        m_collisionPos = collision.contacts[0].point;
        // Only the first contact point is used.
        int layer = collision.contacts[0].otherCollider.gameObject.layer;
        m_collidedWithHelicopter = (19 == layer);
    }

    void OnCollisionStay(Collision collision)
    {
        m_collidedWithSomething = true;
        if (0 == collision.contacts.GetLength(0))
        {
            // paddles are in the object so they don't have contacts!
            return;
        }
        m_normal = collision.contacts[0].normal;
        m_collisionPos = collision.contacts[0].point;
        int layer = collision.contacts[0].otherCollider.gameObject.layer;
        m_collidedWithHelicopter = (19 == layer);
    }

    void FixedUpdate()
    {
        if (!m_collidedWithSomething)
        {
            ApplyWind();
        }
    }

    void ApplyWind()
    {
        Vector3 windArea = m_transform.TransformDirection(m_area);
        // The force grows with the square of the speed difference and keeps its sign. Example:
        // wind 10, velocity.z 4 and windArea.z 2 give 6·6·2·0.12 = 8.64 forward, while velocity.z
        // 14 gives -3.84, slowing the body.
        float vel = m_windSpeed - m_rigidbody.velocity.z;
        Vector3 wind = Vector3.zero;
        wind.z = Mathf.Sign(vel) * vel * vel * Mathf.Abs(windArea.z) * 0.12f;
        m_rigidbody.AddForce(wind);
    }

    public bool HasCollidedWithSomething(out Vector3 collisionNormal, out Vector3 collisionPos, out bool stuntMan)
    {
        collisionNormal = m_normal;
        collisionPos = m_collisionPos;
        // A contact on layer 19 never counts as the stunt man.
        stuntMan = m_stuntMan && !m_collidedWithHelicopter;
        return m_collidedWithSomething;
    }

    public Vector3 GetCollisionNormal()
    {
        return m_normal;
    }

    public void ResetParachuting(float windSpeed)
    {
        m_windSpeed = windSpeed;
        m_collidedWithSomething = false;
        m_normal = Vector3.zero;
        m_transform.localPosition = m_startPos;
        m_transform.localRotation = m_startRot;
    }

    public void PlayAnim()
    {
        m_animatedSprite.Play();
        // SetFrame(0) after Play restarts the animation from its first frame.
        m_animatedSprite.SetFrame(0);
    }

    public bool IsAnimPlaying()
    {
        // An inactive sprite object counts as not playing, so it never holds back the spawner's
        // ropes.
        return m_animatedSpriteGO.activeSelf && m_animatedSprite.isPlaying();
    }
}
