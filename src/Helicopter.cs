/*
 * Runs a helicopter obstacle's looping 3D sound and switches it between its intact and damaged
 * sprites. Awake finds both sprite children and hides the damaged one, and Start begins the sound.
 * Damage swaps the sprites, stops the loop, can play an explosion and reports the first
 * destruction to the score. ResetObstacle returns the helicopter to its intact, sounding state.
 * StartSound and StopSound share the one event handle held in m_soundPtr.
 */
using UnityEngine;

public class Helicopter : Obstacle
{
	protected GameObject	m_spriteGo;
	protected bool			m_broken = false;	
	public string m_sound = "Helicopter Large";
	protected System.IntPtr m_soundPtr = System.IntPtr.Zero;
	/// <summary>
	/// Event group passed to SoundSystem.StartEvent for the engine loop; the explosion uses group
	/// 4.
	/// </summary>
	private int m_soundEventGroup = 2;

	GameObject m_damagedSpriteGo;
	
	protected override void Awake()
	{
		base.Awake();
		
		GameObject heliGo = gameObject;		
		m_spriteGo = Utils.FindChild( heliGo, "Sprite" );
		if( null == m_spriteGo )
		{
			Debug.LogError( "Failed to find Sprite GameObject" );
		}
		
		m_damagedSpriteGo = Utils.FindChild( heliGo, "DamagedSprite" );
		if( null == m_damagedSpriteGo )
		{
			Debug.LogError( "Failed to find DamagedSprite GameObject" );
		}
		m_damagedSpriteGo.SetActive( false );
	}
	
	void Start()
	{
		StartSound();
	}
	
	void OnDestroy()
	{
		StopSound();
	}

	void StartSound()
	{
		// Stopping the current event first means a restart, such as from ResetObstacle, never
		// loses the handle of a loop that is still playing.
		StopSound();
		SoundSystem soundSystem = SoundSystem.m_singleton;
		m_soundPtr = soundSystem.StartEvent( m_soundEventGroup, m_sound );
		soundSystem.SetEvent3DAttributes( m_soundPtr, m_transform.position );
	}
	
	void StopSound()
	{
		SoundSystem.m_singleton.StopEvent( m_soundPtr );
	}
	
	public override void ResetObstacle( Score score )
	{
		base.ResetObstacle( score );
		m_damagedSpriteGo.SetActive( false );
		m_spriteGo.SetActive( true );
		StartSound();
		// Clearing the flag lets the next Damage count toward the score again.
		m_broken = false;
	}
	
	public virtual void Damage( bool playExplodeSound )
	{
		m_spriteGo.SetActive( false );
		m_damagedSpriteGo.SetActive( true );
		StopSound();
		if( playExplodeSound )
		{
			SoundSystem soundSystem = SoundSystem.m_singleton;
			System.IntPtr soundPtr= soundSystem.StartEvent( 4, "Explode" );
			soundSystem.SetEvent3DAttributes( soundPtr, m_transform.position );
		}
		
		// The score is told only on the first Damage after a reset, so a second hit adds nothing.
		// Later calls still swap the sprites and stop the sound.
		if( !m_broken )
		{
			m_score.DestroyedHelicopter();
		}
		m_broken = true;
	}
	
	public bool IsBroken()
	{
		return m_broken;
	}		
}
