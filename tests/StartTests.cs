/*
 * Plays the example scene end to end through Program.Execute commands (click, pick, tile, escape).
 * It then checks which panels are active, the label texts, the grid and the stored data. Each test
 * opens a TestWorld, starts the scene and keeps it in the scene field for the helpers.
 * TestWorld.Run and RunUntil advance frames so fades, deals and server answers can finish. Grid is
 * read afresh each time because a new deal replaces the MahjongGrid instance, which is how
 * AwaitNewDeal spots a deal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>
/// The game as a player drives it through the example's scene: the start, the toolbar, the win
/// dialog and its buttons, the layout and theme dialogs, message boxes and notices.
/// </summary>
public class StartTests
{
	/// <summary>
	/// Set by each test from TestWorld.Start; Do and Text read it.
	/// </summary>
	private Scene scene;

	private void Do(string p_command)
	{
		Program.Execute(scene, p_command);
	}

	private static bool Shown(GameObject p_go)
	{
		// Uses activeInHierarchy, so a control inside a hidden panel counts as not shown.
		return p_go.activeInHierarchy;
	}

	private string Text(string p_name)
	{
		return scene.Find(p_name).GetComponent<UILabel>().text;
	}

	private static MahjongGrid Grid
	{
		get { return MahjongManager.Instance.mahjongGrid; }
	}

	// lets the panel fades end
	private static void Settle()
	{
		TestWorld.Run(0.5f);
	}

	private void PlayPair()
	{
		// The advice button marks a playable pair and the tile command plays it, removing two
		// tiles; the short run lets the move finish.
		Do("click ButtonAdvice");
		Do("tile advice");
		TestWorld.Run(0.3f);
	}

	private void PlayToWin()
	{
		// Capped at 100 pairs, so a stuck board fails the assert below instead of looping forever.
		for (int l_i = 0; l_i < 100 && !Shown(scene.winPanel); l_i++)
		{
			PlayPair();
		}
		Assert.True(Shown(scene.winPanel), "never won");
	}

	// a deal other than p_old, whole and unplayed
	private static void AwaitNewDeal(MahjongGrid p_old)
	{
		// A new deal is a new MahjongGrid instance, and every one of its tiles must still be
		// resting, so no move has been played on it.
		Assert.True(TestWorld.RunUntil(() => Grid != p_old), "no new deal");
		Assert.Equal(Grid.getCountOfTiles(), Grid.commandGetCountOfRestingTiles());
	}

	private static string Faces()
	{
		// One type/value pair per tile in index order, so equal strings mean the same faces in the
		// same places.
		return string.Join(",", Enumerable.Range(0, Grid.getCountOfTiles()).Select(l_i => Grid.getTypeOfTileAt(l_i) + "/" + Grid.getValueOfTileAt(l_i)));
	}

	[Fact]
	public void StartLoadsThemeDealsLastLayoutAndShowsScorePanel()
	{
		using (TestWorld l_world = new TestWorld())
		{
			// the name is looked up first; the index only stands in for an unknown name
			UserPreferences.SetLastLayoutPlayed(0, "Song tchi ouen", string.Empty);
			scene = l_world.Start();
			Settle();
			Assert.True(ThemeManager.Instance.isThemeLoaded);
			Assert.Equal("asian", ThemeManager.Instance.GetThemeName());
			// The stored name matched layout index 2, not the given index 0.
			// ThemeBundleBuilder.Layout counts from one, so Layout(3) is that layout, and its line
			// count equals the tile count.
			Assert.Equal(2, UserPreferences.GetLastLayoutPlayedIndex());
			Assert.Equal(ThemeBundleBuilder.Layout(3).Split('\n').Length, Grid.getCountOfTiles());
			Assert.False(Shown(scene.themeLoadingPanel));
			// No dialog is left open once the start has settled.
			Assert.Equal(0, scene.toolbar.GetClosingStackSize());
			Assert.True(Shown(scene.scoreAndTimePanel));
			Assert.Equal(1f, scene.scoreAndTimePanel.GetComponent<UIPanel>().alpha);
			Assert.Equal("Score: 0", Text("ScoreLabel"));
			// Only the prefix is fixed, since some time may already have passed.
			Assert.StartsWith("Time: 0:0", Text("TimeLabel"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void NewGameAsksFirstAndReplayKeepsTheDeal()
	{
		using (TestWorld l_world = new TestWorld())
		{
			scene = l_world.Start();
			PlayPair();
			MahjongGrid l_grid = Grid;
			Do("click ButtonNewGame");
			Assert.True(Shown(scene.messageBoxPanel));
			Assert.Equal("Question", Text("MessageBoxTitle"));
			Assert.Equal("Start a new game?", Text("MessageBoxBody"));
			Assert.True(Shown(scene.Find("MessageBoxYes")) && Shown(scene.Find("MessageBoxNo")));
			Assert.False(Shown(scene.Find("MessageBoxOk")) || Shown(scene.Find("MessageBoxCancel")));
			Do("click MessageBoxNo");
			Settle();
			Assert.False(Shown(scene.messageBoxPanel));
			Assert.Same(l_grid, Grid);
			// Answering No keeps the same grid, with the one played pair still removed.
			Assert.Equal(l_grid.getCountOfTiles() - 2, Grid.commandGetCountOfRestingTiles());

			Do("click ButtonNewGame");
			Do("click MessageBoxYes");
			AwaitNewDeal(l_grid);
			// Yes deals afresh with a new seed and resets the score.
			Assert.NotEqual(l_grid.getSeed(), Grid.getSeed());
			Assert.Equal("Score: 0", Text("ScoreLabel"));

			l_grid = Grid;
			string l_faces = Faces();
			PlayPair();
			Do("click ButtonReplay");
			Assert.Equal("Replay this same deal?", Text("MessageBoxBody"));
			Do("click MessageBoxYes");
			// Replay deals a new grid from the old seed, which gives the same faces in the same
			// order.
			AwaitNewDeal(l_grid);
			Assert.Equal(l_grid.getSeed(), Grid.getSeed());
			Assert.Equal(l_faces, Faces());
			Assert.Equal(0, scene.toolbar.GetClosingStackSize());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void EscapeOpensQuitDialogOnlyWhenNoDialogIsOpenAndSoundSliderShowsPercent()
	{
		using (TestWorld l_world = new TestWorld())
		{
			scene = l_world.Start();
			Do("click ButtonSound");
			Assert.True(Shown(scene.soundPanel));
			Do("pick SoundSlider 0.256");
			// 0.256 shows as 25% rather than 26%, so the percent is truncated, not rounded.
			Assert.Equal("25%", Text("SoundValue"));
			// With the sound dialog open, escape does not open the quit dialog, and the stack
			// still holds only that dialog.
			Do("escape");
			Settle();
			Assert.False(Shown(scene.quitGamePanel));
			Assert.Equal(1, scene.toolbar.GetClosingStackSize());
			Do("click SoundClose");
			Settle();
			Assert.False(Shown(scene.soundPanel));
			// With no dialog open, two escapes leave the quit dialog shown as the only entry on
			// the closing stack.
			Do("escape");
			Do("escape");
			Settle();
			Assert.True(Shown(scene.quitGamePanel));
			Assert.Equal(1, scene.toolbar.GetClosingStackSize());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void WinShowsFinalScoreWithTimeBonusStoresItAndShowsServerRank()
	{
		using (TestWorld l_world = new TestWorld())
		{
			scene = l_world.Start();
			PlayToWin();
			int l_base = MahjongManager.Instance.GetCurrentScore();
			int l_time = (int)MahjongManager.Instance.GetCurrentTime();
			// Time bonus = base × 3 × (1000 − seconds) / 1000, truncated. For example, base 1000
			// after 200 s gives 1000 × 3 × 800 / 1000 = 2400, for a total of 3400. The bonus is
			// positive only under 1000 s.
			int l_bonus = (int)(l_base * 3f * (1000f - l_time) / 1000f);
			Assert.True(l_bonus > 0);
			Assert.Equal("Layout Turtle won! Score " + GlobalUtils.ConvertScore(l_base) + ", time bonus " + GlobalUtils.ConvertScore(l_bonus)
				+ ", total " + GlobalUtils.ConvertScore(l_base + l_bonus) + ".", Text("WinRecap"));

			string l_player = UserPreferences.GetCurrentPlayerID();
			// The player's statistics entry holds exactly one line: the won game, with the total
			// score, the time and the grid seed.
			StatisticEntry l_stored = StatisticEntry.CreateFromString(PlayerPrefs.GetString(GlobalUtils.GetPlayerStatisticsRegistryEntry(l_player)).Split('\n').Single());
			Assert.Equal(StatisticEntry.State.STATE_WON, l_stored.GetState());
			Assert.Equal(new object[] { "asian", "Turtle", l_base + l_bonus, l_time, Grid.getSeed() },
				new object[] { l_stored.GetThemeName(), l_stored.GetLayoutName(), l_stored.GetScore(), l_stored.GetTime(), l_stored.GetRandom() });
			// The preferences are also written to prefs.txt in the data path.
			Assert.Contains("statistics." + l_player, File.ReadAllText(Path.Combine(l_world.dataPath, "prefs.txt")));

			// the player is created on the server, then the game posted and ranked
			Assert.True(TestWorld.RunUntil(() => Text("WinRankScore") == "1"), "no rank: " + Text("WinRankScore"));
			Assert.Equal(1, l_world.server.Scores.GamesCount);
			// The server knows a single player, and that player's id is the one stored for the
			// local player.
			Assert.Equal(l_world.server.Scores.Players.Keys.Single(), WebServerStatsUsingPlayer.GetServerId(l_player));
			Assert.Equal("1", Text("WinRankTime"));
			Assert.Equal(GlobalUtils.ConvertScore(l_base + l_bonus), Text("WinPlayerScore"));
			Assert.Equal(Text("WinPlayerScore"), Text("WinWorldwideScore"));
			// The post succeeded, so no game was kept in the offline file.
			Assert.False(File.Exists(GlobalUtils.GetStatisticsToSendLatterOnPath()));
			Assert.Equal(GlobalUtils.ConvertToMinutesSeconds(l_time), Text("WinPlayerTime"));
			Assert.True(TestWorld.RunUntil(() => Text("BottomLabel") == "Scores received from the server."));
			// Exactly one of the two link buttons is shown.
			Assert.True(Shown(scene.Find("WinWebsite")) ^ Shown(scene.Find("WinFacebook")));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void WinDialogButtons()
	{
		using (TestWorld l_world = new TestWorld())
		{
			scene = l_world.Start();
			PlayToWin();
			Assert.True(TestWorld.RunUntil(() => Text("WinRankScore") == "1"));
			string l_final = Text("WinPlayerScore");
			// Whichever link is shown opens a URL, which is seen only as console output.
			Assert.Contains("OpenURL: http", TestWorld.CaptureConsole(() => Do("click " + (Shown(scene.Find("WinWebsite")) ? "WinWebsite" : "WinFacebook"))));
			// no store to rate on this platform
			Assert.DoesNotContain("OpenURL", TestWorld.CaptureConsole(() => Do("click WinRate")));
			Do("click WinRestoreLicence");
			// Restoring purchases fails here, so the player stays unregistered and the restore
			// button stays shown.
			Assert.StartsWith("RestorePurchases FAIL", Text("BottomLabel"));
			Assert.False(UserPreferences.IsRegistered());
			Assert.False(Shown(scene.Find("WinThanks")));
			Assert.True(Shown(scene.Find("WinRestoreLicence")));

			MahjongGrid l_grid = Grid;
			Do("click WinPlaySame");
			AwaitNewDeal(l_grid);
			Settle();
			Assert.False(Shown(scene.winPanel));
			// Play same restarts layout index 0, where the first game was won, and the score label
			// then shows the earlier final score in parentheses.
			Assert.Equal(0, UserPreferences.GetLastLayoutPlayedIndex());
			Assert.Equal("Score: 0/(" + l_final + ")", Text("ScoreLabel"));

			PlayToWin();
			l_grid = Grid;
			Do("click WinPlayNext");
			AwaitNewDeal(l_grid);
			// Play next moves on to index 1 and stores its name; Layout(2) is that layout.
			Assert.Equal(1, UserPreferences.GetLastLayoutPlayedIndex());
			Assert.Equal(ThemeManager.Instance.GetThemeLayoutName(1), UserPreferences.GetLastLayoutPlayedName());
			Assert.Equal(ThemeBundleBuilder.Layout(2).Split('\n').Length, Grid.getCountOfTiles());

			PlayToWin();
			Do("click WinChangeTheme");
			Settle();
			Assert.False(Shown(scene.winPanel));
			// Change theme swaps the win dialog for the theme dialog with its combo boxes.
			Assert.True(Shown(scene.changeThemePanel) && Shown(scene.changeThemePanelCombos));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void LayoutDialogAfterWinShowsRankCannotBeClosedAndStartsALayout()
	{
		using (TestWorld l_world = new TestWorld())
		{
			// the first win, the dialog never opened
			scene = l_world.Start();
			PlayToWin();
			Assert.True(TestWorld.RunUntil(() => Text("WinRankScore") == "1"));
			string l_final = Text("WinPlayerScore");
			Do("click WinSelectLayout");
			Settle();
			Assert.False(Shown(scene.winPanel));
			Assert.True(Shown(scene.changeLayoutPanel));
			// Opened from the win dialog, the layout dialog has no close button, and escape leaves
			// it open until a layout is chosen.
			Assert.False(Shown(scene.Find("LayoutClose")));
			// Slot 01 is the layout just won, with rank 1 and the final score; slot 02 was never
			// played. Medal 0 is one tenth full because one of its ten layouts was won.
			Assert.True(TestWorld.RunUntil(() => Text("LayoutTitle01") == "Score rank: 1"), "no rank: " + Text("LayoutTitle01"));
			Assert.Equal("Best score: " + l_final, Text("LayoutPerformance01"));
			Assert.Equal("Score rank: -", Text("LayoutTitle02"));
			Assert.Equal(0.1f, scene.dialogLayout2.medals[0].fillAmount, 3);
			Do("escape");
			Settle();
			Assert.True(Shown(scene.changeLayoutPanel));

			MahjongGrid l_grid = Grid;
			// Slot 03 is index 2; choosing it closes the dialog and empties the closing stack.
			Do("click LayoutSlot03");
			AwaitNewDeal(l_grid);
			Settle();
			Assert.Equal(2, UserPreferences.GetLastLayoutPlayedIndex());
			Assert.False(Shown(scene.changeLayoutPanel));
			Assert.Equal(0, scene.toolbar.GetClosingStackSize());
			// Opened from the toolbar, the same dialog can be closed.
			Do("click ButtonLayout");
			Assert.True(Shown(scene.Find("LayoutClose")));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	// the current player has won the first ten asian layouts, scores 1000 + index, times 100 + index
	private static void WinTenAsianLayouts(StatisticEntry.Difficulty p_difficulty)
	{
		// Entries go through StatisticsManager the way a finished game's would, without any play.
		for (int l_i = 0; l_i < 10; l_i++)
		{
			StatisticEntry l_entry = new StatisticEntry();
			l_entry.SetMode(StatisticEntry.Mode.MODE_SINGLE_PLAYER);
			l_entry.SetDifficulty(p_difficulty);
			l_entry.SetThemeName("asian");
			l_entry.SetLayoutName(ThemeManager.Instance.GetThemeLayoutName(l_i));
			l_entry.SetState(StatisticEntry.State.STATE_WON);
			l_entry.SetScore(1000 + l_i);
			l_entry.SetTime(100 + l_i);
			StatisticsManager.Instance.AddPlayerStatisticEntry(UserPreferences.GetCurrentPlayerID(), l_entry);
		}
	}

	[Fact]
	public void LayoutDialogMedalPagesAndScoreTimeToggle()
	{
		using (TestWorld l_world = new TestWorld())
		{
			scene = l_world.Start();
			// the player has won the ten layouts of the first page earlier
			string l_player = UserPreferences.GetCurrentPlayerID();
			WinTenAsianLayouts(StatisticEntry.Difficulty.DIFFICULTY_NORMAL);
			// Written out before the reset so the restarted game reads them.
			StatisticsManager.Instance.WritePlayerStatistics(l_player, null);
			// the game starts again, its dialogs awake with these statistics
			EngineLoop.Reset();
			scene = l_world.Start();

			Do("click ButtonLayout");
			// Slot 02 is index 1, with score 1001 shown as 1.001; the wait is longer so the dialog
			// has time to fill.
			Assert.True(TestWorld.RunUntil(() => Text("LayoutPerformance02") == "Best score: 1.001", 5), Text("LayoutPerformance02") + "|" + Text("LayoutTitle02"));
			Assert.True(Shown(scene.Find("LayoutClose")));
			Assert.Equal("Score rank: -", Text("LayoutTitle02"));
			Assert.Equal("layout10", scene.dialogLayout2.layouts[9].spriteName);
			UISprite[] l_medals = scene.dialogLayout2.medals;
			// The first medal is full because all ten of its layouts were won, and the third is
			// empty.
			Assert.Equal(new float[] { 1f, 0.06f, 0f }, new float[] { l_medals[0].fillAmount, l_medals[1].fillAmount, l_medals[2].fillAmount });

			Do("click LayoutScoreTime");
			// After the toggle, index 1's time of 101 s shows as 1:41, and the choice is stored in
			// the preferences.
			Assert.Equal("Best time: 1:41", Text("LayoutPerformance02"));
			Assert.Equal("Time rank: -", Text("LayoutTitle02"));
			Assert.False(UserPreferences.GetDialogChangeLayoutShowsScore());

			Do("click LayoutMedal3");
			// The third medal leaves the page unchanged, so slot one still shows layout1.
			Assert.Equal("layout1", scene.dialogLayout2.layouts[0].spriteName);
			Do("click LayoutMedal2");
			// The second medal brings layouts 11 onward; none of them was won, so the titles show
			// no rank and the performance is empty.
			Assert.True(TestWorld.RunUntil(() => scene.dialogLayout2.layouts[0].spriteName == "layout11"));
			Assert.True(TestWorld.RunUntil(() => Text("LayoutTitle02") == "Time rank: -"));
			Assert.True(string.IsNullOrEmpty(Text("LayoutPerformance02")));

			MahjongGrid l_grid = Grid;
			// Slot 04 on the second page is index 10 + 3 = 13, whose tile count matches
			// Layout(14).
			Do("click LayoutSlot04");
			AwaitNewDeal(l_grid);
			Assert.Equal(13, UserPreferences.GetLastLayoutPlayedIndex());
			Assert.Equal(ThemeBundleBuilder.Layout(14).Split('\n').Length, Grid.getCountOfTiles());
			Settle();
			Assert.Equal(0, scene.toolbar.GetClosingStackSize());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void ThemeDialogSwitchesLanguagePlayerDifficultyThenLoadsAnotherTheme()
	{
		using (TestWorld l_world = new TestWorld())
		{
			// Localization.language is static and other tests expect English texts, so it is reset
			// even when an assert fails.
			try
			{
				scene = l_world.Start();
				// the player plays novice and has won ten asian layouts there
				UserPreferences.SetCurrentDifficulty(StatisticEntry.Difficulty.DIFFICULTY_NOVICE);
				WinTenAsianLayouts(StatisticEntry.Difficulty.DIFFICULTY_NOVICE);
				// opened for the first time, it shows the player's medals and closes on the game in progress
				MahjongGrid l_board = Grid;
				Do("click ButtonTheme");
				// The first medal, with all ten novice layouts won, is fully opaque; the second is
				// dimmed to 0.2.
				Assert.True(TestWorld.RunUntil(() => scene.dialogTheme.medals[1].alpha == 0.2f), "medals not drawn");
				Assert.Equal(1f, scene.dialogTheme.medals[0].alpha);
				Assert.True(Shown(scene.Find("ThemeClose")));
				Do("escape");
				Settle();
				Assert.False(Shown(scene.changeThemePanel));
				// Closing on the game in progress keeps the same grid.
				Assert.Same(l_board, Grid);
				Do("click ButtonTheme");
				Assert.True(Shown(scene.changeThemePanel) && Shown(scene.changeThemePanelCombos));
				Assert.Equal(Localization.knownLanguages, scene.popupLanguage.items);
				Assert.Equal("English", scene.popupLanguage.value);
				// Picking French switches Localization and the difficulty names at once.
				Do("pick PopupLanguage French");
				Assert.Equal("French", Localization.language);
				Assert.Equal(new string[] { "Débutant", "Normal", "Expert" }, scene.popupDifficulty.items);
				Do("pick PopupDifficulty Expert");
				Assert.Equal(StatisticEntry.Difficulty.DIFFICULTY_EXPERT, UserPreferences.GetCurrentDifficulty());
				// The player popup takes a player identifier and makes it current.
				Do("pick PopupPlayer " + UserPreferences.IDENTIFIER_PLAYER_1);
				Assert.Equal(UserPreferences.IDENTIFIER_PLAYER_1, UserPreferences.GetCurrentPlayerID());

				Do("click ThemeHalloween");
				// Picking a theme loads it and opens the layout dialog on top, leaving two dialogs
				// on the stack.
				Assert.True(TestWorld.RunUntil(() => Shown(scene.changeLayoutPanel)), "no layout dialog");
				Assert.Equal("halloween", UserPreferences.GetCurrentTheme());
				Assert.Equal("halloween", ThemeManager.Instance.GetThemeName());
				// the theme dialog stays below the layout dialog
				Assert.Equal(2, scene.toolbar.GetClosingStackSize());
				MahjongGrid l_grid = Grid;
				Do("click LayoutSlot01");
				AwaitNewDeal(l_grid);
				Settle();
				Assert.Equal(0, scene.toolbar.GetClosingStackSize());
				Assert.False(Shown(scene.changeThemePanel));
				// The score label now uses the French text, with a space before the colon.
				Assert.Equal("Score : 0", Text("ScoreLabel"));
				Assert.Empty(EngineLoop.Exceptions);
			}
			finally
			{
				Localization.language = "English";
			}
		}
	}

	[Fact]
	public void ThemeThatFailsToLoadBringsBackThePreviousOneInTheThemeDialog()
	{
		using (TestWorld l_world = new TestWorld())
		{
			scene = l_world.Start();
			Do("click ButtonTheme");
			// the new theme's bundle cannot be fetched; the previous one can again
			IWebProxy l_proxy = HttpClient.DefaultProxy;
			HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
			Do("click ThemeHalloween");
			Assert.True(TestWorld.RunUntil(() => Shown(scene.messageBoxPanel)), "no alert");
			HttpClient.DefaultProxy = l_proxy;
			Do("click MessageBoxOk");
			// After OK the previous theme reloads, and the theme dialog stays open alone on the
			// stack, with no layout dialog.
			Assert.True(TestWorld.RunUntil(() => ThemeManager.Instance.isThemeLoaded), "previous theme not back");
			Settle();
			Assert.Equal("asian", ThemeManager.Instance.GetThemeName());
			Assert.True(Shown(scene.changeThemePanel));
			Assert.False(Shown(scene.changeLayoutPanel));
			Assert.Equal(1, scene.toolbar.GetClosingStackSize());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void MessageBoxAnswersItsCallbackAndRevealsTheDialogBelow()
	{
		using (TestWorld l_world = new TestWorld())
		{
			scene = l_world.Start();
			List<bool> l_answers = new List<bool>();
			Do("click ButtonSound");
			// The body is the localized text of the key, with its {0} left unformatted; the title
			// follows the box type, and an info box offers OK only.
			scene.toolbar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_INFO, "scoretime.score", l_answers.Add);
			Assert.Equal("Information", Text("MessageBoxTitle"));
			Assert.Equal("Score: {0}", Text("MessageBoxBody"));
			Assert.False(Shown(scene.Find("MessageBoxYes")) || Shown(scene.Find("MessageBoxCancel")));
			Do("click MessageBoxOk");
			Settle();
			// OK answers true, and the sound dialog below is shown again.
			Assert.Equal(new bool[] { true }, l_answers);
			Assert.False(Shown(scene.messageBoxPanel));
			Assert.True(Shown(scene.soundPanel));

			scene.toolbar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_IN_PROGRESS, "scoretime.score", l_answers.Add);
			Assert.Equal("In progress...", Text("MessageBoxTitle"));
			Assert.False(Shown(scene.Find("MessageBoxOk")));
			// An in-progress box offers Cancel instead, which answers false.
			Do("click MessageBoxCancel");
			Settle();
			Assert.Equal(new bool[] { true, false }, l_answers);

			// hiding the box leaves a dialog that is not the box alone
			scene.toolbar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_ALERT, "scoretime.score", l_answers.Add);
			Assert.Equal("Alert", Text("MessageBoxTitle"));
			// Hiding calls nothing back, and the second hide does not close the sound dialog.
			scene.toolbar.HideMessageBox();
			scene.toolbar.HideMessageBox();
			Settle();
			Assert.False(Shown(scene.messageBoxPanel));
			Assert.True(Shown(scene.soundPanel));
			Assert.Equal(2, l_answers.Count);

			// an answer that opens another box leaves that box its own callback
			Action<bool> l_followUp = p_yes => scene.toolbar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_INFO, "scoretime.score", l_answers.Add);
			// The question's callback only opens an info box. Each round adds true from that box's
			// OK, whether the question got Yes or No, giving true, false, true, true.
			scene.toolbar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_QUESTION, "scoretime.score", l_followUp);
			Do("click MessageBoxYes");
			Do("click MessageBoxOk");
			scene.toolbar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_QUESTION, "scoretime.score", l_followUp);
			Do("click MessageBoxNo");
			Do("click MessageBoxOk");
			Settle();
			Assert.Equal(new bool[] { true, false, true, true }, l_answers);
			Assert.True(Shown(scene.soundPanel));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void BottomLineShowsNewestNoticeThenOlderOnesUntilTheyExpire()
	{
		using (TestWorld l_world = new TestWorld())
		{
			scene = l_world.Start();
			// A notice counts as gone once the line is hidden or shows another text.
			Func<string, bool> l_gone = p_text => !Shown(scene.bottomInformationLine) || Text("BottomLabel") != p_text;
			// First waits out the notices left from the start.
			Assert.True(TestWorld.RunUntil(() => !Shown(scene.bottomInformationLine)));
			// The newer notice shows first, with its key translated. The older one returns when
			// the newer ends about two seconds in, and it is gone by about 4.2 seconds, so its
			// four seconds run from when it was posted.
			scene.toolbar.ShowBottomInformation(null, "older notice", 4f, true);
			scene.toolbar.ShowBottomInformation(null, "bottomLine.needAScoreToGetStatistics", 2f);
			TestWorld.Run(0.2f);
			Assert.True(Shown(scene.bottomInformationLine));
			Assert.Equal("Win a game to get statistics.", Text("BottomLabel"));
			TestWorld.Run(2f);
			Assert.Equal("older notice", Text("BottomLabel"));
			TestWorld.Run(2f);
			Assert.True(l_gone("older notice"));

			// A notice tied to the win panel ends when hidden for that panel, well before its ten
			// seconds.
			scene.toolbar.ShowBottomInformation(scene.winPanel, "notice of the win dialog", 10f, true);
			TestWorld.Run(0.2f);
			Assert.Equal("notice of the win dialog", Text("BottomLabel"));
			scene.toolbar.HideBottomInformation(scene.winPanel);
			Settle();
			Assert.True(l_gone("notice of the win dialog"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
