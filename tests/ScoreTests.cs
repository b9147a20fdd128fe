/*
 * Runs the score requests against the score server held by TestWorld. Each test builds a request,
 * starts it with DoUpdate, then runs frames until its callback fires. Done is the callback given
 * to every WebServerStats request built here: it records the final state and counts calls, and
 * Await resets that count before each start. Values flattens a layout row into the order the
 * expected arrays use. OnMessage collects upload progress once the last test attaches this
 * instance as an observer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using State = WebServerStatsUsingPlayer.State;

/// <summary>
/// The score client (WebServerStats… requests sent by GlobalWebServerBehaviour on the frame loop)
/// against the stand-in score server, as the dialogs use it.
/// </summary>
public class ScoreTests : IMessageObserver
{
	/// <summary>
	/// Every post and read here uses this difficulty, so reads see what posts stored.
	/// </summary>
	private const StatisticEntry.Difficulty NORMAL = StatisticEntry.Difficulty.DIFFICULTY_NORMAL;

	private State lastState = State.CONSTRUCTED;
	/// <summary>
	/// Callbacks since Await last reset it; xUnit builds a new instance for each test, so it also
	/// starts at zero in each test.
	/// </summary>
	private int calls;
	/// <summary>
	/// Upload progress as "current/total" strings, in arrival order.
	/// </summary>
	private List<string> progress = new List<string>();

	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		// The observer is attached only for MessageSendingOfflineScoreToServer, so the cast holds;
		// a message of any other type would throw here.
		MessageSendingOfflineScoreToServer l_msg = (MessageSendingOfflineScoreToServer)p_msg;
		progress.Add(l_msg.current + "/" + l_msg.total);
	}

	private void Done(State p_state)
	{
		lastState = p_state;
		calls++;
	}

	// starts the request as the dialogs do and runs frames until it calls back
	private State Await(WebServerStatsUsingPlayer p_request)
	{
		// Reset before starting so a callback left from an earlier request cannot satisfy the
		// wait; RunUntil returns false if the condition never holds within its time.
		calls = 0;
		p_request.DoUpdate();
		Assert.True(TestWorld.RunUntil(() => calls > 0), "no callback");
		return lastState;
	}

	private WebServerStatsADD_A_GAME_STATISTICS Post(string p_player, string p_layout, int p_score, int p_time)
	{
		// The entry carries normal difficulty, the current theme and the given layout, score and
		// time; the posting player goes to the request beside it.
		StatisticEntry l_entry = new StatisticEntry();
		l_entry.SetDifficulty(NORMAL);
		l_entry.SetThemeName(UserPreferences.GetCurrentTheme());
		l_entry.SetLayoutName(p_layout);
		l_entry.SetScore(p_score);
		l_entry.SetTime(p_time);
		return new WebServerStatsADD_A_GAME_STATISTICS(l_entry, p_player, Done);
	}

	private WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT Read(string p_player, string p_layout)
	{
		// Same difficulty and current theme as Post, so the read sees the games Post stored.
		return new WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(NORMAL, UserPreferences.GetCurrentTheme(), p_layout, p_player, Done);
	}

	private static int[] Values(ServerResultBestAndRankForScoreAndTimeForLayout p_row)
	{
		// The score triple comes first, then the time triple, the order every expected array in
		// this class follows; -1 in all six fields marks a layout with no game.
		return new int[] { p_row.playerScore, p_row.bestScore, p_row.rankScore, p_row.playerTime, p_row.bestTime, p_row.rankTime };
	}

	[Fact]
	public void LayoutReadGivesEachPlayersBestAndRankOnceCreated()
	{
		using (TestWorld l_world = new TestWorld())
		{
			l_world.Start();
			string l_layout = ThemeManager.Instance.GetThemeLayoutName(0);
			// Before any post the player has no server id, so the read ends
			// NOK_PLAYER_NOT_CREATED.
			Assert.Equal(State.NOK_PLAYER_NOT_CREATED, Await(Read("A", l_layout)));
			Assert.Equal(State.OK_FROM_SERVER, Await(Post("A", l_layout, 500, 100)));
			Assert.Equal(State.OK_FROM_SERVER, Await(Post("B", l_layout, 800, 200)));
			// B's second game scores lower but is faster, so B's best score stays 800 from the
			// first game while its best time becomes 150 from this one.
			Assert.Equal(State.OK_FROM_SERVER, Await(Post("B", l_layout, 300, 150)));
			WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT l_readA = Read("A", l_layout);
			WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT l_readB = Read("B", l_layout);
			Assert.Equal(State.OK_FROM_SERVER, Await(l_readA));
			Assert.Equal(State.OK_FROM_SERVER, Await(l_readB));
			// A has best score 500 against the layout best of 800 (B's), so score rank 2; A's time
			// of 100 is the layout best, so time rank 1. B ranks first with 800, but its best time
			// of 150 trails A's 100, so time rank 2.
			Assert.Equal(new int[] { 500, 800, 2, 100, 100, 1 }, Values(l_readA.readTask));
			Assert.Equal(new int[] { 800, 800, 1, 150, 100, 2 }, Values(l_readB.readTask));
			// B's two posts still make a single player.
			Assert.Equal(2, l_world.server.Scores.Players.Count);
		}
	}

	[Fact]
	public void MedalPageAnswersItsTenLayoutsAndThemeReadItsSixThemes()
	{
		using (TestWorld l_world = new TestWorld())
		{
			l_world.Start();
			string l_theme = UserPreferences.GetCurrentTheme();
			Assert.Equal(State.OK_FROM_SERVER, Await(Post("A", ThemeManager.Instance.GetThemeLayoutName(13), 700, 90)));
			// Medal 1 asks for the second page of ten layouts.
			WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL l_medal =
				new WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(NORMAL, l_theme, 1, "A", Done);
			Assert.Equal(State.OK_FROM_SERVER, Await(l_medal));
			List<ServerResultBestAndRankForScoreAndTimeForLayout> l_rows = l_medal.readTask.dataRead;
			// Rows come back in layout order for indices 10 to 19, so the post on layout 13 lands
			// in row 3.
			Assert.Equal(Enumerable.Range(10, 10).Select(l_i => ThemeManager.Instance.GetThemeLayoutName(l_i)), l_rows.Select(l_r => l_r.answerLayout));
			Assert.Equal(new int[] { 700, 700, 1, 90, 90, 1 }, Values(l_rows[3]));
			// An unplayed layout answers -1 in every field.
			Assert.Equal(new int[] { -1, -1, -1, -1, -1, -1 }, Values(l_rows[4]));

			WebServerStats_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME l_themes =
				new WebServerStats_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(NORMAL, "A", Done);
			Assert.Equal(State.OK_FROM_SERVER, Await(l_themes));
			// One row per theme identifier, in the same order; only the current theme, where the
			// 700 game was posted, holds the player's score, rank 1 and the theme best.
			Assert.Equal(GlobalUtils.THEME_IDENTIFIERS, l_themes.readTask.dataRead.Select(l_r => l_r.answerTheme));
			foreach (ServerResultBestAndScoreAndRankForTheme l_row in l_themes.readTask.dataRead)
			{
				int[] l_expected = l_row.answerTheme == l_theme ? new int[] { 700, 1, 700 } : new int[] { -1, -1, -1 };
				Assert.Equal(l_expected, new int[] { l_row.playerScore, l_row.rankScore, l_row.bestScore });
			}
		}
	}

	[Fact]
	public void ServerDownAnswersFromCacheAfterAGoodAnswerElseNotConnected()
	{
		using (TestWorld l_world = new TestWorld())
		{
			l_world.Start();
			string l_layout = ThemeManager.Instance.GetThemeLayoutName(0);
			Assert.Equal(State.OK_FROM_SERVER, Await(Post("A", l_layout, 500, 100)));
			Assert.Equal(State.OK_FROM_SERVER, Await(Read("A", l_layout)));
			// With the server stopped, a read answered before comes from cache with the same
			// values. A layout never read, and any post by a known or a new player, ends
			// NOK_APPLICATION_NOT_CONNECTED.
			l_world.server.Stop();
			WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT l_cached = Read("A", l_layout);
			Assert.Equal(State.OK_FROM_CACHE, Await(l_cached));
			Assert.Equal(new int[] { 500, 500, 1, 100, 100, 1 }, Values(l_cached.readTask));
			Assert.Equal(State.NOK_APPLICATION_NOT_CONNECTED, Await(Read("A", ThemeManager.Instance.GetThemeLayoutName(1))));
			Assert.Equal(State.NOK_APPLICATION_NOT_CONNECTED, Await(Post("A", l_layout, 600, 90)));
			Assert.Equal(State.NOK_APPLICATION_NOT_CONNECTED, Await(Post("B", l_layout, 600, 90)));
		}
	}

	[Fact]
	public void AnswerWithoutOkFailsAndAnAbortedRequestCallsNothingBack()
	{
		using (TestWorld l_world = new TestWorld())
		{
			l_world.Start();
			List<MessageWebServer> l_succeeded = new List<MessageWebServer>();
			List<MessageWebServer> l_failed = new List<MessageWebServer>();
			WWWForm l_form = new WWWForm();
			// A form carrying only the type field: the server does answer, so
			// isConnectionToTheServerWorked is true, but the answer lacks ANSWER_OK and the
			// failure callback receives the message.
			l_form.AddField("type", ((int)MessageWebServer.Type.TYPE_UPDATE_PLAYER).ToString());
			MessageDispatcher.Instance.postMessage(new MessageWebServer_UPDATE_PLAYER(l_form, l_succeeded.Add, l_failed.Add));
			Assert.True(TestWorld.RunUntil(() => l_failed.Count > 0 || l_succeeded.Count > 0));
			Assert.Empty(l_succeeded);
			Assert.True(l_failed.Single().isConnectionToTheServerWorked);
			Assert.DoesNotContain(WebServerStatsUsingPlayer.ANSWER_OK, l_failed[0].result);

			// Player A has no server id in this world, so the post waits on a create-player
			// request, which the abort cancels. No callback may come within the 2f wait, and a
			// later post still succeeds.
			Post("A", "layout", 500, 100).DoUpdate();
			MessageDispatcher.Instance.postMessage(new MessageWebServerAbort(MessageWebServer.Type.TYPE_CREATE_PLAYER));
			Assert.False(TestWorld.RunUntil(() => calls > 0, 2f), "an aborted request called back");
			Assert.Equal(State.OK_FROM_SERVER, Await(Post("A", "layout", 500, 100)));
		}
	}

	[Fact]
	public void GamesKeptOfflineAreSentThenTheFileEmptied()
	{
		using (TestWorld l_world = new TestWorld())
		{
			Scene l_scene = l_world.Start();
			string l_key = WebServerStatsUsingPlayer.SERVER_ID_KEY_PREFIX + UserPreferences.GetCurrentPlayerID();
			string l_path = GlobalUtils.GetStatisticsToSendLatterOnPath();
			// an id the server does not know: its answer lacks DB_ACTIONS_OK, so the dialog keeps the game
			PlayerPrefs.SetString(l_key, "99");
			// Each win goes through the win dialog, whose post fails and keeps the game in the
			// file; the wait counts non-blank lines until they match the games won so far.
			for (int l_game = 1; l_game <= 2; l_game++)
			{
				MessageDispatcher.Instance.postMessage(MessageMahjongGameIsWon.Create());
				Assert.True(TestWorld.RunUntil(() => File.Exists(l_path) && File.ReadAllLines(l_path).Count(l_s => l_s.Trim().Length > 0) == l_game), "game not kept offline");
			}
			// Nothing reached the server, and the win dialog's rank shows the no-data text.
			Assert.Equal(0, l_world.server.Scores.GamesCount);
			Assert.Equal(GlobalUtils.STRING_NO_DATA_AVAILABLE, l_scene.dialogWin.rankScore.text);
			Assert.True(WebServerStatsUPLOAD_UNPOSTED_STATISTICS.hasUnpostedData);

			// With the unknown id removed, the upload creates the player afresh and sends one
			// progress message per kept game, 1/2 then 2/2.
			PlayerPrefs.DeleteKey(l_key);
			MessageDispatcher.Instance.attachObserver(this, typeof(MessageSendingOfflineScoreToServer));
			calls = 0;
			new WebServerStatsUPLOAD_UNPOSTED_STATISTICS(Done);
			Assert.True(TestWorld.RunUntil(() => calls > 0));
			Assert.Equal(State.OK_FROM_SERVER, lastState);
			Assert.Equal(new string[] { "1/2", "2/2" }, progress);
			Assert.Equal(2, l_world.server.Scores.GamesCount);
			Assert.Single(l_world.server.Scores.Players);
			// Afterwards the file is absent or blank, and the flag is cleared.
			Assert.False(File.Exists(l_path) && File.ReadAllText(l_path).Trim().Length > 0);
			Assert.False(WebServerStatsUPLOAD_UNPOSTED_STATISTICS.hasUnpostedData);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
