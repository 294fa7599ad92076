// Stand-in for the game's leaderboard web service: keeps players, scores and achievements in memory and answers the game's API calls in-process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public class LeaderboardServer
{
	public const string Host = "www.scoreoid.com";

	class Score
	{
		public string Username;
		public int Difficulty;
		public long Value;
		public long Date;
	}

	static readonly HashSet<string> s_requestFields = new HashSet<string> { "api_key", "game_id", "response", "score", "difficulty" };

	readonly Dictionary<string, Dictionary<string, string>> m_players = new Dictionary<string, Dictionary<string, string>>();
	readonly List<Score> m_scores = new List<Score>();
	long m_clock;

	// Starts an empty server and answers every WWW request to the service's host with it.
	public static LeaderboardServer Register()
	{
		LeaderboardServer server = new LeaderboardServer();
		EngineHost.RegisterWWWHandler(Host, server.Handle);
		return server;
	}

	public string Handle(string url, WWWForm form)
	{
		Dictionary<string, string> f = form != null ? form.Fields : new Dictionary<string, string>();
		string path = new Uri(url).AbsolutePath.TrimEnd('/');
		string method = path.Substring(path.LastIndexOf('/') + 1);
		// The stub only checks that api_key and game_id are present and not empty, and accepts any
		// values. The real service rejects an unknown key or game.
		if (string.IsNullOrEmpty(Get(f, "api_key")) || string.IsNullOrEmpty(Get(f, "game_id")))
		{
			return Error("The API key or game id is missing");
		}
		string username = Get(f, "username");
		switch (method)
		{
			case "createPlayer": return CreatePlayer(f, username);
			case "getPlayer": return GetPlayer(username);
			case "updatePlayerField": return UpdatePlayerField(username, Get(f, "field"), Get(f, "value"));
			case "incrementScore": return IncrementScore(f, username);
			case "getPlayerScores": return GetPlayerScores(f, username);
			case "getPlayerRank": return GetPlayerRank(f, username);
			case "countBestScores": return Json(new Dictionary<string, object> { { "scores", Board(f).Count.ToString() } });
			case "getBestScores": return GetBestScores(f);
			case "getBestScoresAroundPlayer": return GetBestScoresAroundPlayer(f, username);
			default: return Error("Unknown API method " + method);
		}
	}

	string CreatePlayer(Dictionary<string, string> f, string username)
	{
		if (string.IsNullOrEmpty(username))
		{
			return Error("A username is required");
		}
		if (m_players.ContainsKey(username))
		{
			return Error("Username already exists");
		}
		long score = 0;
		int difficulty = 0;
		bool hasScore = f.ContainsKey("score");
		if (hasScore && (!long.TryParse(f["score"], out score) || !TryDifficulty(f, out difficulty)))
		{
			return Error("Invalid score or difficulty");
		}
		Dictionary<string, string> player = new Dictionary<string, string> { { "first_name", "" }, { "achievements", "" } };
		foreach (KeyValuePair<string, string> kv in f)
		{
			if (!s_requestFields.Contains(kv.Key))
			{
				player[kv.Key] = kv.Value;
			}
		}
		m_players[username] = player;
		if (hasScore)
		{
			m_scores.Add(new Score { Username = username, Difficulty = difficulty, Value = score, Date = ++m_clock });
		}
		return Success("The player has been created");
	}

	string GetPlayer(string username)
	{
		Dictionary<string, string> player;
		if (username == null || !m_players.TryGetValue(username, out player))
		{
			return Error("Player not found");
		}
		return Json(new[] { new Dictionary<string, object> { { "Player", player } } });
	}

	string UpdatePlayerField(string username, string field, string value)
	{
		Dictionary<string, string> player;
		if (username == null || !m_players.TryGetValue(username, out player))
		{
			return Error("Player not found");
		}
		if (string.IsNullOrEmpty(field) || field == "username" || value == null)
		{
			return Error("A field and a value are required");
		}
		player[field] = value;
		return Success("The player field has been updated");
	}

	string IncrementScore(Dictionary<string, string> f, string username)
	{
		long amount;
		int difficulty;
		if (username == null || !m_players.ContainsKey(username))
		{
			return Error("Player not found");
		}
		if (!long.TryParse(Get(f, "score"), out amount) || !TryDifficulty(f, out difficulty))
		{
			return Error("Invalid score or difficulty");
		}
		Score score = m_scores.FirstOrDefault(s => s.Username == username && s.Difficulty == difficulty);
		if (score == null)
		{
			m_scores.Add(score = new Score { Username = username, Difficulty = difficulty });
		}
		score.Value += amount;
		score.Date = ++m_clock;
		return Success("The score has been incremented");
	}

	string GetPlayerScores(Dictionary<string, string> f, string username)
	{
		if (username == null || !m_players.ContainsKey(username))
		{
			return Error("Player not found");
		}
		List<Score> scores = Sort(Filter(f).Where(s => s.Username == username), Get(f, "order_by"), Get(f, "order")).ToList();
		if (scores.Count == 0)
		{
			return Error("No scores found");
		}
		return Rows(Limit(f, scores));
	}

	string GetPlayerRank(Dictionary<string, string> f, string username)
	{
		int index = Board(f).FindIndex(s => s.Username == username);
		if (index < 0)
		{
			return Error("Player not found");
		}
		return Json(new Dictionary<string, object> { { "rank", index + 1 } });
	}

	string GetBestScores(Dictionary<string, string> f)
	{
		IEnumerable<Score> scores = Board(f);
		string usernames = Get(f, "usernames");
		if (usernames != null)
		{
			HashSet<string> names = new HashSet<string>(usernames.Split(',').Select(n => n.Trim()));
			scores = scores.Where(s => names.Contains(s.Username));
		}
		return Rows(Limit(f, Sort(scores, Get(f, "order_by"), Get(f, "order")).ToList()));
	}

	// A window of limit rows with the player in the middle (rank - 12 first for 25 rows), from the
	// top when the player has no score on the board.
	string GetBestScoresAroundPlayer(Dictionary<string, string> f, string username)
	{
		List<Score> board = Board(f);
		int limit = LimitOf(f, 25);
		int index = board.FindIndex(s => s.Username == username);
		int first = Math.Max(0, index - (limit - 1) / 2);
		return Rows(board.Skip(first).Take(limit).ToList());
	}

	// Each player's best score (for the posted difficulty, if any), highest first, earlier first on ties.
	List<Score> Board(Dictionary<string, string> f)
	{
		return Sort(Filter(f).GroupBy(s => s.Username).Select(g => Sort(g, null, null).First()), null, null).ToList();
	}

	IEnumerable<Score> Filter(Dictionary<string, string> f)
	{
		int difficulty;
		if (!f.ContainsKey("difficulty"))
		{
			return m_scores;
		}
		return TryDifficulty(f, out difficulty) ? m_scores.Where(s => s.Difficulty == difficulty) : Enumerable.Empty<Score>();
	}

	static IEnumerable<Score> Sort(IEnumerable<Score> scores, string orderBy, string order)
	{
		string[] keys = (orderBy ?? "score,date").Split(',');
		string[] dirs = (order ?? "desc,asc").Split(',');
		IOrderedEnumerable<Score> sorted = null;
		for (int i = 0; i < keys.Length; ++i)
		{
			string key = keys[i].Trim();
			Func<Score, long> get = key == "date" ? (Func<Score, long>)(s => s.Date) : s => s.Value;
			bool desc = (i < dirs.Length ? dirs[i].Trim() : "desc") == "desc";
			if (key != "score" && key != "date")
			{
				continue;
			}
			sorted = sorted == null ? (desc ? scores.OrderByDescending(get) : scores.OrderBy(get)) : (desc ? sorted.ThenByDescending(get) : sorted.ThenBy(get));
		}
		return sorted == null ? Sort(scores, null, null) : sorted.ThenBy(s => s.Date);
	}

	static List<Score> Limit(Dictionary<string, string> f, List<Score> scores)
	{
		int limit = LimitOf(f, scores.Count);
		return scores.Take(limit).ToList();
	}

	static int LimitOf(Dictionary<string, string> f, int fallback)
	{
		int limit;
		return int.TryParse(Get(f, "limit"), out limit) && limit > 0 ? limit : fallback;
	}

	// Rows in the service's shape: [{"Player":{...},"Score":{"score":"...",...}}], numbers as strings.
	string Rows(List<Score> scores)
	{
		List<object> rows = new List<object>();
		foreach (Score s in scores)
		{
			rows.Add(new Dictionary<string, object> {
				{ "Player", m_players[s.Username] },
				{ "Score", new Dictionary<string, string> { { "score", s.Value.ToString() }, { "difficulty", s.Difficulty.ToString() } } } });
		}
		return Json(rows);
	}

	static bool TryDifficulty(Dictionary<string, string> f, out int difficulty)
	{
		difficulty = 0;
		return !f.ContainsKey("difficulty") || int.TryParse(f["difficulty"], out difficulty);
	}

	static string Get(Dictionary<string, string> f, string key)
	{
		string value;
		return f.TryGetValue(key, out value) ? value : null;
	}

	static string Success(string message) { return Json(new Dictionary<string, object> { { "success", new[] { message } } }); }

	static string Error(string message) { return Json(new Dictionary<string, object> { { "error", message } }); }

	static string Json(object value) { return JsonSerializer.Serialize(value); }
}
