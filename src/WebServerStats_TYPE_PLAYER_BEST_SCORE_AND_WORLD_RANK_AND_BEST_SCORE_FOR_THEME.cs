using System;
using System.Collections.Generic;

/// <summary>
/// Reads from the score server, for each of the six themes, the player's best score, the player's
/// world rank by it and the world best score (readTask.dataRead).
/// </summary>
public class WebServerStats_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME : WebServerStatsUsingPlayer
{
	private StatisticEntry.Difficulty difficulty;
	public WebServerStatsReadTask<ServerResultBestAndScoreAndRankForTheme> readTask = new WebServerStatsReadTask<ServerResultBestAndScoreAndRankForTheme>();

	public WebServerStats_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(StatisticEntry.Difficulty p_difficulty, string p_playerId, Action<State> p_callback)
		: base(p_playerId, p_callback)
	{
		difficulty = p_difficulty;
	}

	public override void DoUpdate()
	{
		Dictionary<string, string> l_fields = CreatePlayerFields();
		if (l_fields == null)
		{
			return;
		}
		l_fields.Add("difficulty", difficulty.ToString());
		l_fields.Add("themes", string.Join(LINE_SEPARATOR.ToString(), GlobalUtils.THEME_IDENTIFIERS));
		Send(MessageWebServer.Type.TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME, l_fields, true,
			(p_rows) => { readTask = WebServerStatsReadTask<ServerResultBestAndScoreAndRankForTheme>.CreateFromRows(p_rows, ServerResultBestAndScoreAndRankForTheme.CreateFromString); }, Finish);
	}
}
