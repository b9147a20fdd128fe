using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one PlayerStatistics per player, read from the player's PlayerPrefs entry (lines joined
/// with '\n') on first use and written back on demand. The same object is handed to every caller,
/// so an added entry is seen by whoever holds it.
/// </summary>
public class StatisticsManager
{
	private static readonly StatisticsManager instance = new StatisticsManager();

	private Dictionary<string, PlayerStatistics> statisticsPerPlayer = new Dictionary<string, PlayerStatistics>();
	// Registry text each held object was read from or written to
	private Dictionary<string, string> registryTextPerPlayer = new Dictionary<string, string>();

	public static StatisticsManager Instance
	{
		get { return instance; }
	}

	private StatisticsManager()
	{
	}

	/// <summary>
	/// Calls back at once with the player's statistics.
	/// </summary>
	public void GetPlayerStatistics(string p_playerId, Action<PlayerStatistics> p_callback)
	{
		PlayerStatistics l_ps = GetOrLoad(p_playerId);
		if (p_callback != null)
		{
			p_callback(l_ps);
		}
	}

	/// <summary>
	/// Adds in memory only; WritePlayerStatistics stores it.
	/// </summary>
	public void AddPlayerStatisticEntry(string p_playerId, StatisticEntry p_entry)
	{
		GetOrLoad(p_playerId).AddEntry(p_entry);
	}

	/// <summary>
	/// Stores the player's statistics in PlayerPrefs and calls back with the result.
	/// </summary>
	public void WritePlayerStatistics(string p_playerId, Action<bool> p_callback)
	{
		bool l_isOk = true;
		try
		{
			string l_text = string.Join("\n", GetOrLoad(p_playerId).ConvertToStrings());
			PlayerPrefs.SetString(GlobalUtils.GetPlayerStatisticsRegistryEntry(p_playerId), l_text);
			PlayerPrefs.Save();
			registryTextPerPlayer[p_playerId] = l_text;
		}
		catch (Exception l_e)
		{
			Debug.LogError("Failed to store statistics of " + p_playerId + ": " + l_e.Message);
			l_isOk = false;
		}
		if (p_callback != null)
		{
			p_callback(l_isOk);
		}
	}

	/// <summary>
	/// Reads the registry entry the first time, and again when someone else changed it since
	/// (the migration of old files, cleared preferences). Lines before a bad one are kept.
	/// </summary>
	private PlayerStatistics GetOrLoad(string p_playerId)
	{
		string l_text = PlayerPrefs.GetString(GlobalUtils.GetPlayerStatisticsRegistryEntry(p_playerId), string.Empty);
		PlayerStatistics l_ps = null;
		string l_known = null;
		if (!statisticsPerPlayer.TryGetValue(p_playerId, out l_ps) || !registryTextPerPlayer.TryGetValue(p_playerId, out l_known) || l_known != l_text)
		{
			l_ps = new PlayerStatistics();
			if (l_text.Length > 0 && !l_ps.CreateFromFileContent(l_text))
			{
				Debug.LogError("Statistics of " + p_playerId + " are partly unreadable");
			}
			statisticsPerPlayer[p_playerId] = l_ps;
			registryTextPerPlayer[p_playerId] = l_text;
		}
		return l_ps;
	}
}
