using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Sends, one after the other, the games kept in the offline file (lines "playerId;entry" that
/// DialogWin writes when a post fails), removes the sent lines from the file, then calls back.
/// Starts at construction; stops at the first game the server does not take.
/// </summary>
public class WebServerStatsUPLOAD_UNPOSTED_STATISTICS : WebServerStatsUsingPlayer
{
	// true while the offline file holds games not sent yet
	public static bool hasUnpostedData;

	private bool isRunning;
	private List<string> lines;
	private int readCount;
	private int current;

	public WebServerStatsUPLOAD_UNPOSTED_STATISTICS(Action<State> p_callback)
		: base(null, p_callback)
	{
		DoUpdate();
	}

	public override void DoUpdate()
	{
		if (isRunning)
		{
			return;
		}
		isRunning = true;
		try
		{
			lines = ReadLines();
		}
		catch (Exception l_exception)
		{
			Debug.LogError("Offline statistics unreadable: " + l_exception.Message);
			isRunning = false;
			Finish(State.NOK_FROM_EXCEPTION);
			return;
		}
		readCount = lines.Count;
		current = 0;
		SendNext();
	}

	// sends the next readable line, or ends when none is left
	private void SendNext()
	{
		while (current < lines.Count)
		{
			string l_line = lines[current];
			int l_separator = l_line.IndexOf(GlobalUtils.INNER_STRING_SEPARATOR);
			StatisticEntry l_entry = l_separator > 0 ? StatisticEntry.CreateFromString(l_line.Substring(l_separator + GlobalUtils.INNER_STRING_SEPARATOR.ToString().Length)) : null;
			if (l_entry != null)
			{
				MessageDispatcher.Instance.postMessage(MessageSendingOfflineScoreToServer.Create(readCount, readCount - lines.Count + current + 1));
				new WebServerStatsADD_A_GAME_STATISTICS(l_entry, l_line.Substring(0, l_separator), OnLineSent).DoUpdate();
				return;
			}
			Debug.LogError("Offline statistic line unreadable, kept: " + l_line);
			current++;
		}
		End(State.OK_FROM_SERVER);
	}

	private void OnLineSent(State p_state)
	{
		if (p_state == State.OK_FROM_SERVER)
		{
			lines.RemoveAt(current);
			SendNext();
		}
		else
		{
			End(p_state);
		}
	}

	// writes back the lines not sent (and any appended meanwhile), then calls back
	private void End(State p_state)
	{
		try
		{
			List<string> l_remaining = new List<string>(lines);
			List<string> l_now = ReadLines();
			// lines appended while sending follow the ones read at the start
			for (int l_index = readCount; l_index < l_now.Count; l_index++)
			{
				l_remaining.Add(l_now[l_index]);
			}
			string l_path = GlobalUtils.GetStatisticsToSendLatterOnPath();
			if (l_remaining.Count > 0)
			{
				File.WriteAllLines(l_path, l_remaining);
			}
			else if (File.Exists(l_path))
			{
				File.Delete(l_path);
			}
			hasUnpostedData = l_remaining.Count > 0;
		}
		catch (Exception l_exception)
		{
			Debug.LogError("Offline statistics not rewritten: " + l_exception.Message);
			p_state = State.NOK_FROM_EXCEPTION;
		}
		isRunning = false;
		Finish(p_state);
	}

	// non-empty lines of the offline file
	private static List<string> ReadLines()
	{
		List<string> l_lines = new List<string>();
		string l_path = GlobalUtils.GetStatisticsToSendLatterOnPath();
		if (File.Exists(l_path))
		{
			foreach (string l_line in File.ReadAllLines(l_path))
			{
				if (l_line.Trim().Length > 0)
				{
					l_lines.Add(l_line.Trim());
				}
			}
		}
		return l_lines;
	}
}
