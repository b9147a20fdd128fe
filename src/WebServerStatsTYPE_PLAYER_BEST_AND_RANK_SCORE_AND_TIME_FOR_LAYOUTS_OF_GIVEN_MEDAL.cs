using System;
using System.Collections.Generic;

/// <summary>
/// Reads from the score server, for the ten layouts of a medal page of the loaded theme, the
/// player's best score and time, the world best of each and the player's ranks (readTask.dataRead).
/// </summary>
public class WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL : WebServerStatsUsingPlayer
{
	public StatisticEntry.Difficulty difficulty;
	public string theme;
	public int layoutsPage;
	public WebServerStatsReadTask<ServerResultBestAndRankForScoreAndTimeForLayout> readTask = new WebServerStatsReadTask<ServerResultBestAndRankForScoreAndTimeForLayout>();

	public WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(StatisticEntry.Difficulty p_difficulty, string p_theme, int p_medal, string p_playerId, Action<State> p_callback)
		: base(p_playerId, p_callback)
	{
		difficulty = p_difficulty;
		theme = p_theme;
		layoutsPage = p_medal;
	}

	public override void DoUpdate()
	{
		Dictionary<string, string> l_fields = CreatePlayerFields();
		if (l_fields == null)
		{
			return;
		}
		// the server is told the names of the page's layouts
		List<string> l_layouts = new List<string>();
		try
		{
			for (int l_index = layoutsPage * GlobalUtils.LAYOUTS_PER_PAGE; l_index < (layoutsPage + 1) * GlobalUtils.LAYOUTS_PER_PAGE; l_index++)
			{
				l_layouts.Add(ThemeManager.Instance.GetThemeLayoutName(l_index));
			}
		}
		catch (Exception l_exception)
		{
			UnityEngine.Debug.Log("No layouts for the medal page (theme not loaded yet): " + l_exception.Message);
			Finish(State.NOK_FROM_EXCEPTION);
			return;
		}
		l_fields.Add("theme", theme);
		l_fields.Add("difficulty", difficulty.ToString());
		l_fields.Add("medal", layoutsPage.ToString());
		l_fields.Add("layouts", string.Join(LINE_SEPARATOR.ToString(), l_layouts));
		Send(MessageWebServer.Type.TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL, l_fields, true,
			(p_rows) => { readTask = WebServerStatsReadTask<ServerResultBestAndRankForScoreAndTimeForLayout>.CreateFromRows(p_rows, ServerResultBestAndRankForScoreAndTimeForLayout.CreateFromString); }, Finish);
	}
}
