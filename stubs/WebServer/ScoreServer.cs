// Stands in for the game's score server: keeps players and posted games in memory (and in a plain
// file when given one) and answers the score client's requests (WebServerStats… classes of the game)
// from what it holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;

/// <summary>
/// Score server held in memory; with a file, each form that created a player or added a game is
/// appended to it as a url-encoded line and replayed at start. A request is a form whose "type" is
/// the integer of the game's MessageWebServer.Type; a good answer is "DB_ACTIONS_OK" then one line
/// per row, values split by ';'.
/// </summary>
public class ScoreServer
{
	public const string ANSWER_OK = "DB_ACTIONS_OK";
	public const string ANSWER_ERROR = "DB_ACTIONS_ERROR";

	// request types (values of MessageWebServer.Type)
	private const int TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT = 11;
	private const int TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL = 12;
	private const int TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME = 15;
	private const int TYPE_CREATE_PLAYER = 16;
	private const int TYPE_ADD_A_GAME_STATISTICS = 18;

	/// <summary>One posted game.</summary>
	private class Game
	{
		public string player;
		public string theme;
		public string layout;
		public string difficulty;
		public int score;
		public int time;
		public string entry;
	}

	private readonly object lockObject = new object();
	private readonly Dictionary<string, string> players = new Dictionary<string, string>();
	private readonly List<Game> games = new List<Game>();
	private int lastPlayerId;
	private readonly string file;

	public ScoreServer(string p_file)
	{
		if (p_file != null && File.Exists(p_file))
		{
			foreach (string l_line in File.ReadAllLines(p_file))
			{
				Handle(StandInWebServer.ParseForm(l_line));
			}
		}
		file = p_file;
	}

	/// <summary>Names of the players created, keyed by their server id.</summary>
	public Dictionary<string, string> Players
	{
		get { lock (lockObject) { return new Dictionary<string, string>(players); } }
	}

	/// <summary>Count of games posted.</summary>
	public int GamesCount
	{
		get { lock (lockObject) { return games.Count; } }
	}

	// answers one posted form
	public string Handle(Dictionary<string, string> p_form)
	{
		lock (lockObject)
		{
			try
			{
				switch (int.Parse(Value(p_form, "type"), CultureInfo.InvariantCulture))
				{
					case TYPE_CREATE_PLAYER:
						return Keep(p_form, CreatePlayer(Value(p_form, "name")));
					case TYPE_ADD_A_GAME_STATISTICS:
						return Keep(p_form, AddGame(p_form));
					case TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT:
						return Answer(new string[] { LayoutRow(Value(p_form, "player"), Value(p_form, "theme"), Value(p_form, "layout"), Value(p_form, "difficulty")) });
					case TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL:
						return Answer(Lines(Value(p_form, "layouts")).Select(l_layout => LayoutRow(Value(p_form, "player"), Value(p_form, "theme"), l_layout, Value(p_form, "difficulty"))));
					case TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME:
						return Answer(Lines(Value(p_form, "themes")).Select(l_theme => ThemeRow(Value(p_form, "player"), l_theme, Value(p_form, "difficulty"))));
				}
				return ANSWER_ERROR + " unknown request type";
			}
			catch (Exception l_exception)
			{
				return ANSWER_ERROR + " " + l_exception.Message;
			}
		}
	}

	// appends a form that changed what is held to the file, if any; answers p_answer
	private string Keep(Dictionary<string, string> p_form, string p_answer)
	{
		if (file != null && p_answer.StartsWith(ANSWER_OK))
		{
			File.AppendAllText(file, string.Join("&", p_form.Select(l_f => WebUtility.UrlEncode(l_f.Key) + "=" + WebUtility.UrlEncode(l_f.Value))) + "\n");
		}
		return p_answer;
	}

	// a new player: answers its server id
	private string CreatePlayer(string p_name)
	{
		lastPlayerId++;
		string l_id = lastPlayerId.ToString(CultureInfo.InvariantCulture);
		players[l_id] = p_name;
		return Answer(new string[] { l_id });
	}

	// stores a game of a known player
	private string AddGame(Dictionary<string, string> p_form)
	{
		string l_player = Value(p_form, "player");
		if (!players.ContainsKey(l_player))
		{
			return ANSWER_ERROR + " unknown player";
		}
		Game l_game = new Game();
		l_game.player = l_player;
		l_game.theme = Value(p_form, "theme");
		l_game.layout = Value(p_form, "layout");
		l_game.difficulty = Value(p_form, "difficulty");
		l_game.score = int.Parse(Value(p_form, "score"), CultureInfo.InvariantCulture);
		l_game.time = int.Parse(Value(p_form, "time"), CultureInfo.InvariantCulture);
		l_game.entry = Value(p_form, "entry");
		games.Add(l_game);
		return ANSWER_OK;
	}

	// "layout;playerScore;bestScore;rankScore;playerTime;bestTime;rankTime" (-1 when missing)
	private string LayoutRow(string p_player, string p_theme, string p_layout, string p_difficulty)
	{
		List<Game> l_games = games.Where(l_g => l_g.theme == p_theme && l_g.layout == p_layout && l_g.difficulty == p_difficulty).ToList();
		Dictionary<string, int> l_scores = Best(l_games, l_g => l_g.score, true);
		Dictionary<string, int> l_times = Best(l_games, l_g => l_g.time, false);
		return string.Join(";", p_layout,
			Get(l_scores, p_player), l_scores.Count > 0 ? l_scores.Values.Max() : -1, Rank(l_scores, p_player, true),
			Get(l_times, p_player), l_times.Count > 0 ? l_times.Values.Min() : -1, Rank(l_times, p_player, false));
	}

	// "theme;playerScore;rankScore;bestScore" (-1 when missing)
	private string ThemeRow(string p_player, string p_theme, string p_difficulty)
	{
		Dictionary<string, int> l_scores = Best(games.Where(l_g => l_g.theme == p_theme && l_g.difficulty == p_difficulty), l_g => l_g.score, true);
		return string.Join(";", p_theme, Get(l_scores, p_player), Rank(l_scores, p_player, true), l_scores.Count > 0 ? l_scores.Values.Max() : -1);
	}

	// best value of each player (highest or lowest)
	private static Dictionary<string, int> Best(IEnumerable<Game> p_games, Func<Game, int> p_value, bool p_isHigherBetter)
	{
		Dictionary<string, int> l_best = new Dictionary<string, int>();
		foreach (Game l_game in p_games)
		{
			int l_value = p_value(l_game);
			int l_current;
			if (!l_best.TryGetValue(l_game.player, out l_current) || (p_isHigherBetter ? l_value > l_current : l_value < l_current))
			{
				l_best[l_game.player] = l_value;
			}
		}
		return l_best;
	}

	// 1 + count of players with a better best; -1 when the player has none
	private static int Rank(Dictionary<string, int> p_best, string p_player, bool p_isHigherBetter)
	{
		int l_value;
		if (p_player == null || !p_best.TryGetValue(p_player, out l_value))
		{
			return -1;
		}
		return 1 + p_best.Values.Count(l_v => p_isHigherBetter ? l_v > l_value : l_v < l_value);
	}

	private static int Get(Dictionary<string, int> p_best, string p_player)
	{
		int l_value;
		return p_player != null && p_best.TryGetValue(p_player, out l_value) ? l_value : -1;
	}

	private static string Value(Dictionary<string, string> p_form, string p_name)
	{
		string l_value;
		return p_form.TryGetValue(p_name, out l_value) ? l_value : null;
	}

	private static IEnumerable<string> Lines(string p_text)
	{
		return (p_text ?? string.Empty).Split('\n').Select(l_s => l_s.Trim('\r')).Where(l_s => l_s.Length > 0);
	}

	private static string Answer(IEnumerable<string> p_lines)
	{
		return ANSWER_OK + "\n" + string.Join("\n", p_lines);
	}
}
