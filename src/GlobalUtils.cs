using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared constants (themes, pages, separators, addresses) and small helpers (score and time texts,
/// paths under the persistent data folder, random numbers).
/// </summary>
public static class GlobalUtils
{
	public const string SCORE_SERVER_URL = "http://www.scores.example/server/scores.php";
	public const string WEBSITE_ADDRESS_FOR_INFORMATIONS = "http://www.website.example/";
	public const string GOOGLE_PLAY_URL = "https://www.android-store.example/app";
	public const string IOS_APP_STORE_URL = "https://www.ios-store.example/app";
	public const string MAC_APP_STORE_URL = "https://www.mac-store.example/app";
	public const string WINDOWS_STORE_URL = "https://www.windows-store.example/app";

	// Version folder inserted in the remote theme bundle path
	public const string UNITY_VERSION_FOR_BUNDLES = "5.6";

	public const string STRING_NO_DATA_AVAILABLE = "-";
	public const string STRING_WAITING_FOR_DATA_AVAILABLE = "...";

	public const char INNER_STRING_SEPARATOR = ';';
	public static readonly char[] LINE_SEPARATOR_ARRAY = new char[] { '\n' };

	public const int LAYOUTS_PER_PAGE = 10;
	public const int LAYOUT_COUNT_PER_THEME = 50;
	public const int THEME_COUNT = 6;
	// Same order as the theme buttons and the medal sprites
	public static readonly string[] THEME_IDENTIFIERS = new string[] { "asian", "halloween", "easter", "future", "wonderland", "christmas" };

	private static System.Random random = new System.Random();

	public static string APPLICATION_PERSISTENT_DATA_PATH
	{
		get { return Application.persistentDataPath; }
	}

	/// <summary>
	/// 12340 gives "12.340", -1234 gives "-1.234".
	/// </summary>
	public static string ConvertScore(int p_score)
	{
		string l_digits = Math.Abs((long)p_score).ToString();
		StringBuilder l_builder = new StringBuilder(l_digits.Length + 6);
		if (p_score < 0)
		{
			l_builder.Append('-');
		}
		for (int l_i = 0; l_i < l_digits.Length; l_i++)
		{
			if (l_i > 0 && (l_digits.Length - l_i) % 3 == 0)
			{
				l_builder.Append('.');
			}
			l_builder.Append(l_digits[l_i]);
		}
		return l_builder.ToString();
	}

	public static void ConvertToMinutesSeconds(float p_time, out int p_minutes, out int p_seconds)
	{
		int l_total = (int)p_time;
		p_minutes = l_total / 60;
		p_seconds = l_total % 60;
	}

	/// <summary>
	/// "m:ss", for example 103 seconds gives "1:43".
	/// </summary>
	public static string ConvertToMinutesSeconds(float p_time)
	{
		return ConvertToMinutesSeconds((int)p_time, new StringBuilder(8));
	}

	/// <summary>
	/// Appends "m:ss" to the given builder and returns the builder's whole text.
	/// </summary>
	public static string ConvertToMinutesSeconds(int p_time, StringBuilder p_builder)
	{
		int l_minutes, l_seconds;
		ConvertToMinutesSeconds(p_time, out l_minutes, out l_seconds);
		p_builder.Append(l_minutes).Append(':');
		if (l_seconds < 10)
		{
			p_builder.Append('0');
		}
		p_builder.Append(l_seconds);
		return p_builder.ToString();
	}

	/// <summary>
	/// Minutes and seconds are the parts left within the hour and the minute.
	/// </summary>
	public static void ConvertToHoursMinutesSeconds(float p_time, out int p_hours, out int p_minutes, out int p_seconds)
	{
		int l_total = (int)p_time;
		p_hours = l_total / 3600;
		p_minutes = (l_total / 60) % 60;
		p_seconds = l_total % 60;
	}

	/// <summary>
	/// Random integer in [p_min, p_max).
	/// </summary>
	public static int GetRandom(int p_min, int p_max)
	{
		return random.Next(p_min, p_max);
	}

	public static int GetTodayAsYYYYMMDD()
	{
		DateTime l_now = DateTime.Now;
		return l_now.Year * 10000 + l_now.Month * 100 + l_now.Day;
	}

	/// <summary>
	/// Sprite name of a layout (index from 0) in the UI atlas.
	/// </summary>
	public static string GetLayoutAtlasIdentifier(int p_layoutIndex)
	{
		return "layout" + (p_layoutIndex + 1);
	}

	public static string GetPersistentFullPathForTheme(string p_theme)
	{
		return APPLICATION_PERSISTENT_DATA_PATH + "/themes/" + p_theme;
	}

	/// <summary>
	/// Folder name of the bundles built for the running platform.
	/// </summary>
	public static string GetPlatformSubPathForThemes()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
				return "android";
			case RuntimePlatform.IPhonePlayer:
				return "ios";
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.OSXEditor:
				return "osx";
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.WSAPlayerARM:
			case RuntimePlatform.WSAPlayerX86:
			case RuntimePlatform.WSAPlayerX64:
				return "windows";
			default:
				return "linux";
		}
	}

	public static string GetPlayerPhotoPath(string p_playerId)
	{
		return APPLICATION_PERSISTENT_DATA_PATH + "/players/" + p_playerId + ".png";
	}

	/// <summary>
	/// File of the games not yet posted to the score server, one "playerId;entry" a line.
	/// </summary>
	public static string GetStatisticsToSendLatterOnPath()
	{
		return APPLICATION_PERSISTENT_DATA_PATH + "/statistics/toSendLatterOn.txt";
	}

	/// <summary>
	/// PlayerPrefs key of a player's statistics.
	/// </summary>
	public static string GetPlayerStatisticsRegistryEntry(string p_playerId)
	{
		return "statistics." + p_playerId;
	}

	public static bool isAudioFile(string p_path)
	{
		string l_path = p_path.ToLowerInvariant();
		return l_path.EndsWith(".ogg") || l_path.EndsWith(".mp3") || l_path.EndsWith(".wav");
	}

	/// <summary>
	/// Ogg Vorbis everywhere but on iOS, which plays mp3; wav everywhere.
	/// </summary>
	public static bool isAudioFileCompatibleWithPlateform(string p_path)
	{
		string l_path = p_path.ToLowerInvariant();
		if (l_path.EndsWith(".wav"))
		{
			return true;
		}
		return Application.platform == RuntimePlatform.IPhonePlayer ? l_path.EndsWith(".mp3") : l_path.EndsWith(".ogg");
	}
}
