/*
 * Runs the in-game flip tutorial as a state machine that goes from Idle through BackFlip,
 * FrontFlip, LevelOut and Done, then back to Idle. Init must come first: it stores the score,
 * controls and vehicle, and hides every prompt. StartTutorial enters BackFlip, and the caller then
 * polls UpdateState until it returns true. The Score's flip counts are the only progress signal,
 * so each stage resets the score to discard unwanted flips. SetPaused hides the prompts of the
 * current state and shows them again on resume.
 */
using UnityEngine;

public class InGameTutorial : MonoBehaviour
{
	private enum State
	{
		Idle,
		BackFlip,
		FrontFlip,
		LevelOut,
		Done,
	}
	
	public DirectorSpeech m_backFlipDirectorSpeech;	
	public DirectorSpeech m_frontFlipDirectorSpeech;	
	public DirectorSpeech m_levelOutDirectorSpeech;
	public GameObject m_levelOutGuide;
	public DirectorSpeech m_doneDirectorSpeech;	
		
	Score m_score;
	CarControls m_carControls;
	Rigidbody m_vehicleRB;
	Transform m_vehicleRBTransform;
	Quaternion m_vehicleWinRotation = Quaternion.identity;
	
	State m_state;	
	
	public void Init( Score score, CarControls carControls, Rigidbody vehicleRB )
	{			
		m_score = score;
		m_carControls = carControls;
		m_vehicleRB = vehicleRB;		
		m_vehicleRBTransform = vehicleRB.transform;		
		
		m_state = State.Idle;
		m_backFlipDirectorSpeech.Hide();
		m_frontFlipDirectorSpeech.Hide();
		m_levelOutDirectorSpeech.Hide();
		m_levelOutGuide.SetActive( false );
		m_doneDirectorSpeech.Hide();
	}	
	
	public void SetPaused( bool paused )
	{
		if( paused )
		{
			// Idle has no prompt, so it has no case in either branch.
			switch( m_state )
			{
			case State.BackFlip:
				m_backFlipDirectorSpeech.Hide();
				break;			
			case State.FrontFlip:
				m_frontFlipDirectorSpeech.Hide();
				break;			
			case State.LevelOut:
				m_levelOutDirectorSpeech.Hide();
				m_levelOutGuide.SetActive( false );
				break;			
			case State.Done:
				m_doneDirectorSpeech.Hide();
				break;
			}		
		}
		else
		{
			switch( m_state )
			{
			case State.BackFlip:
				m_backFlipDirectorSpeech.Show( false, false );
				break;			
			case State.FrontFlip:
				m_frontFlipDirectorSpeech.Show( false, false );
				break;			
			case State.LevelOut:
				m_levelOutDirectorSpeech.Show( false, false );
				m_levelOutGuide.SetActive( true );
				break;			
			case State.Done:
				m_doneDirectorSpeech.Show( true, false );
				break;
			}
		}
	}
	
	public void StartTutorial()
	{
		m_state = State.BackFlip;
		m_carControls.StartFlashingAcc();		
		m_backFlipDirectorSpeech.Show( false, false );
	}
			
	// returns true when finished
	public bool UpdateState()
	{
		switch( m_state )
		{
		case State.Idle:			
			// Idle reports finished, both before StartTutorial and after the tutorial completes.
			return true;
		case State.BackFlip:			
			// The accelerator keeps flashing as long as it is not held.
			if( m_carControls.IsAcceleratorPressed() )
			{
				m_carControls.StopFlashingAcc();
			}
			else
			{
				m_carControls.StartFlashingAcc();
			}
			
			// A wrong-direction flip wipes the score. If a front and a back flip are both counted
			// in the same frame, this reset also clears the back flip, so the stage does not
			// advance.
			if( 0 < m_score.GetScore( Score.ScoreType.FrontFlip ) )
			{
				m_score.ResetScore();
			}
			
			if( 0 < m_score.GetScore( Score.ScoreType.BackFlip ) )				
			{
				m_state = State.FrontFlip;
				m_score.ResetScore();
				m_carControls.StopFlashingAcc();
				m_carControls.StartFlashingBrake();
				m_backFlipDirectorSpeech.Hide();
				m_frontFlipDirectorSpeech.Show( false, false );
				return false;
			}
			
			break;
		case State.FrontFlip:			
			if( m_carControls.IsBrakePressed() )
			{
				m_carControls.StopFlashingBrake();
			}
			else
			{
				m_carControls.StartFlashingBrake();
			}
			
			if( 0 < m_score.GetScore( Score.ScoreType.BackFlip ) )
			{
				m_score.ResetScore();
			}
			
			if( 0 < m_score.GetScore( Score.ScoreType.FrontFlip ) )								
			{
				m_state = State.LevelOut;
				m_score.ResetScore();
				m_carControls.StopFlashingBrake();
				m_frontFlipDirectorSpeech.Hide();
				m_levelOutDirectorSpeech.Show( false, false );
				m_levelOutGuide.SetActive( true );
				return false;
			}
			
			break;
		case State.LevelOut:			
			// Any flip made while levelling out is discarded.
			if(	0 < m_score.GetScore( Score.ScoreType.BackFlip ) ||
				0 < m_score.GetScore( Score.ScoreType.FrontFlip ) )								
			{
				m_score.ResetScore();
			}
			
			if( IsVehicleLeveledOut() )
			{
				m_state = State.Done;
				// The rotation at the moment of levelling is saved, so Done can hold the vehicle
				// there.
				m_vehicleWinRotation = m_vehicleRB.rotation;
				m_levelOutDirectorSpeech.Hide();
				m_levelOutGuide.SetActive( false );
				m_doneDirectorSpeech.Show( true, false );
				return false;
			}				
			break;
		case State.Done:
			// On every update in Done, the vehicle's spin is cancelled and its rotation is pinned
			// until the player presses next.
			m_vehicleRB.angularVelocity = Vector3.zero;
			m_vehicleRB.rotation = m_vehicleWinRotation;
			
			if( m_doneDirectorSpeech.GetNextPressed() )
			{
				m_state = State.Idle;
				// The score is replaced with exactly one back flip and one front flip before the
				// tutorial reports finished.
				m_score.ResetScore();
				m_score.AddBackFlip();	
				m_score.AddFrontFlip();
				m_doneDirectorSpeech.Hide();
				return true;												
			}
			break;
		}
		
		return false;
	}
	
	bool IsVehicleLeveledOut()
	{
		const float minDot = 0.95f; // About 18 degrees rotated away from level
		// Angular velocity is in radians per second, so only a pitch spin slower than 0.2 rad/s
		// counts as settled.
		const float maxAngularX = 0.2f;
		
		// Only the forward axis is compared with world forward, so roll around that axis does not
		// affect the result.
		float fDot = Vector3.Dot( m_vehicleRBTransform.forward, Vector3.forward );
		if( minDot < fDot )
		{
			if( maxAngularX > Mathf.Abs( m_vehicleRB.angularVelocity.x ) )
			{
				return true;
			}			
		}
		
		return false;
	}
}
