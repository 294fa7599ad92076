/*
 * Restores a moving road-vehicle obstacle when the level resets. Awake caches the legacy Animation
 * and every collider and tk2d animated sprite in the hierarchy. ResetObstacle then replays the
 * animation, turns every cached collider on and restarts every cached sprite.
 */
using UnityEngine;

public class ObstacleRoadVehicle : Obstacle
{
    Animation    m_anim              = null;
    Collider[]   m_colliders         = null;
    tk2dAnimatedSprite[] m_animatedSprites = null;

    protected override void Awake()
    {
        base.Awake();

        m_anim = animation;
        if (null == m_anim) {
            Debug.LogError("Missing animation in ObstacleRoadVehicle!");
        }

        GameObject go = gameObject;

        // Searches this object and its children once, so each reset walks the cached arrays
        // instead of the hierarchy.
        m_colliders = go.GetComponentsInChildren<Collider>();
        if (null == m_colliders) {
            Debug.LogError("Missing collider in ObstacleRoadVehicle!");
        }

        m_animatedSprites = go.GetComponentsInChildren<tk2dAnimatedSprite>();
        if (null == m_animatedSprites) {
            Debug.LogError("Missing tk2dAnimatedSprite in ObstacleRoadVehicle!");
        }
    }

    public override void ResetObstacle(Score score)
    {
        base.ResetObstacle(score);

        m_anim.Play();

        for (int i=0 ; i < m_colliders.Length ; ++i) {
            m_colliders[i].enabled = true;
        }

        for (int i=0 ; i < m_animatedSprites.Length ; ++i) {
            m_animatedSprites[i].Play();
        }
    }

}
