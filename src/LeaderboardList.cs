/*
 * Builds a scrolling list of leaderboard rows for board m_idx from Scoreoid results that arrive
 * through callbacks. A request puts the list in a Loading state; its callback stores the entries
 * and moves to Loaded, or to Error when the result is null or empty; the next Update then builds
 * the rows and settles in AllTime or Friends. Callbacks drop results for another board, for the
 * other all-time mode, or when no matching load is pending, so answers to older requests change
 * nothing. The friends list is cached until Show or Hide clears it, while the all-time list is
 * replaced on each load. The base list's Update runs only in the idle and Error states.
 */
using System;
using System.Collections;
using UnityEngine;

public class LeaderboardList : GUIListScreen
{
    public GameObject m_leaderboardListItemPrefab;
    public GameObject m_loadingText;

    private enum State
    {
        LoadingAllTime,
        LoadedAllTime,
        AllTime,

        LoadingFriends,
        LoadedFriends,
        Friends,

        Error
    }
    ;
    /// <summary>
    /// Starts as LoadingAllTime, the first enum value, until Show sets it.
    /// </summary>
    private State m_state;
    private bool m_paused;

    private System.Collections.ArrayList m_friendsList;
    private System.Collections.ArrayList m_allTimeList;

    private GameObject[] m_leaderboardListItems;

    /// <summary>
    /// Whether the all-time view shows the top of the board instead of the entries around the
    /// player.
    /// </summary>
    private bool m_showTop;
    /// <summary>
    /// Board index, -1 until Show is called; the callbacks compare against it.
    /// </summary>
    private int m_idx = -1;
    
    protected override void Awake ()
    {
        base.Awake();
        CalcMaxY();
    }
    
    public bool IsIdle()
    {
        return ( State.AllTime == m_state
        || State.Friends == m_state );
    }
    
    public bool IsShowingAllTime()
    {
        return ( State.AllTime == m_state );   
    }
    
    public int GetIdx()
    {
        return m_idx;
    }

    /// <summary>
    /// The loading text stays visible only while a request is pending. In an idle state each row's
    /// player icon is restored through Unpause.
    /// </summary>
    public void SetPaused( bool paused )
    {
        m_paused = paused;

        if ( ( State.LoadingAllTime != m_state )
            && ( State.LoadingFriends != m_state ) )
        {

            m_loadingText.SetActive( false );
        }

        if ( ( State.AllTime == m_state ) || ( State.Friends == m_state ) )
        {
            for ( int i = 0; i < m_leaderboardListItems.Length; i++ )
            {
                LeaderboardListItem item = m_leaderboardListItems[ i ].GetComponent<LeaderboardListItem>();
                item.Unpause();
            }
        }
    }

    protected override void Update ()
    {
        if ( m_paused )
        {
            return;
        }

        if ( ( State.LoadingAllTime == m_state ) || ( State.LoadingFriends == m_state ) )
        {
            return;
        }
        else if ( State.LoadedAllTime == m_state )
        {
            // The Loaded states pass the guards in ShowAllTime and ShowFriends, so this step
            // builds the rows from the stored list.
            m_loadingText.SetActive( false );
            ShowAllTime();
        }
        else if ( State.LoadedFriends == m_state )
        {
            m_loadingText.SetActive( false );
            ShowFriends();
        }
        else
        {
            base.Update();
        }
    }

    /// <summary>
    /// Each Show starts in the around-player view, and clearing the friends cache makes the next
    /// ShowFriends fetch again.
    /// </summary>
    public void Show( int idx )
    {
        m_idx = idx;
        
        m_state = State.LoadingAllTime;
        m_showTop = false;
       
        m_loadingText.SetActive( true );
        m_friendsList = null;

        Scoreoid.m_singleton.GetAllTimeScoresAroundPlayer( m_idx, ReceievedAllTimeScoresAroundPlayer );
    }

    /// <summary>
    /// Works only in the AllTime state. If the around-player view already starts at rank 1, the top
    /// view would show the same rows, so nothing is done. Switching back from the top view is
    /// always allowed.
    /// </summary>
    public void ToggleShowTop()
    {
        if ( State.AllTime != m_state )
        {
            Debug.LogError( "ToggleShowTop() in unknown state " + m_state );
            return;
        }

        LeaderboardListItem player = m_leaderboardListItems[ 0 ].GetComponent<LeaderboardListItem>();
        if ( ( false == m_showTop ) && ( 1 == player.GetRank() ) )
        {
            return;
        }
        
        m_state = State.LoadingAllTime;
        
        m_showTop = !m_showTop;
        DestroyItems();

        ResetList();

        m_loadingText.SetActive( true );

        if ( m_showTop )
        {
            Scoreoid.m_singleton.GetAllTimeScores( m_idx, ReceievedAllTimeScores );
        }
        else
        {
            Scoreoid.m_singleton.GetAllTimeScoresAroundPlayer( m_idx, ReceievedAllTimeScoresAroundPlayer );
        }
    }
    
    public bool HasError()
    {
        return ( State.Error == m_state );
    }

    /// <summary>
    /// Returns while loading or when all-time is already shown. Otherwise it rebuilds the rows from
    /// the stored m_allTimeList without a new request.
    /// </summary>
    public void ShowAllTime()
    {
        if ( ( State.LoadingAllTime == m_state ) ||
            ( State.LoadingFriends == m_state ) ||
            ( State.AllTime == m_state ) )
        {
            return;
        }

        DestroyItems();
        ResetList();
        ShowList( m_allTimeList );

        m_state = State.AllTime;
    }

    public void ShowFriends()
    {
        if ( ( State.LoadingAllTime == m_state ) ||
            ( State.LoadingFriends == m_state ) ||
            ( State.Friends == m_state ) )
        {
            return;
        }

        DestroyItems();
        ResetList();

        // A new request is made only when there is no cached, non-empty friends list.
        if ( ( null == m_friendsList ) || ( 0 == m_friendsList.Count ) )
        {
            m_state = State.LoadingFriends;
            m_loadingText.SetActive( true );
            // showTop is passed as false, and ReceievedFriendScores accepts only that flag.
            Scoreoid.m_singleton.GetFriendScores( m_idx, false, ReceievedFriendScores );
        }
        else
        {
            ShowList( m_friendsList );
            m_state = State.Friends;
        }
    }

    private void ReceievedAllTimeScores( int idx, System.Collections.ArrayList allTimeScores )
    {
        // Drops answers for another board, or when the all-time view has been switched to
        // around-player since the request.
        if ( ( m_idx != idx ) || ( false == m_showTop ) )
        {
            return;
        }
        
        if ( m_state != State.LoadingAllTime )
        {
            return;
        }

        // Null or empty results become Error, so ShowList's empty branch is not reached from these
        // callbacks.
        if ( ( null == allTimeScores ) || ( 0 == allTimeScores.Count ) )
        {
            m_state = State.Error;
            return;
        }
        
        m_allTimeList = allTimeScores;
        m_state = State.LoadedAllTime;
    }

    private void ReceievedAllTimeScoresAroundPlayer( int idx, System.Collections.ArrayList allTimeScores )
    {
        // Drops answers for another board, or when the all-time view has been switched to the top
        // view since the request.
        if ( ( m_idx != idx ) || ( m_showTop ) )
        {
            return;
        }
        
        if ( m_state != State.LoadingAllTime )
        {
            return;
        }

        if ( ( null == allTimeScores ) || ( 0 == allTimeScores.Count ) )
        {
            m_state = State.Error;
            return;
        }
        
        m_allTimeList = allTimeScores;
        m_state = State.LoadedAllTime;
    }
    
    private void ReceievedFriendScores( int idx, bool showTop, System.Collections.ArrayList friendScores )
    {
        if ( ( m_idx != idx ) || ( false != showTop ) )
        {
            return;
        }

        if ( State.LoadingFriends != m_state )
        {
            return;
        }

        if ( ( null == friendScores ) || ( 0 == friendScores.Count ) )
        {
            m_state = State.Error;
            return;
        }

        m_friendsList = friendScores;
        m_state = State.LoadedFriends;
    }

    private void ShowList( System.Collections.ArrayList leaderboardEntries )
    {
        // Rows are placed under m_buttonPosition at local Y 0, then −spacing, −2×spacing and so
        // on, each showing "rank name".
        Vector3 pos = Vector3.zero;
        int length = leaderboardEntries.Count;
        if ( 0 == length )
        {
            CalcMaxY();
            return;
        }

        m_leaderboardListItems = new GameObject[ length ];
        
        for ( int i = 0; i < length; i++ )
        {
            GameObject item = Instantiate( m_leaderboardListItemPrefab, Vector3.zero, Quaternion.identity ) as GameObject;
            Transform itemT = item.transform;
            itemT.parent = m_buttonPosition;
            itemT.localPosition = pos;
            itemT.localRotation = Quaternion.identity;
            
            // scoreoid
            LeaderboardListItem listItem        = item.GetComponent<LeaderboardListItem>();
            Scoreoid.LeaderboardEntry entry     = leaderboardEntries[ i ] as Scoreoid.LeaderboardEntry;
            listItem.Set( entry.m_rank, string.Format( "{0} {1}", entry.m_rank, entry.m_displayName ), entry.m_score, entry.m_player );

            m_leaderboardListItems[ i ] = item;            
            pos.y -= m_buttonSpacing;
        }

        // Example: ten rows with spacing 1 and a button Y of 0 give a max Y of 9.
        SetMaxY( m_buttonPosition.localPosition.y + ( m_buttonSpacing * ( length - 1 ) ) );
    }

    /// <summary>
    /// Clears both caches, so the next Show fetches everything again.
    /// </summary>
    public void Hide()
    {
        DestroyItems();
        m_loadingText.SetActive( false );
        m_friendsList = null;
        m_allTimeList = null;
    }

    private void DestroyItems()
    {
        if ( null != m_leaderboardListItems )
        {
            for ( int i = 0; i < m_leaderboardListItems.Length; i++ )
            {
                Destroy( m_leaderboardListItems[ i ] );
            }

            // Clearing the array makes a second call do nothing.
            m_leaderboardListItems = null;
        }

    }
}
