using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's settings kept in PlayerPrefs: version, players, theme, difficulty, last layout
/// played, dialog mode and licence flags. Each setter saves at once.
/// </summary>
public static class UserPreferences
{
	public const string CURRENT_VERSION = "6.00";

	public const string IDENTIFIER_PLAYER_0 = "Player1";
	public const string IDENTIFIER_PLAYER_1 = "Player2";
	public const string IDENTIFIER_PLAYER_2 = "Player3";
	public const string IDENTIFIER_PLAYER_3 = "Player4";

	private const string KEY_VERSION = "version";
	private const string KEY_CURRENT_PLAYER = "currentPlayer";
	private const string KEY_CURRENT_THEME = "currentTheme";
	private const string KEY_CURRENT_DIFFICULTY = "currentDifficulty";
	private const string KEY_LAST_LAYOUT_INDEX = "lastLayoutIndex";
	private const string KEY_LAST_LAYOUT_NAME = "lastLayoutName";
	private const string KEY_LAST_LAYOUT_CRC = "lastLayoutCRC";
	private const string KEY_LAYOUT_DIALOG_SHOWS_SCORE = "layoutDialogShowsScore";
	private const string KEY_IS_REGISTERED = "isRegistered";
	private const string KEY_HACK_MODE = "hackMode";
	private const string KEY_HAS_RATE_GAME = "hasRateGame";
	// followed by the player id
	private const string KEY_PLAYER_NAME_PREFIX = "playerName.";

	/// <summary>
	/// The version that last wrote the preferences; a fresh install answers the current one.
	/// </summary>
	public static string GetVersion()
	{
		return PlayerPrefs.GetString(KEY_VERSION, CURRENT_VERSION);
	}

	public static void SetVersion(string p_version)
	{
		PlayerPrefs.SetString(KEY_VERSION, p_version);
		PlayerPrefs.Save();
	}

	public static string GetCurrentPlayerID()
	{
		return PlayerPrefs.GetString(KEY_CURRENT_PLAYER, IDENTIFIER_PLAYER_0);
	}

	public static void SetCurrentPlayerID(string p_playerId)
	{
		PlayerPrefs.SetString(KEY_CURRENT_PLAYER, p_playerId);
		PlayerPrefs.Save();
	}

	public static string GetCurrentTheme()
	{
		return PlayerPrefs.GetString(KEY_CURRENT_THEME, "asian");
	}

	public static void SetCurrentTheme(string p_theme)
	{
		PlayerPrefs.SetString(KEY_CURRENT_THEME, p_theme);
		PlayerPrefs.Save();
	}

	public static StatisticEntry.Difficulty GetCurrentDifficulty()
	{
		return (StatisticEntry.Difficulty)PlayerPrefs.GetInt(KEY_CURRENT_DIFFICULTY, (int)StatisticEntry.Difficulty.DIFFICULTY_NORMAL);
	}

	public static void SetCurrentDifficulty(StatisticEntry.Difficulty p_difficulty)
	{
		PlayerPrefs.SetInt(KEY_CURRENT_DIFFICULTY, (int)p_difficulty);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Remembers the layout being played: its index in the theme (from 0), its name and the CRC of
	/// its description text (decimal or hexadecimal digits).
	/// </summary>
	public static void SetLastLayoutPlayed(int p_index, string p_name, string p_crc)
	{
		PlayerPrefs.SetInt(KEY_LAST_LAYOUT_INDEX, p_index);
		PlayerPrefs.SetString(KEY_LAST_LAYOUT_NAME, p_name ?? string.Empty);
		PlayerPrefs.SetString(KEY_LAST_LAYOUT_CRC, p_crc ?? string.Empty);
		PlayerPrefs.Save();
	}

	public static int GetLastLayoutPlayedIndex()
	{
		return PlayerPrefs.GetInt(KEY_LAST_LAYOUT_INDEX, 0);
	}

	public static string GetLastLayoutPlayedName()
	{
		return PlayerPrefs.GetString(KEY_LAST_LAYOUT_NAME, string.Empty);
	}

	/// <summary>
	/// The stored CRC as the int the statistics keep (a 32-bit value above int.MaxValue wraps);
	/// 0 when none or unreadable.
	/// </summary>
	public static int GetLastLayoutPlayedCRC()
	{
		string l_crc = PlayerPrefs.GetString(KEY_LAST_LAYOUT_CRC, string.Empty);
		long l_value;
		if (long.TryParse(l_crc, NumberStyles.Integer, CultureInfo.InvariantCulture, out l_value)
		    || long.TryParse(l_crc, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out l_value))
		{
			return unchecked((int)l_value);
		}
		return 0;
	}

	public static bool GetDialogChangeLayoutShowsScore()
	{
		return PlayerPrefs.GetInt(KEY_LAYOUT_DIALOG_SHOWS_SCORE, 1) != 0;
	}

	public static void SetDialogChangeLayoutShowsScore(bool p_isScore)
	{
		PlayerPrefs.SetInt(KEY_LAYOUT_DIALOG_SHOWS_SCORE, p_isScore ? 1 : 0);
		PlayerPrefs.Save();
	}

	public static bool IsRegistered()
	{
		return PlayerPrefs.GetInt(KEY_IS_REGISTERED, 0) != 0;
	}

	/// <summary>
	/// Called only when the store reports a successful purchase or restore.
	/// </summary>
	public static void SetIsRegistered()
	{
		PlayerPrefs.SetInt(KEY_IS_REGISTERED, 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Games played in hack mode are not posted to the score server.
	/// </summary>
	public static bool IsHackMode()
	{
		return PlayerPrefs.GetInt(KEY_HACK_MODE, 0) != 0;
	}

	public static void SetHasRateGame(bool p_hasRated)
	{
		PlayerPrefs.SetInt(KEY_HAS_RATE_GAME, p_hasRated ? 1 : 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// True when the text is one of the four player identifiers.
	/// </summary>
	public static bool IsPlayerRecognized(string p_playerId)
	{
		return p_playerId == IDENTIFIER_PLAYER_0 || p_playerId == IDENTIFIER_PLAYER_1
			|| p_playerId == IDENTIFIER_PLAYER_2 || p_playerId == IDENTIFIER_PLAYER_3;
	}

	/// <summary>
	/// The player with its stored name, or null for an unknown identifier.
	/// </summary>
	public static PlayerDefinition GetPlayerDefinition(string p_playerId)
	{
		if (!IsPlayerRecognized(p_playerId))
		{
			return null;
		}
		return new PlayerDefinition(PlayerPrefs.GetString(KEY_PLAYER_NAME_PREFIX + p_playerId, string.Empty));
	}
}
