/*
 * Displays a countdown value whose colour shifts from green toward red as it falls, and starts the
 * attached animation when the time crosses m_animationStartTime. Disable rewinds and stops the
 * animation and hides the text; Enable and UpdateTimer then refresh the value and colour.
 */
using UnityEngine;

public class GUITimer : MonoBehaviour
{
	public TextMesh m_textMesh;
	public MeshRenderer m_meshRenderer;
	public float m_animationStartTime = 3.5f;

	private Animation m_animation;
	private float m_lastTime = -1f;

	void	Awake()
	{
		m_animation = animation;
		Disable();
	}

	public void	Disable()
	{
		//Rewind/sample/stop for robustness..
		m_animation.Rewind();
		m_animation.Sample();
		m_animation.Stop();

		m_meshRenderer.enabled = false;
		m_lastTime = -1f;
	}

	public void	Enable(float time, float maxTime)
	{
		UpdateTimer(time, maxTime);
		m_meshRenderer.enabled = true;
	}

	public void	UpdateTimer(float time, float maxTime)
	{
		// Triggers only on a downward crossing: the previous value must be above the threshold and
		// the new one at or below it. m_lastTime of -1 after Disable keeps the first update from
		// triggering.
		if (false == m_animation.isPlaying && m_lastTime > m_animationStartTime && time <= m_animationStartTime)
		{
			m_animation.Play();
		}

		m_lastTime = time;

		// Green is f² and red is 1 - f², normalised as a vector; f = 0.5 gives (0.75, 0.25), which
		// becomes red ≈ 0.949 and green ≈ 0.316.
		float f = time / maxTime;

		Vector3 color = Vector3.zero;

		color.y = f * f;
		color.x = 1f - color.y;
		color.Normalize();

		Color textColor = Color.black;
		textColor.r = color.x;
		textColor.g = color.y;

		m_textMesh.text = time.ToString("#0.0");
		m_textMesh.color = textColor;
	}
}
