using UnityEngine;

/// <summary>
/// Tyre friction of a WheelColliderSource against slip, in the shape of Unity's WheelFrictionCurve
/// (a struct, copied out, changed and written back): rising to the extremum, falling to the
/// asymptote, all scaled by m_stiffness. Evaluate gives the force's size; the caller signs it.
/// </summary>
[System.Serializable]
public struct WheelFrictionCurveSource
{
	public float m_extremumSlip;
	public float m_extremumValue;
	public float m_asymptoteSlip;
	public float m_asymptoteValue;
	public float m_stiffness;

	public float Evaluate(float slip)
	{
		float s = Mathf.Abs(slip);
		if (s < m_extremumSlip)
		{
			return m_stiffness * m_extremumValue * s / m_extremumSlip;
		}
		if (s < m_asymptoteSlip)
		{
			return m_stiffness * Mathf.Lerp(m_extremumValue, m_asymptoteValue, (s - m_extremumSlip) / (m_asymptoteSlip - m_extremumSlip));
		}
		return m_stiffness * m_asymptoteValue;
	}
}
