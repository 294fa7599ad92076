using UnityEngine;

// Required components
[RequireComponent(typeof(Animation))]

public class NonPausingAnimation : MonoBehaviour
{
    // Public
    public bool m_startOn = true;                                                           // Whether to start playing the animation by default
    public WrapMode m_wrapMode = WrapMode.Loop;                                             // Wrap mode to use when playing animations

    // Private
    private Animation m_animation;                                                          // Animation component
    private AnimationState m_currState = null;                                              // Current animation state
    private float m_accumTime = 0;                                                          // Accumulator

    // Called directly after all Awake functions to set things up
    private void Awake()
    {
        // The animation is driven by this script's own time, not by Unity's scaled time.
        m_animation = animation;
    }

    // Called after all Awake functions, to allow all objects to be initialized
    private void Start()
    {
        // Starting on requires the Animation to have a default clip.
        if (m_startOn)
            PlayImpl(m_animation.clip.name);
    }

    // Called every frame to update the object
    private void Update()
    {
        if (m_currState)
        {
            // Update the accumulator
            m_accumTime += RealTime.m_singleton.GetDelta();

            // Set the normalized time
            m_currState.normalizedTime = m_accumTime / m_currState.length;

            // Check for looping beyond the animation length
            if (m_currState.wrapMode == WrapMode.Loop)
            {
                // The loop handles frames longer than one cycle. For example, with a length of 1
                // and an accumulated time of 2.3, the time left is 0.3.
                while (m_accumTime >= m_currState.length)
                    m_accumTime -= m_currState.length;
            }
            // Else just clear out the state when it had finished if not looping
            else if (m_accumTime >= m_currState.length)
            {
                // A non-looping clip stops being tracked at its end, so IsPlaying returns false
                // from then on.
                m_currState = null;
            }
        }
    }

    // Play the default animation 
    public void Play()
    {
        string animName = m_animation.clip.name;
        Play(animName);
    }

    // Play an animation with a given name
    public void Play(string name)
    {
        // Call default
        m_animation.Play(name);

        // Call implementation
        PlayImpl(name);
    }

    // Play an animation with a given name from Unity side
    // Because we can't detect all times when the animation has finished
    public void PlayDirectly(string name)
    {
        // This does not set m_currState, so the clip runs on Unity's time and IsPlaying reports
        // false for it.
        m_animation.Play(name);
    }

    // Sets the first frame of the animation with a given name
    public void SetFirstFrame(string name)
    {
        // Play the default implementation
        m_animation.Play(name);

        // Reference the animation state, so we can call the implementation below
        m_currState = m_animation[name];

        // Override the weight, as crossfading between animation states messes things up
        m_currState.weight = 1.0f;

        // Override the blend mode, just to be safe
        m_currState.blendMode = AnimationBlendMode.Blend;

        // Override the set wrap mode, just to be safe
        m_currState.wrapMode = m_wrapMode;

        // Set it to the first frame
        m_currState.normalizedTime = 0.0f;

        // Ensure animation is playing straight away
        m_currState.enabled = true;

        // Clear the reference, so it doesn't animate
        m_currState = null;
    }

    // Determines if an animation is still playing
    public bool IsPlaying(string name)
    {
        // This only reports animations started through Play or Start, not through PlayDirectly or
        // SetFirstFrame.
        if (null == m_currState)
            return false;

        return m_currState.name == name;
    }

    // Play a given animation
    private void PlayImpl(string name)
    {
        // Set the accumlator to zero
        m_accumTime = 0.0f;

        // Reference the animation state
        m_currState = m_animation[name];

        // Override the weight, as crossfading between animation states messes things up
        m_currState.weight = 1.0f;

        // Override the blend mode, just to be safe
        m_currState.blendMode = AnimationBlendMode.Blend;

        // Override the set wrap mode, just to be safe
        m_currState.wrapMode = m_wrapMode;

        // Set the initial time back to zero again, in case Play() previously resulted in a bug sending time past the end 
        m_currState.normalizedTime = 0.0f;

        // Ensure animation is playing straight away
        m_currState.enabled = true;
    }

}
