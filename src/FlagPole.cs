/*
 * Picks the flag's animation from the game controller's wind speed, once on wake and again on each
 * reset.
 */
using UnityEngine;

public class FlagPole : Obstacle {
	private GameController m_gameController;
	private Animation m_animation;

	/// <summary>
	/// Wind speeds at or above this magnitude switch to the extreme clip; for example, a wind of
	/// -120 gives 120 ≥ 100.
	/// </summary>
	public float m_extremeWind = 100.0f;

	protected override void Awake()
	{
		// Set the game controller.
		GameObject gameControllerObj = GameObject.Find("Game Controller");
		if (null == gameControllerObj)
		{
			Debug.LogError("Missing game controller");
		}
		m_gameController = gameControllerObj.GetComponent<GameController>();
		if (null == m_gameController)
		{
			Debug.LogError("Missing game controller component");
		}

		m_animation = animation;
		if (null == animation)
		{
			Debug.LogError("Missing animation component on " + gameObject.name);
		}
		// Passing null is fine because ResetObstacle never reads the score.
		ResetObstacle(null);
	}

	public override void ResetObstacle(Score score)
	{
		// Abs makes wind from either direction count the same.
		float absWind = Mathf.Abs(m_gameController.GetWindSpeed());
		if (m_extremeWind <= absWind)
		{
			m_animation.Play("FlagExtremeWind");
		}
		else
		{
			m_animation.Play("FlagPoleSway");
		}
	}

} // class FlagPole
