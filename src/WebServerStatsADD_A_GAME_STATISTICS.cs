using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Posts one game of a player to the score server, creating the player there first when it has no
/// server id yet.
/// </summary>
public class WebServerStatsADD_A_GAME_STATISTICS : WebServerStatsUsingPlayer
{
	public StatisticEntry entry;

	public WebServerStatsADD_A_GAME_STATISTICS(StatisticEntry p_entry, string p_playerId, Action<State> p_callback)
		: base(p_playerId, p_callback)
	{
		entry = p_entry;
	}

	public override void DoUpdate()
	{
		if (GetServerId(playerId).Length == 0)
		{
			// the player's name goes with the creation when it has one
			PlayerDefinition l_definition = UserPreferences.GetPlayerDefinition(playerId);
			Dictionary<string, string> l_fields = new Dictionary<string, string>();
			l_fields.Add("name", l_definition != null ? l_definition.GetName() : string.Empty);
			Send(MessageWebServer.Type.TYPE_CREATE_PLAYER, l_fields, false, ReadServerId, OnPlayerCreated);
		}
		else
		{
			PostGame();
		}
	}

	// the creation answers the new server id
	private void ReadServerId(string[] p_rows)
	{
		if (p_rows.Length == 0)
		{
			throw new FormatException("No server id in the answer");
		}
		SetServerId(playerId, p_rows[0]);
	}

	private void OnPlayerCreated(State p_state)
	{
		if (p_state == State.OK_FROM_SERVER)
		{
			PostGame();
		}
		else
		{
			Finish(p_state == State.NOK_APPLICATION_NOT_CONNECTED ? p_state : State.NOK_PLAYER_NOT_CREATED);
		}
	}

	private void PostGame()
	{
		Dictionary<string, string> l_fields = new Dictionary<string, string>();
		l_fields.Add("player", GetServerId(playerId));
		l_fields.Add("theme", entry.GetThemeName());
		l_fields.Add("layout", entry.GetLayoutName());
		l_fields.Add("difficulty", entry.GetDifficulty().ToString());
		l_fields.Add("score", entry.GetScore().ToString(CultureInfo.InvariantCulture));
		l_fields.Add("time", entry.GetTime().ToString(CultureInfo.InvariantCulture));
		l_fields.Add("entry", entry.ToString());
		Send(MessageWebServer.Type.TYPE_ADD_A_GAME_STATISTICS, l_fields, false, (p_rows) => { }, Finish);
	}
}
