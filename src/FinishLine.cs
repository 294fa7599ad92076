/*
 * Latches a finished flag when any collider enters this trigger, until Reset clears it.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour
{
	private bool m_finished = false;

	void OnTriggerEnter(Collider other) {
		m_finished = true;
	}

	public bool IsFinished() {
		return m_finished;
	}

	public void Reset() {
		m_finished = false;
	}
}
