/*
 * Fills one leaderboard row: the name cut to 25 characters, the points with a localized thousands
 * separator and a currency suffix, and a player icon that shows only on the player's own entry.
 * Unpause shows or hides the icon again from the stored flag.
 */
using UnityEngine;

public class LeaderboardListItem : MonoBehaviour
{
    public TextMesh m_name;
    public TextMesh m_points;
    public GameObject m_playerIcon;
    
    static int m_maxNameLength = 25;
    
    private bool m_playerEntry;
    private int m_rank = -1;

    public void Set( int rank, string name, int points, bool playerEntry )
    {
        m_rank = rank;
        m_playerEntry = playerEntry;
        // Names shorter than 25 characters are kept whole.
        m_name.text = name.Substring( 0, Mathf.Min( name.Length, m_maxNameLength ) );
        string text = points.ToString();
        if ( 1000 <= points )
        {
            string sep = Language.Get( "LB_THOUSAND_SEP" );
            if ( string.Empty == sep )
            {
                sep = " ";
            }
            // Only one separator is inserted: 12345 gives "12" + sep + "345", 1005 gives "1" + sep
            // + "005", and 1234567 gives "1234" + sep + "567". An empty LB_THOUSAND_SEP is
            // replaced by a space.
            text = ( points / 1000 ) + sep + ( points % 1000 ).ToString( "000" );
        }
        m_points.text = text + Language.Get( "CURRENCY_SHORT" );
        m_playerIcon.SetActive( playerEntry );
    }
    
    public int GetRank()
    {
        return m_rank;
    }

    public void Unpause()
    {
        m_playerIcon.SetActive( m_playerEntry );
    }
}
