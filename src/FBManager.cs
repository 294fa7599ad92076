using UnityEngine;

// The game's Facebook side: signs the player in for the leaderboards and achievements (their id,
// name and friends) and posts to their wall. Requests run one at a time; IsIdle says when done.
public class FBManager : MonoBehaviour
{
	enum State
	{
		Idle,
		LoggingIn,
		Posting
	};
	
	State m_state;
	bool m_failedToLogin;
	string m_id = string.Empty;
	string m_displayName = string.Empty;
	string m_friends = string.Empty;
	string[] m_post;
	
	public static FBManager m_singleton = null;
	
	void Awake()
	{
		if(m_singleton)
		{
			Debug.LogError("FBManager.Awake called for a second time!");
			return;
		}
		m_singleton = this;
		DontDestroyOnLoad(gameObject);
	}
	
	// Signs in (once it has worked, the user info is kept) so GetId, GetDisplayName and GetFriends
	// can answer; they stay empty when the sign-in fails.
	public void GetUserInfo()
	{
		if(State.Idle != m_state || string.Empty != m_id)
		{
			return;
		}
		m_state = State.LoggingIn;
		FacebookSDK.Login(LoggedIn, LoginFailed);
	}
	
	void LoggedIn(string id, string displayName, string friends)
	{
		m_failedToLogin = false;
		m_id = id;
		m_displayName = displayName;
		m_friends = friends;
		if(State.Posting == m_state)
		{
			FacebookSDK.Post(m_post[0], m_post[1], m_post[2], Posted);
		}
		else
		{
			m_state = State.Idle;
		}
	}
	
	void LoginFailed(string error)
	{
		Debug.Log("FBManager login failed: " + error);
		m_failedToLogin = true;
		if(State.Posting == m_state)
		{
			Utils.ShowErrorMessage("WIN_FBPOST_LOGIN_FAIL");
		}
		m_state = State.Idle;
	}
	
	// Signs in first; the post is sent once the sign-in answers.
	public void PostMessage(string message, string link, string title)
	{
		if(State.Idle != m_state)
		{
			return;
		}
		m_state = State.Posting;
		m_post = new string[] { message, link, title };
		FacebookSDK.Login(LoggedIn, LoginFailed);
	}
	
	void Posted(bool success)
	{
		if(!success)
		{
			Utils.ShowErrorMessage("WIN_FBPOST_FAIL");
		}
		m_state = State.Idle;
	}
	
	public bool IsIdle()
	{
		return State.Idle == m_state;
	}
	
	public bool HasFailedToLogin()
	{
		return m_failedToLogin;
	}
	
	public string GetId()
	{
		return m_id;
	}
	
	public string GetDisplayName()
	{
		return m_displayName;
	}
	
	public string GetFriends()
	{
		return m_friends;
	}
}
