/*
 * Adds a rank label to a button, shown as "#rank <LB_OF text> total", or blank when the rank is -1
 * or larger than the total.
 */
using UnityEngine;

public class LeaderboardButton : GUIButton
{
	public TextMesh m_rankText;

	public void ClearText()
	{
		m_rankText.text = string.Empty;
	}
	
	public void Set( int rank, int total )
	{
		if( rank > total || -1 == rank )
		{
			m_rankText.text = string.Empty;
		}
		else
		{
			// Example: Set(3, 50) shows "#3", then the LB_OF text, then "50".
			m_rankText.text = string.Format( "#{0} {1} {2}", rank, Language.Get( "LB_OF" ), total );
		}
	}
}
