/*
 * Keeps the game's leaderboard scores and achievements in step with the Scoreoid web API, using
 * local save data as the fallback and cache. Public methods return at once and start coroutines.
 * Each coroutine calls FBManager.GetUserInfo, waits until it is idle, and uses its id as the
 * Scoreoid username. It then posts WWWForm requests, parses the JSON replies into Hashtable or
 * ArrayList, and passes the results to a caller callback. Score uploads run one at a time:
 * AsyncSetScore sets m_settingScore, and whichever step ends that chain clears it. When a player
 * record must be created without a display name, the request is parked in the m_userId,
 * m_achievements, m_id and m_score fields until the name prompt resumes it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class Scoreoid : MonoBehaviour 
{
	//-------------------
	// Constants.
	//-------------------
	public string[] 	m_leaderboards;
	
	//-------------------
	// Data.
	//-------------------
	private string		m_apiKey = "YOUR_SCOREOID_API_KEY";
	private string		m_gameId = "YOUR_SCOREOID_GAME_ID";
	/// <summary>
	/// True while a score upload chain is in flight. AsyncSetScore waits on it before starting, and
	/// every branch that ends that chain sets it back to false.
	/// </summary>
	private bool		m_settingScore = false;
	
	/// <summary>
	/// Arguments of a createPlayer request that is waiting for the user to type a name;
	/// SubmittedName replays them. An m_id of -1 means no score is attached, and the prompt
	/// handlers only release m_settingScore when m_id is not -1.
	/// </summary>
	private string		m_userId = string.Empty;
	private string		m_achievements = string.Empty;
	private int			m_id = -1;
	private int			m_score = -1;
	
	//-------------------
	// Structs and enums.
	//-------------------
	public class LeaderboardEntry
	{
		/// <summary>
		/// m_player is true when the entry's username equals the current user id. m_rank and
		/// m_score keep -1 when they could not be worked out or parsed.
		/// </summary>
		public bool m_player = false;
		public int 	m_rank = -1;
		public string m_displayName = string.Empty;
		public int 	m_score = -1;
	}
	
    //-------------------
    // Singleton.
    //-------------------
    public static Scoreoid              m_singleton = null;
    
    /// <summary>
    /// Registers the first instance as m_singleton and keeps it across scene loads. A later
    /// instance only logs an error and is neither registered nor kept alive across loads.
    /// </summary>
    private void Awake()
    {
        if (m_singleton) 
        {
            Debug.LogError("Scoreiod.Awake called for a second time!");
            return;
        }

        m_singleton = this;
		
        DontDestroyOnLoad(gameObject);
    }
	
	/// <summary>
	/// Uploads only positive scores. The score is first recorded in save data, and the value
	/// SaveGameData.ReportScore returns, not the passed score, is what gets uploaded. The
	/// leaderboard name is turned into its index in m_leaderboards; for example, with
	/// m_leaderboards {"a","b"}, the id "b" uploads to difficulty 1.
	/// </summary>
	public void ReportScore(string id, int score)
	{
		if (0 >= score) 
		{
			return;
		}
		
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		int oldScore = saveGameData.ReportScore(id, score);
		
		if (saveGameData.GetAllowedFBScores()) 
		{
			bool found = false;
			int index = 0;
			// Linear search where the first match wins, so a duplicated name always resolves to
			// its lower index.
			for (int i = 0; i < m_leaderboards.Length; ++i) 
			{
				if (id == m_leaderboards[i]) 
				{
					found = true;
					index = i;
					break;
				}
			}
			
			if (found) 
			{
				StartCoroutine(AsyncSetScore(index, id, oldScore));
			} 
			else 
			{
				Debug.LogError("Scoreoid.ReportScore() invalid leaderboard id " + id);
			}
		}
	}
	
	/// <summary>
	/// These getters only start a coroutine. The callback runs when the coroutine finishes and gets
	/// the leaderboard index echoed back along with the result, or null when no result could be
	/// fetched.
	/// </summary>
	public void GetAllTimeScores(int id, Action<int, ArrayList>	allTimeScoresReceived)
	{
		StartCoroutine(AsyncGetAllTimeScores(id, allTimeScoresReceived));
	}
	
	public void GetAllTimeScoresAroundPlayer(int id, Action<int, ArrayList>	allTimeScoresAroundPlayerReceived)
	{
		StartCoroutine(AsyncGetAllTimeScoresAroundPlayer(id, allTimeScoresAroundPlayerReceived));
	}
	
	public void GetFriendScores(int id, bool showTop, Action<int, bool, ArrayList>	friendScoresReceived)
	{
		StartCoroutine(AsyncGetFriendScores(id, showTop, friendScoresReceived));
	}
	
	/// <summary>
	/// The callback receives (id, rank, count). Both values are -1 when there is no user or no
	/// rank. count alone is -1 when the rank was found but the total could not be read.
	/// </summary>
	public void GetLeaderboardRank(int id, Action<int, int, int> leaderboardRankReceieved)
	{
		StartCoroutine(AsyncGetLeaderboardRank(id, leaderboardRankReceieved));
	}
	
	//-------------------
	// Achievements.
	//-------------------
	public void HaveAchievement(string id, float amount, string vehicleName, Action<string, float, string, bool> haveAchievementCB)
	{
		// The callback gets the original id, amount and vehicleName back unchanged, plus whether
		// the achievement is held.
		StartCoroutine(AsyncHaveAchievement(id, amount, vehicleName, haveAchievementCB));
	}
	
	/// <summary>
	/// Always records the achievement locally. The whole achievement list, not just this id, is
	/// uploaded only when GetAllowedFBScores allows it.
	/// </summary>
	public void GiveAchievement(string id)
	{
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		saveGameData.GiveAchievement(id);
		
		if (saveGameData.GetAllowedFBScores()) 
		{
			SyncAchievementsWithSaveGame();
		}
	}
	
	public void GetAchievementsReceived(Action<ArrayList> achievementsReceived)
	{
		StartCoroutine(AsyncGetAchievementsReceived(achievementsReceived));
	}
	
	/// <summary>
	/// Unlike GiveAchievement, both debug helpers upload without checking GetAllowedFBScores.
	/// </summary>
	public void DebugAllAchievements()
	{
		SaveGame.m_singleton.m_saveGameData.DebugAllAchievements();
		SyncAchievementsWithSaveGame();
	}
	
	public void DebugResetAchievements()
	{
		SaveGame.m_singleton.m_saveGameData.DebugResetAchievements();
		SyncAchievementsWithSaveGame();
	}
	
	/// <summary>
	/// Waits for FBManager, then starts getPlayerRank and countBestScores together and waits for
	/// both. The count is read only when a rank was found.
	/// </summary>
	private IEnumerator AsyncGetLeaderboardRank(int id, Action<int, int, int> leaderboardRankReceieved)
	{
		FBManager fbManager = FBManager.m_singleton;
		fbManager.GetUserInfo();
		while (!fbManager.IsIdle()) 
		{
			yield return null;
		}
		
		string userId = fbManager.GetId();
		
		// With no user id there is no Scoreoid username to query, so the callback runs at once
		// with no request sent.
		if (string.Empty == userId) {
			leaderboardRankReceieved(id, -1, -1);
			yield break;
		}
		
		//-------------
		// GetPlayer.
		//-------------
		string url;
		WWWForm form;
		WWW playerRankWWW;
		WWW countBestScoresWWW;
		
		url = "https://www.scoreoid.com/api/getPlayerRank";
		form = new WWWForm();
		form.AddField("api_key", m_apiKey);
		form.AddField("game_id", m_gameId);
		form.AddField("response", "json");
		form.AddField("username", userId);
		form.AddField("difficulty", id);
		playerRankWWW = new WWW(url, form);
		
		url = "https://www.scoreoid.com/api/countBestScores";
		form = new WWWForm();
		form.AddField("api_key", m_apiKey);
		form.AddField("game_id", m_gameId);
		form.AddField("response", "json");
		form.AddField("difficulty", id);
		countBestScoresWWW = new WWW(url, form);
		
		// Both requests were created before this loop, so they run at the same time and the wait
		// lasts as long as the slower one.
		while (!playerRankWWW.isDone || !countBestScoresWWW.isDone)
		{
			yield return null;
		}
		
		//-------------
		// See if person is in leaderboard.
		//-------------
		int rank = -1;
		if (playerRankWWW.error == null) 
		{
			Hashtable result = playerRankWWW.text.hashtableFromJson();
			if (result != null && null == result["error"]) 
			{
				object rankObj = result["rank"];
				if (null != rankObj) {
					// The rank is taken only when the parsed JSON gives a double; any other type
					// leaves rank at -1.
					if (typeof(double) == rankObj.GetType()) {
						rank = Convert.ToInt32((double)rankObj);
					} else {
						Debug.LogWarning("AsyncGetLeaderboardRank Rank in wrong format! = " + playerRankWWW.text);
					}
				} else {
					Debug.LogWarning("AsyncGetLeaderboardRank Error finding rank obj = " + playerRankWWW.text);
				}
			}
		} 
		else 
		{
			Debug.Log("AsyncGetLeaderboardRanks GetPlayerRank WWW Error: " + playerRankWWW.error);
		}
		
		//No need to get score count if there's no rank.
		if (-1 == rank) 
		{
			leaderboardRankReceieved(id, -1, -1);
			yield break;
		}
		
		//-------------
		// See what the total amount of scores is.
		// This would be better if it was something other than a string.
		//-------------
		int count = -1;
		if (countBestScoresWWW.error == null) 
		{
			Hashtable result = countBestScoresWWW.text.hashtableFromJson();
			if (result != null && null == result["error"]) 
			{
				object scoresObj = result["scores"];
				if (null != scoresObj) {
					// The count arrives as a string. It is parsed as a float and then floored, so
					// "57" gives 57.
					if (typeof(string) == scoresObj.GetType()) {
						float countFloat;
						if (float.TryParse((string)scoresObj, out countFloat)) {
							count = Mathf.FloorToInt(countFloat);
						} else {
							Debug.LogWarning("AsyncGetLeaderboardRank Score count in wrong format!");
						}
					} else {
						Debug.LogWarning("AsyncGetLeaderboardRank Score count in wrong format! scoresObj.GetType() = " + scoresObj.GetType());
					}
				} else {
					Debug.LogWarning("AsyncGetLeaderboardRank Error finding score count obj = " + countBestScoresWWW.text);
				}
			} 
			else 
			{
				Debug.Log("Error getting score count = " + countBestScoresWWW.text);
			}
		} 
		else
		{
			Debug.Log("AsyncGetLeaderboardRank GetScoreCount WWW Error: " + countBestScoresWWW.error);
		}
		
		leaderboardRankReceieved(id, rank, count);
	}
	
	/// <summary>
	/// Asks for the top 25 best scores on board id, ordered by score descending and then date
	/// ascending. Entries are numbered from rank 1 in reply order.
	/// </summary>
	private IEnumerator AsyncGetAllTimeScores(int id, Action<int, ArrayList> allTimeScoresReceived)
	{
		FBManager fbManager = FBManager.m_singleton;
		fbManager.GetUserInfo();
		while (!fbManager.IsIdle()) 
		{
			yield return null;
		}
		
		string userId = fbManager.GetId();
		
		if (string.Empty == userId) {
			allTimeScoresReceived(id, null);
			yield break;
		}
		
		//-------------
		// GetPlayer.
		//-------------
		string url;
		WWWForm form;
		
		url = "https://www.scoreoid.com/api/getBestScores";
		form = new WWWForm();
		form.AddField("api_key", m_apiKey);
		form.AddField("game_id", m_gameId);
		form.AddField("response", "json");
		form.AddField("order_by", "score,date");
		form.AddField("order", "desc,asc");
		form.AddField("limit", "25");
		form.AddField("difficulty", id);
		
		WWW www = new WWW(url, form);
		while (!www.isDone) {
			yield return null;
		}
		
		//-------------
		// GetPlayerRank.
		//-------------
		ArrayList allTimeScores = null;
		// allTimeScores stays null on a transport or parse failure, so the callback sees null for
		// a failure and an empty list for a reply with no usable entries.
		if (www.error == null) 
		{
			ArrayList resultAL = www.text.arrayListFromJson();
			if (null == resultAL) {
				Debug.LogWarning("AsyncGetAllTimeScores Error getting scores = " + www.text);
			} else {
				allTimeScores = GetScoresFromAL(resultAL, userId, 1);
			}
		} 
		else 
		{
			Debug.Log("AsyncGetAllTimeScores WWW Error: " + www.error);
		}
		
		allTimeScoresReceived(id, allTimeScores);
	}
	
	/// <summary>
	/// Gets the player's rank, then fetches up to 25 best scores around the player and numbers them
	/// locally from a first rank derived from the player's rank.
	/// </summary>
	private IEnumerator AsyncGetAllTimeScoresAroundPlayer(int id, Action<int, ArrayList> allTimeScoresAroundPlayerReceived)
	{
		FBManager fbManager = FBManager.m_singleton;
		fbManager.GetUserInfo();
		while (!fbManager.IsIdle()) 
		{
			yield return null;
		}
		
		string userId = fbManager.GetId();
		if (string.Empty == userId) {
			allTimeScoresAroundPlayerReceived(id, null);
			yield break;
		}
		
		//-------------
		// GetPlayer.
		//-------------
		string url;
		WWWForm form;
		
		url = "https://www.scoreoid.com/api/getPlayerRank";
		form = new WWWForm();
		form.AddField("api_key", m_apiKey);
		form.AddField("game_id", m_gameId);
		form.AddField("response", "json");
		form.AddField("username", userId);
		form.AddField("difficulty", id);
		WWW playerRankWWW = new WWW(url, form);
		
		url = "https://www.scoreoid.com/api/countBestScores";
		form = new WWWForm();
		form.AddField("api_key", m_apiKey);
		form.AddField("game_id", m_gameId);
		form.AddField("response", "json");
		form.AddField("difficulty", id);
		WWW countBestScoresWWW = new WWW(url, form);
		
		// The countBestScores request is awaited here together with the rank request.
		while (!playerRankWWW.isDone || !countBestScoresWWW.isDone)
		{
			yield return null;
		}
		
		//-------------
		// GetPlayerRank info.
		//-------------
		int rank = 1;	//Could bump this up by removing me from list.
		if (playerRankWWW.error == null) 
		{
			Hashtable result = playerRankWWW.text.hashtableFromJson();
			if (result != null && null == result["error"]) 
			{
				object rankObj = result["rank"];
				if (null != rankObj) {
					if (typeof(double) == rankObj.GetType()) {
						rank = Convert.ToInt32((double)rankObj);
					} else {
						Debug.LogWarning("AsyncGetAllTimeScoresAroundPlayer Rank in wrong format! = " + playerRankWWW.text);
					}
				} else {
					Debug.LogWarning("AsyncGetAllTimeScoresAroundPlayer Error finding rank obj = " + playerRankWWW.text);
				}
			} 
			else 
			{
				Debug.Log("Error getting rank = " + playerRankWWW.text);
			}
		} 
		else 
		{
			Debug.Log("AsyncGetAllTimeScoresAroundPlayer GetPlayerRank WWW Error: " + playerRankWWW.error);
		}
		
		//-------------
		// Now that we have the player ranking and count of best scores then we can calculate the rank on the 1st score.
		//-------------
		int firstScore = 1;	//Rank is 1 based
		// Ranks up to 13 number from 1. Above 13, numbering starts twelve places above the player,
		// so if twelve entries come before the player in the reply, the player's row shows their
		// own rank. For example, rank 40 gives firstScore 28, and entry index 12 becomes rank 40.
		if (rank > 13) 
		{
			firstScore = rank - 12;
		}
		
		//-------------
		// Now we can get the best scores around the player.
		//-------------
		url = "https://www.scoreoid.com/api/getBestScoresAroundPlayer";
		form = new WWWForm();
		form.AddField("api_key", m_apiKey);
		form.AddField("game_id", m_gameId);
		form.AddField("response", "json");
		form.AddField("difficulty", id);
		form.AddField("limit", "25");
		form.AddField("username", userId);
		
		WWW www = new WWW(url, form);
		while (!www.isDone) {
			yield return null;
		}
		
		//-------------
		// Processing of the scores.
		//-------------
		ArrayList allTimeScores = null;
		if (www.error == null) 
		{
			ArrayList resultAL = www.text.arrayListFromJson();
			if (null == resultAL) {
				Debug.LogWarning("AsyncGetAllTimeScores Error getting scores = " + www.text);
			} else {
				allTimeScores = GetScoresFromAL(resultAL, userId, firstScore);
			}
		} 
		else 
		{
			Debug.Log("AsyncGetAllTimeScores WWW Error: " + www.error);
		}
		
		allTimeScoresAroundPlayerReceived(id, allTimeScores);
	}
	
	/// <summary>
	/// Turns raw reply entries into LeaderboardEntry objects. An entry needs a Player table with
	/// first_name and username and a Score table with score, otherwise it is skipped. The rank is
	/// firstScore plus the raw list index, so a skipped entry still uses up a rank number.
	/// </summary>
	private ArrayList GetScoresFromAL(ArrayList scoresAL, string userId, int firstScore)
	{
		ArrayList entries = new ArrayList();
		for (int i = 0; i < scoresAL.Count; ++i) 
		{
			Hashtable scoreHT = scoresAL[i] as Hashtable;
			
			if (null != scoreHT && null != scoreHT["Player"] && null != scoreHT["Score"]) 
			{
				Hashtable playerHT = scoreHT["Player"] as Hashtable;
				// scoreHT is the outer entry and ScoreHT is its nested "Score" table; the two
				// names differ only in case.
				Hashtable ScoreHT = scoreHT["Score"] as Hashtable;
				
				if (null != playerHT && null != playerHT["first_name"] && null != playerHT["username"] &&
					null != ScoreHT && null != ScoreHT["score"]) 
				{
					LeaderboardEntry lbEntry = new LeaderboardEntry();
					
					string firstNameString = playerHT["first_name"] as string;
					lbEntry.m_displayName = TrimDisplayName(firstNameString);
				
					string usernameString = playerHT["username"] as string;
					lbEntry.m_player = (usernameString == userId);
					lbEntry.m_rank = firstScore + i;
					
					string scoreString = ScoreHT["score"] as string;
					int score;
					// A score that does not parse as an int still adds the entry, with m_score
					// left at -1.
					if (int.TryParse(scoreString, out score)) 
					{
						lbEntry.m_score = score;
					} 
					else 
					{
						Debug.LogWarning("AsyncGetAllTimeScores Score in wrong format! " + scoreString);
					}
					entries.Add(lbEntry);
				}
			}
		}
		
		return entries;
	}
	
	/// <summary>
	/// Fetches the best scores of the user's friends plus the user, numbered from 1. showTop is not
	/// used in the request and is only passed back to the callback.
	/// </summary>
	private IEnumerator AsyncGetFriendScores(int id, bool showTop, Action<int, bool, ArrayList> friendScoresReceived)
	{
		FBManager fbManager = FBManager.m_singleton;
		fbManager.GetUserInfo();
		while (!fbManager.IsIdle()) 
		{
			yield return null;
		}
		
		string userId = fbManager.GetId();
		
		if (string.Empty == userId) {
			friendScoresReceived(id, showTop, null);
			yield break;
		}
		
		// Builds a comma-separated username list. For example, friends "11,22" and user "33" give
		// "11,22,33", and an empty friends string gives just "33".
		string friends = fbManager.GetFriends();
		if (string.Empty != friends) {
			friends += ",";
		}
		friends += userId;
		
		//-------------
		// GetPlayer.
		//-------------
		string url;
		WWWForm form;
		
		url = "https://www.scoreoid.com/api/getBestScores";
		form = new WWWForm();
		form.AddField("api_key", m_apiKey);
		form.AddField("game_id", m_gameId);
		form.AddField("response", "json");
		form.AddField("order_by", "score,date");
		form.AddField("order", "desc,asc");
		form.AddField("limit", "25");
		form.AddField("difficulty", id);
		form.AddField("usernames", friends);
		
		WWW www = new WWW(url, form);
		while (!www.isDone) {
			yield return null;
		}
		
		//-------------
		// GetPlayerRank.
		//-------------
		ArrayList friendScores = null;
		if (www.error == null) 
		{
			ArrayList resultAL = www.text.arrayListFromJson();
			if (null == resultAL) {
				Debug.LogWarning("AsyncGetFriendScores Error getting scores = " + www.text);
			} else {
				friendScores = GetScoresFromAL(resultAL, userId, 1);
			}
		} 
		else 
		{
			Debug.Log("AsyncGetFriendScores getBestScores friends WWW Error: " + www.error);
		}
		
		friendScoresReceived(id, showTop, friendScores);
	}

	
	/// <summary>
	/// id is the board index, idStr its name, and score the value from save data. The coroutine
	/// quits without touching m_settingScore when login has failed or the user id or display name
	/// is empty. Otherwise it waits for the lock, reads the server score, and creates the player,
	/// increments the score, or leaves the server value alone.
	/// </summary>
	private IEnumerator AsyncSetScore(int id, string idStr, int score)
	{
		FBManager fbManager = FBManager.m_singleton;
		
		if (fbManager.HasFailedToLogin()) 
		{
			yield break;
		}
		
		fbManager.GetUserInfo();
		while (!fbManager.IsIdle()) 
		{
			yield return null;
		}
		
		string userId 		= fbManager.GetId();
		string displayName 	= fbManager.GetDisplayName();
		
		if (string.Empty != userId && string.Empty != displayName) 
		{
			// Serializes uploads: a second call waits here until the running chain clears the
			// flag, then takes the lock.
			while (m_settingScore) 
			{
				yield return null;
			}
			
			m_settingScore = true;
			
			string url = "https://www.scoreoid.com/api/getPlayerScores";
			WWWForm form = new WWWForm();
			form.AddField("api_key", m_apiKey);
			form.AddField("game_id", m_gameId);
			form.AddField("response", "json");
			form.AddField("difficulty", id);
			form.AddField("username", userId);
			WWW www = new WWW(url, form);
			
			while (!www.isDone)
			{
				yield return null;
			}
			
			int scoreiodScore = -1;
			if (www.error == null) 
			{
				ArrayList result = www.text.arrayListFromJson();
				// A reply that does not parse as a list is treated as having no score. getPlayer
				// then tells apart a missing player, which is created with the score, from an
				// existing player, who gets the full score added.
				if (result == null) 
				{
					//Means we have no score... this also means the player might not exist... we need to check for that.
					url = "https://www.scoreoid.com/api/getPlayer";
					form = new WWWForm();
					form.AddField("api_key", m_apiKey);
					form.AddField("game_id", m_gameId);
					form.AddField("response", "json");
					form.AddField("username", userId);
					
					www = new WWW(url, form);
					while (!www.isDone) 
					{
						yield return null;
					}
					if (www.error == null) 
					{
						result = www.text.arrayListFromJson();
						if (result == null) 
						{
							//We need to create the player... 
							yield return StartCoroutine(AsyncCreatePlayer(userId, displayName, null, id, score));
						} 
						else 
						{
							yield return StartCoroutine(AsyncIncrementScore(userId, id, score));
						}
					} 
					else 
					{
						m_settingScore = false;
						Debug.Log("WWW Error: " + www.error);
					}
				}
				else //else of if result == null
				{
					scoreiodScore = GetScoreFromAL(result);
					
					//Check for Scoreiod score error (seeing some of these)
					if (scoreiodScore > score && scoreiodScore < 234000) 
					{
						SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
						saveGameData.ReportScore(idStr, score);
						
						m_settingScore = false;
					} 
					else if (scoreiodScore < score) 
					{
						// Sends only the difference, because incrementScore adds to the stored
						// value. For example, server 300 and local 500 send 200. A server score of
						// 0 or -1 (unparsed) sends the full local score.
						int scoreIncrement = score;
						if (0 < scoreiodScore) {
							scoreIncrement -= scoreiodScore;
						}
						yield return StartCoroutine(AsyncIncrementScore(userId, id, scoreIncrement));
					} 
					else 
					{
						m_settingScore = false;
						//Do nothing since scoreiod already has a higher score.
					}
				}
			} 
			else 
			{
				Debug.Log("WWW Error: " + www.error);
				m_settingScore = false;
			}
		}
		//Else means we don't have the prefs to proceed.
	}
	
	/// <summary>
	/// Returns from save data alone when login failed or uploads are not allowed. Otherwise it
	/// merges the server's achievement list into save data and checks it for id. When only save
	/// data holds the achievement, the coroutine uploads it and reports it as held.
	/// </summary>
	private IEnumerator AsyncHaveAchievement(string id, float amount, string vehicleName, Action<string, float, string, bool> haveAchievementCB)
	{
		if (null == haveAchievementCB) 
		{
			Debug.LogError("Missing haveAchievementCB!");
			yield break;
		}
		
		bool have = false;
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		FBManager fbManager = FBManager.m_singleton;
		
		//If we have failed to login or if the user has turned off Facebook Scores/Achievements then we can respect that and complete from cache.
		if (fbManager.HasFailedToLogin() || !saveGameData.GetAllowedFBScores()) 
		{
			haveAchievementCB(id, amount, vehicleName, saveGameData.HaveAchievement(id));
			yield break;
		}
		
		fbManager.GetUserInfo();
		while (!fbManager.IsIdle()) 
		{
			yield return null;
		}
		
		string userId = fbManager.GetId();
		
		if (string.Empty != userId) 
		{
			string url = "https://www.scoreoid.com/api/getPlayer";
			WWWForm form = new WWWForm();
			form.AddField("api_key", m_apiKey);
			form.AddField("game_id", m_gameId);
			form.AddField("response", "json");
			form.AddField("username", userId);
			WWW www = new WWW(url, form);
			while (!www.isDone) {
			  yield return null;
			}
			
			string[] scoreoidAchievements = null;
			if (www.error == null) 
			{
				ArrayList result = www.text.arrayListFromJson();
				if (null == result) {
					Debug.LogWarning("AsyncHaveAchievement Error getting player = " + www.text);
				} else {
					scoreoidAchievements = GetAchievementsFromAL(result);
				}
			} 
			else 
			{
				Debug.Log("WWW Error: " + www.error);
			}
			
			if (scoreoidAchievements != null) 
			{
				//We'll make sure the save game data has the same as scoreoid.
				saveGameData.GiveAchievements(scoreoidAchievements);
				
				//Now we can simply return the local result.
				for (int i = 0; i < scoreoidAchievements.Length; ++i) 
				{
					if (scoreoidAchievements[i] == id) 
					{
						have = true;
						break;
					}
				}
			}
		}
		
		//However if we still don't have it but savegamedata does for some reason then we can update scoreoid.
		if (!have && saveGameData.HaveAchievement(id)) 
		{
			// GiveAchievement records the id locally again and uploads the whole list when uploads
			// are allowed.
			GiveAchievement(id);
			have = true;
		}
		
		haveAchievementCB(id, amount, vehicleName, have);
	}
	
	/// <summary>
	/// Joins the saved achievement names with commas; for example, ["a","b"] gives "a,b" and an
	/// empty list gives "". The joined string replaces the server's achievements field.
	/// </summary>
	private void SyncAchievementsWithSaveGame()
	{
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		ArrayList nameAL = saveGameData.GetAchievementsReceived();
		
		StringBuilder sb = new StringBuilder();
		int count = nameAL.Count;
		if (0 < count) {
			sb.Append(nameAL[0]);
			for (int i = 1; i < count; ++i) {
				sb.Append(",");
				sb.Append(nameAL[i]);
			}
		}
		
		StartCoroutine(AsyncSetAchievements(sb.ToString()));
	}
	
	/// <summary>
	/// Merges the server's achievements into save data when possible, then always answers from save
	/// data. Server failures therefore still return the local list. The callback is optional.
	/// </summary>
	private IEnumerator AsyncGetAchievementsReceived(Action<ArrayList> achievementsReceived)
	{
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		FBManager fbManager = FBManager.m_singleton;
		
		if (!saveGameData.GetAllowedFBScores()) 
		{
			ArrayList savegameAchievements = saveGameData.GetAchievementsReceived();
			if (null != achievementsReceived) {
				achievementsReceived(savegameAchievements);
			}
			yield break;
		}
		
		fbManager.GetUserInfo();
		while (!fbManager.IsIdle()) 
		{
			yield return null;
		}
		
		string userId = fbManager.GetId();
		
		if (string.Empty != userId) 
		{
			string url = "https://www.scoreoid.com/api/getPlayer";
			WWWForm form = new WWWForm();
			form.AddField("api_key", m_apiKey);
			form.AddField("game_id", m_gameId);
			form.AddField("response", "json");
			form.AddField("username", userId);
			WWW www = new WWW(url, form);
			while (!www.isDone) {
			  yield return null;
			}
			
			string[] scoreoidAchievements = null;
			if (www.error == null) 
			{
				ArrayList result = www.text.arrayListFromJson();
				if (null == result) {
					Debug.LogWarning("AsyncGetAchievementsReceived Error getting player = " + www.text);
				} else {
					scoreoidAchievements = GetAchievementsFromAL(result);
				}
			} 
			else 
			{
				Debug.Log("AsyncGetAchievementsReceived WWW Error: " + www.error);
			}
			
			if (scoreoidAchievements != null) 
			{
				//We'll make sure the save game data has the same as scoreoid.
				saveGameData.GiveAchievements(scoreoidAchievements);
			}
		}
		
		//Now we'll return the save game achievements as an array list.
		ArrayList sgAchievements = saveGameData.GetAchievementsReceived();
		if (null != achievementsReceived) {
			achievementsReceived(sgAchievements);
		}
	}
	
	/// <summary>
	/// Reads only the first reply entry's Score.score. Any mismatch in shape or a parse failure
	/// logs a warning and returns -1.
	/// </summary>
	private int GetScoreFromAL(ArrayList al)
	{
		if (0 < al.Count) {
			Hashtable ht = al[0] as Hashtable;
			if (null != ht && null != ht["Score"]) {
				Hashtable scoreHT = ht["Score"] as Hashtable;
				if (null != scoreHT && null != scoreHT["score"]) {
					string scoreStr = scoreHT["score"] as string;
					int score;
					if (null != scoreStr && int.TryParse(scoreStr, out score)) {
						return score;
					}
				}
			}
		}
		Debug.LogWarning("Score in wrong format");
		return -1;
	}
	
	/// <summary>
	/// Reads only the first entry's Player.achievements and splits it on commas, so "a,b" gives
	/// {"a","b"}. An empty string splits to one empty element. A mismatch in shape returns null.
	/// </summary>
	private string[] GetAchievementsFromAL(ArrayList al)
	{
		if (0 < al.Count) {
			Hashtable ht = al[0] as Hashtable;
			if (null != ht && null != ht["Player"]) {
				Hashtable playerHT = ht["Player"] as Hashtable;
				if (null != playerHT && null != playerHT["achievements"]) {
					string achievementsStr = playerHT["achievements"] as string;
					string[] achievementIds = achievementsStr.Split(',');
					return achievementIds;
				}
			}
		}
		Debug.LogWarning("Achievements in wrong format");
		return null;
	}
	
	/// <summary>
	/// Writes the achievements string to the player's record, or creates the player with it when
	/// the update fails. It does nothing when login failed or the id or display name is empty.
	/// </summary>
	private IEnumerator AsyncSetAchievements(string achievements)
	{
		FBManager fbManager = FBManager.m_singleton;
		
		if (fbManager.HasFailedToLogin()) {
			yield break;
		}
		
		fbManager.GetUserInfo();
		while (!fbManager.IsIdle()) 
		{
			yield return null;
		}
		
		string userId 		= fbManager.GetId();
		string displayName 	= fbManager.GetDisplayName();
		
		if (string.Empty != userId && string.Empty != displayName) 
		{
			yield return StartCoroutine(AsyncUpdatePlayerField(userId, "achievements", achievements, true, displayName));
		}
	}
	
	/// <summary>
	/// An error reply or an unparsed reply triggers createPlayer only for the achievements field
	/// with createPlayer set. That call passes -1 for id, so no score is sent and m_settingScore is
	/// left alone. A transport error is only logged.
	/// </summary>
	private IEnumerator AsyncUpdatePlayerField(string userId, string field, string value, bool createPlayer, string displayName)
	{
		string url = "https://www.scoreoid.com/api/updatePlayerField";
		WWWForm form = new WWWForm();
		form.AddField("api_key", m_apiKey);
		form.AddField("game_id", m_gameId);
		form.AddField("response", "json");
		form.AddField("username", userId);
		form.AddField("field", field);
		form.AddField("value", value);
		WWW www = new WWW(url, form);
		while (!www.isDone)
		{
			yield return null;
		}
		if (www.error == null) 
		{
			Hashtable result = www.text.hashtableFromJson();
			if (result == null || null != result["error"]) 
			{
				if (createPlayer && field == "achievements") {
					yield return StartCoroutine(AsyncCreatePlayer(userId, displayName, value, -1, -1));
				}
			}
		} 
		else 
		{
			Debug.Log("AsyncUpdatePlayerField WWW Error: " + www.error);
		}
	}
	
	/// <summary>
	/// Turns newlines, carriage returns and tabs into spaces, trims, then cuts the name to 24
	/// characters. For example, "  Ann\tLee \n" becomes "Ann Lee".
	/// </summary>
	private string TrimDisplayName(string name)
	{
		string trimmed = name.Replace('\n', ' ');
		trimmed = trimmed.Replace('\r', ' ');
		trimmed = trimmed.Replace('\t', ' ');
		trimmed = trimmed.Trim();
		
		//Restrict name to 24 characters.
		if (24 < trimmed.Length) {
			trimmed = trimmed.Substring(0, 24);
		}
		
		return trimmed;
	}
	
	/// <summary>
	/// Submit handler of the name prompt. An empty or blocked name shows the same prompt again with
	/// the same handlers, so the parked request stays pending. An accepted name replays the parked
	/// createPlayer request with that name.
	/// </summary>
	private void SubmittedName(string text) 
	{
		text = TrimDisplayName(text);
		
		if (string.Empty == text) 
		{
			AlertManager.m_singleton.AddWithTextPrompt(Language.Get("LB_UNSUPPORTED_NAME_TITLE"), Language.Get("LB_UNSUPPORTED_NAME_DESC"), string.Empty, 23, 
			                                           new string[] {Language.Get("ERROR_DISMISS"), Language.Get("WIN_TWEET_CANCEL")},
			                                           new Action<string>[] {SubmittedName, CanceledName},
			                                           BackName);
			return;
		}
		
		// Matching is by substring on the lowercased name, so a name containing a listed word
		// anywhere is rejected.
		string[] list = new string[] {"shit", "piss", "fuck", "cunt", "cock", "balls", "pussy"};
		string lowerCaseText = text.ToLower();
		for (int i = 0; i < list.Length; ++i) 
		{
			if (lowerCaseText.Contains(list[i])) {
				AlertManager.m_singleton.AddWithTextPrompt(Language.Get("LB_UNSUPPORTED_NAME_TITLE"), Language.Get("LB_UNSUPPORTED_NAME_DESC"), string.Empty, 23, 
				                                           new string[] {Language.Get("ERROR_DISMISS"), Language.Get("WIN_TWEET_CANCEL")},
				                                           new Action<string>[] {SubmittedName, CanceledName},
				                                           BackName);
				return;
			}
		}
		
		StartCoroutine(AsyncCreatePlayer(m_userId, text, m_achievements, m_id, m_score));
	}
	
	/// <summary>
	/// Cancel and back both drop the parked request. They release the score lock only when that
	/// request carried a score.
	/// </summary>
	private void CanceledName(string text) 
	{
		//Score, changing their name means they would want to stop posting the score... I'll leave this for now.
		if (-1 != m_id) {
			m_settingScore = false;
		}
	}
	
	private void BackName()
	{
		//Score
		if (-1 != m_id) {
			m_settingScore = false;
		}
	}
	
	/// <summary>
	/// An empty display name parks the arguments and opens the name prompt. If an alert screen is
	/// already active, the request is dropped instead. Otherwise it posts createPlayer with the
	/// optional achievements, and with score and difficulty when id is not -1.
	/// </summary>
	private IEnumerator AsyncCreatePlayer(string userId, string displayName, string achievements, int id, int score)
	{
		//If we have no display name we are going to need it, 
		if (string.Empty == displayName) {
			// Only one prompt is opened at a time. Here the lock is released when the stored m_id
			// from an earlier parked request is not -1.
			if (AlertScreen.m_singleton.IsActive()) {
				//Current in an alert screen... tell the user they need a valid name and try again.
				if (-1 != m_id) {
					m_settingScore = false;
				}
				yield break;
			}
			
			m_userId 		= userId;
			m_achievements 	= achievements;
			m_id 			= id;
			m_score 		= score;
			AlertManager.m_singleton.AddWithTextPrompt(Language.Get("LB_UNSUPPORTED_NAME_TITLE"), Language.Get("LB_UNSUPPORTED_NAME_DESC"), string.Empty, 23, 
			                                           new string[] {Language.Get("ERROR_DISMISS"), Language.Get("WIN_TWEET_CANCEL")},
			                                           new Action<string>[] {SubmittedName, CanceledName},
			                                           BackName);
			yield break;
		}
		
		WWWForm form = new WWWForm();
		string url = "https://www.scoreoid.com/api/createPlayer";
		
		form.AddField("api_key", m_apiKey);
		form.AddField("game_id", m_gameId);
		form.AddField("response", "json");
		form.AddField("username", userId);
		form.AddField("first_name", displayName);
		
		// A null achievements value leaves the field out of the request. AsyncSetScore passes
		// null, and AsyncUpdatePlayerField passes the joined list.
		if (null != achievements) { 
			form.AddField("achievements", achievements);
		}
		
		if (-1 != id) { 
			form.AddField("score", score);
		 	form.AddField("difficulty", id);
		}
		

		WWW www = new WWW(url, form);
		while (!www.isDone)
		{
			yield return null;
		}
		
		if (www.error == null) 
		{
			//Check for error and if that exist then we can just increment the score.
			Hashtable result = www.text.hashtableFromJson();
			
			// An error reply, such as when the player already exists, falls back to adding the
			// score by increment. On success with a score, the lock is released because the score
			// was sent with the new player.
			if (result == null || null != result["error"]) 
			{
				if (-1 != id) 
				{
					yield return StartCoroutine(AsyncIncrementScore(userId, id, score));
				}
			} 
			else 
			{
				if (-1 != id) 
				{
					m_settingScore = false;
				}
			}
		} 
		else 
		{
			Debug.Log("AsyncCreatePlayer WWW Error: " + www.error);
			if (-1 != id) 
			{
				m_settingScore = false;
			}
		}
	}
	
	/// <summary>
	/// Adds score to the player's stored value on board id. It is the usual last step of an upload
	/// chain, so m_settingScore is cleared whether or not the request succeeded.
	/// </summary>
	private IEnumerator AsyncIncrementScore(string userId, int id, int score)
	{
		string url = "https://www.scoreoid.com/api/incrementScore";
		WWWForm form = new WWWForm();
		form.AddField("api_key", m_apiKey);
		form.AddField("game_id", m_gameId);
		form.AddField("response", "json");
		form.AddField("username", userId);
		form.AddField("score", score);
		form.AddField("difficulty", id);

		WWW www = new WWW(url, form);
		while (!www.isDone)
		{
			yield return null;
		}
		
		if (www.error == null) 
		{
			Hashtable result = www.text.hashtableFromJson();
			if (result == null || null != result["error"]) 
			{
				Debug.LogWarning("AsyncIncrementScore Error creating score = " + www.text);
			}
		} 
		else 
		{
			Debug.Log("AsyncIncrementScore WWW Error: " + www.error);
		}
		
		m_settingScore = false;
	}
}
