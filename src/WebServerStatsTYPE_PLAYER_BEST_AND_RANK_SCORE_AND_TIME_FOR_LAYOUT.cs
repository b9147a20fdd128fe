using System;
using System.Collections.Generic;

/// <summary>
/// Reads from the score server the player's best score and time for a layout, the world best of
/// each and the player's ranks (readTask).
/// </summary>
public class WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT : WebServerStatsUsingPlayer
{
	private StatisticEntry.Difficulty difficulty;
	private string theme;
	private string layout;
	public ServerResultBestAndRankForScoreAndTimeForLayout readTask = new ServerResultBestAndRankForScoreAndTimeForLayout();

	public WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(StatisticEntry.Difficulty p_difficulty, string p_theme, string p_layout, string p_playerId, Action<State> p_callback)
		: base(p_playerId, p_callback)
	{
		difficulty = p_difficulty;
		theme = p_theme;
		layout = p_layout;
	}

	public override void DoUpdate()
	{
		Dictionary<string, string> l_fields = CreatePlayerFields();
		if (l_fields == null)
		{
			return;
		}
		l_fields.Add("theme", theme);
		l_fields.Add("layout", layout);
		l_fields.Add("difficulty", difficulty.ToString());
		Send(MessageWebServer.Type.TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT, l_fields, true,
			(p_rows) => { readTask = ServerResultBestAndRankForScoreAndTimeForLayout.CreateFromString(p_rows[0]); }, Finish);
	}
}
