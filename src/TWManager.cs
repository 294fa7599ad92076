/*
 * Drives a single status post through login, an editable text prompt and the post request, using a
 * state machine on a persistent object. Tweet starts the flow only from Idle or UnInit. The login,
 * prompt and request callbacks each move m_state on, and a failed login or post logs out and
 * returns to UnInit. Calls made while the manager is waiting are rejected.
 */
using UnityEngine;
using System;

public class TWManager : MonoBehaviour
{
    /// <summary>
    /// UnInit covers both no login yet and a failed login or post, so the next Tweet shows the
    /// login dialog at once.
    /// </summary>
    enum State
    {
        UnInit,
        
        Idle,
        WaitingForLogin,
        WaitingForPrompt,
        WaitingForPost,
    };
    
    const string TWITTER_KEY = "YOUR_TWITTER_CONSUMER_KEY";
    const string TWITTER_SECRET = "YOUR_TWITTER_CONSUMER_SECRET";
    const int TWEET_LENGTH = 140;
    
    State       m_state;
    
    public static TWManager m_singleton = null;             ///< Singleton.
    
    string      m_tweet = string.Empty;
    
	void Awake ()
    {
        // Only the first instance survives; later ones destroy their whole GameObject.
        if( m_singleton )
        {
            Debug.LogError( "TWManager.Awake called for a second time!" );
            Destroy( gameObject );
            return;
        }
        
        m_singleton = this;
        
        // Note! This is a persitent object!
        DontDestroyOnLoad( gameObject );
	}
    
    public bool IsIdleOrUnInit()
    {
        return( (m_state == State.Idle) || (State.UnInit == m_state) );
    }
    
    public bool IsIdle()
    {
        return( State.Idle == m_state );
    }
	
	void Start ()
    {
        // Listen to some events
        TwitterManager.loginSucceededEvent += loginSucceededEvent;
        TwitterManager.loginFailedEvent += loginFailedEvent;
        TwitterManager.requestDidFinishEvent += requestDidFinishEvent;
        TwitterManager.requestDidFailEvent += requestDidFailEvent;
        
        // On android we need to call a init method
        TwitterAndroid.init( TWITTER_KEY, TWITTER_SECRET );
	}
    
    public bool Tweet( string tweet )
    {
        Debug.Log( "TWManager.Tweet()" );
        
        // If not Idle, We can't Tweet
        if( (m_state != State.Idle) && (State.UnInit != m_state) )
        {
            return false;
        }
        
        // The text is kept so that DisplayPost can prefill the prompt after an asynchronous login
        // finishes.
        m_tweet = tweet;   // Copy
        
        // Are we initialised?
        if( State.UnInit == m_state )
        {
            Debug.Log( "TWManager.Tweet init" );
            TwitterAndroid.showLoginDialog();
            
            m_state = State.WaitingForLogin;
        }
        else if( TwitterAndroid.isLoggedIn() )
        {
            Debug.Log( "TWManager.Tweet() DisplayPost()" );
            DisplayPost();
        }
        else 
        {
           Debug.Log( "TWManager.Tweet() TwitterAndroid.showLoginDialog()" );
           TwitterAndroid.showLoginDialog();
            
            m_state = State.WaitingForLogin;
        }
        
        return( true );
    }
    
    void DisplayPost()
    {
        // The button labels and the action array match by index, so Send calls SendWithText and
        // Cancel calls CancelledSend; backing out calls BackedOutOfSend.
        AlertManager.m_singleton.AddWithTextPrompt( Language.Get( "WIN_TWEET_TITLE" ), string.Empty, m_tweet, TWEET_LENGTH,
            new string[] { Language.Get( "WIN_TWEET_SEND" ),  Language.Get( "WIN_TWEET_CANCEL" ) },
            new Action<string>[] { SendWithText, CancelledSend }, BackedOutOfSend );
        
        // Wait for user to respond
        m_state = State.WaitingForPrompt;
    }
    
    void SendWithText( string text )
    {
        // This posts the prompt's edited text, not m_tweet.
        TwitterAndroid.postStatusUpdate( text );
        
        // Wait for tweet to be posted
        m_state = State.WaitingForPost;
        
        // The activity view shown here is hidden by whichever request callback fires next.
        Utils.ShowBezelActivityViewWithLabel( "WIN_TWEETING" );
    }
    
    void CancelledSend( string text )
    {
        m_state = State.Idle;
    }
   
    void BackedOutOfSend()
    {
        m_state = State.Idle;
    }

    // ... Twitter Callbacks ....................................................
    
    void loginSucceededEvent( string username )
    {
        // A successful login, first or later, goes straight to the prompt.
        DisplayPost();
    }
	
    void loginFailedEvent( string error )
    {
        Utils.ShowErrorMessage( "WIN_TWEET_LOGIN_FAIL", null );
        
        TwitterAndroid.logout();    // For safety on android?
	
		// Going to UnInit rather than Idle makes the next Tweet show the login dialog without
		// checking isLoggedIn.
		m_state = State.UnInit;
    }
	
    void requestDidFinishEvent( object response )
    {
        Utils.HideActivityView();
        
        // Only reaching Idle again lets Tweet accept the next post.
        m_state = State.Idle;
    }
	
    void requestDidFailEvent( string error )
    {
        Utils.HideActivityView();
        
        Utils.ShowErrorMessage( "WIN_TWEET_POST_FAIL", null );
        
        TwitterAndroid.logout();    // For safety on android?
		
		m_state = State.UnInit;
    }
}
