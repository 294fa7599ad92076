using UnityEngine;

/// <summary>
/// Present on the Game Controller of a cutscene level, where the take plays itself. The cutscene
/// runs m_duration seconds of the take, or until skipped; then the next level loads.
/// </summary>
public class CutsceneController : MonoBehaviour
{
	public float m_duration = 10.0f;

	private float m_timer = 0.0f;

	// Called every frame of the take; returns true when finished.
	public bool UpdateState()
	{
		m_timer += Time.deltaTime;
		return m_duration <= m_timer || Utils.IsSkipPressed();
	}
}
