using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Base of the score client's requests for one player. A request posts a MessageWebServer_… message
/// (form with the request type and its values) that GlobalWebServerBehaviour sends; the answer is
/// "DB_ACTIONS_OK" then one line per row, values split by ';'. The outcome is given as a State.
/// </summary>
public abstract class WebServerStatsUsingPlayer
{
	public enum State
	{
		CONSTRUCTED,
		OK_FROM_SERVER,
		OK_FROM_CACHE,
		NOK_APPLICATION_NOT_CONNECTED,
		NOK_PLAYER_NOT_CREATED,
		NOK_FROM_EXCEPTION
	}

	// answer format shared with the score server
	public const string ANSWER_OK = "DB_ACTIONS_OK";
	public const char LINE_SEPARATOR = '\n';
	public const char VALUE_SEPARATOR = ';';

	// PlayerPrefs key of a player's server id, followed by the player id
	public const string SERVER_ID_KEY_PREFIX = "SERVER_ID_";

	// last good answer of each read, keyed by the request's form values
	private static Dictionary<string, string> answersCache = new Dictionary<string, string>();

	protected string playerId;
	private Action<State> callback;

	protected WebServerStatsUsingPlayer(string p_playerId, Action<State> p_callback)
	{
		playerId = p_playerId;
		callback = p_callback;
	}

	/// <summary>
	/// Starts the request; the callback gets the resulting state.
	/// </summary>
	public abstract void DoUpdate();

	/// <summary>
	/// The player's id on the score server, or an empty string when not created there yet.
	/// </summary>
	public static string GetServerId(string p_playerId)
	{
		return PlayerPrefs.GetString(SERVER_ID_KEY_PREFIX + p_playerId, string.Empty);
	}

	/// <summary>
	/// A read's form fields, starting with the player's server id; null, after calling back
	/// NOK_PLAYER_NOT_CREATED, when the player has none yet.
	/// </summary>
	protected Dictionary<string, string> CreatePlayerFields()
	{
		string l_serverId = GetServerId(playerId);
		if (l_serverId.Length == 0)
		{
			Finish(State.NOK_PLAYER_NOT_CREATED);
			return null;
		}
		Dictionary<string, string> l_fields = new Dictionary<string, string>();
		l_fields.Add("player", l_serverId);
		return l_fields;
	}

	protected static void SetServerId(string p_playerId, string p_serverId)
	{
		PlayerPrefs.SetString(SERVER_ID_KEY_PREFIX + p_playerId, p_serverId);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Forgets every answer kept for failed reads.
	/// </summary>
	public static void ClearCache()
	{
		answersCache.Clear();
	}

	// calls back with the state
	protected void Finish(State p_state)
	{
		if (callback != null)
		{
			callback(p_state);
		}
	}

	/// <summary>
	/// Posts one request. On an answer, p_read gets its rows; a failed read (p_isRead) is answered
	/// from the last good answer to the same form. p_done gets the state.
	/// </summary>
	protected void Send(MessageWebServer.Type p_type, Dictionary<string, string> p_fields, bool p_isRead, Action<string[]> p_read, Action<State> p_done)
	{
		WWWForm l_form = new WWWForm();
		StringBuilder l_key = new StringBuilder(((int)p_type).ToString());
		l_form.AddField("type", ((int)p_type).ToString());
		foreach (KeyValuePair<string, string> l_field in p_fields)
		{
			l_form.AddField(l_field.Key, l_field.Value);
			l_key.Append(LINE_SEPARATOR).Append(l_field.Key).Append('=').Append(l_field.Value);
		}
		string l_cacheKey = l_key.ToString();

		Action<MessageWebServer> l_onSuccess = (l_msg) =>
		{
			State l_state = ReadAnswer(l_msg.result, p_read, State.OK_FROM_SERVER);
			if (p_isRead && l_state == State.OK_FROM_SERVER)
			{
				answersCache[l_cacheKey] = l_msg.result;
			}
			p_done(l_state);
		};
		Action<MessageWebServer> l_onFailure = (l_msg) =>
		{
			string l_cached;
			if (p_isRead && answersCache.TryGetValue(l_cacheKey, out l_cached))
			{
				p_done(ReadAnswer(l_cached, p_read, State.OK_FROM_CACHE));
			}
			else
			{
				p_done(State.NOK_APPLICATION_NOT_CONNECTED);
			}
		};
		MessageDispatcher.Instance.postMessage(CreateMessage(p_type, l_form, l_onSuccess, l_onFailure));
	}

	// gives the rows after DB_ACTIONS_OK to p_read; NOK_FROM_EXCEPTION when that fails
	private static State ReadAnswer(string p_text, Action<string[]> p_read, State p_stateIfRead)
	{
		try
		{
			string l_rows = p_text.Substring(p_text.IndexOf(ANSWER_OK, StringComparison.Ordinal) + ANSWER_OK.Length);
			List<string> l_lines = new List<string>();
			foreach (string l_line in l_rows.Split(LINE_SEPARATOR))
			{
				if (l_line.TrimEnd('\r').Length > 0)
				{
					l_lines.Add(l_line.TrimEnd('\r'));
				}
			}
			p_read(l_lines.ToArray());
			return p_stateIfRead;
		}
		catch (Exception l_exception)
		{
			Debug.LogError("Score server answer unreadable: " + l_exception.Message);
			return State.NOK_FROM_EXCEPTION;
		}
	}

	// the message class of a request type
	private static MessageWebServer CreateMessage(MessageWebServer.Type p_type, WWWForm p_form, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure)
	{
		switch (p_type)
		{
			case MessageWebServer.Type.TYPE_CREATE_PLAYER:
				return new MessageWebServer_CREATE_PLAYER(p_form, p_onSuccess, p_onFailure);
			case MessageWebServer.Type.TYPE_ADD_A_GAME_STATISTICS:
				return new MessageWebServer_ADD_A_GAME_STATISTICS(p_form, p_onSuccess, p_onFailure);
			case MessageWebServer.Type.TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT:
				return new MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(p_form, p_onSuccess, p_onFailure);
			case MessageWebServer.Type.TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL:
				return new MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(p_form, p_onSuccess, p_onFailure);
			case MessageWebServer.Type.TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME:
				return new MessageWebServer_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(p_form, p_onSuccess, p_onFailure);
		}
		throw new ArgumentException("No score request of type " + p_type);
	}
}
