/*
 * Checks, as xUnit facts, the statistics line format and how player statistics are stored, read
 * back and queried, the move of an old statistics file into the preferences on start-up, observer
 * detaching, the append-lines task, the purchaser and the curve length. The Statistics helper does
 * every lookup, and the data folder is switched with the PERSISTENT_DATA_PATH environment
 * variable, so a read or write sees whichever folder was set just before it. Several facts end by
 * asserting EngineLoop.Exceptions is empty, so an exception thrown inside a frame also fails them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Difficulty = StatisticEntry.Difficulty;
using Mode = StatisticEntry.Mode;
using State = StatisticEntry.State;

/// <summary>
/// Statistics storage and queries, the old-version migration, the file append task on the frame
/// loop, the purchaser and the curve length.
/// </summary>
public class FoundationTests
{
	/// <summary>
	/// Known input lines: StatisticLineFormat reads LINE_A as theme "asian", date 20120103, layout
	/// "layout one", score 500, random 1234, time 120 and CRC 77, so the theme is the text before
	/// the first space and a layout name may hold a space.
	/// </summary>
	private const string LINE_A = "asian 20120103,1,0,layout one,500,1234,120,0,77";
	private const string LINE_B = "easter 20130109,2,1,L2,300,99,45,2,-5";

	/// <summary>
	/// Random and CRC are derived from score and time so that every field has a non-default value,
	/// and a field lost on the way to disk and back shows up in the string comparison; the date is
	/// fixed.
	/// </summary>
	private static StatisticEntry Entry(string p_theme, string p_layout, Difficulty p_difficulty, Mode p_mode, State p_state, int p_score, int p_time)
	{
		StatisticEntry l_entry = new StatisticEntry();
		l_entry.SetThemeName(p_theme);
		l_entry.SetLayoutName(p_layout);
		l_entry.SetDifficulty(p_difficulty);
		l_entry.SetMode(p_mode);
		l_entry.SetState(p_state);
		l_entry.SetScore(p_score);
		l_entry.SetTime(p_time);
		l_entry.SetDate(20240229);
		l_entry.SetRandom(p_score * 7);
		l_entry.SetLayoutDescriptionCRC(p_time - 1000);
		return l_entry;
	}

	/// <summary>
	/// Returns what GetPlayerStatistics hands to its callback; it relies on the callback having run
	/// before the call returns, and gives null otherwise.
	/// </summary>
	private static PlayerStatistics Statistics(string p_player)
	{
		PlayerStatistics l_ps = null;
		StatisticsManager.Instance.GetPlayerStatistics(p_player, p_ps => l_ps = p_ps);
		return l_ps;
	}

	[Fact]
	public void StatisticsAreWrittenReadBackAndEvaluated()
	{
		using (TestWorld l_world = new TestWorld(false))
		{
			// A fresh name each run, so nothing stored under an earlier name can match.
			string l_player = "Player" + Guid.NewGuid().ToString("N");
			PlayerStatisticsEvaluator l_eval = new GameObject("Evaluator").AddComponent<PlayerStatisticsEvaluator>();
			PlayerStatistics l_first = Statistics(l_player);
			l_eval.Initialize(l_first);
			// Before any entry exists the query matches nothing and answers -1.
			Assert.Equal(-1, l_eval.GetLayoutBestScore("asian", "L1", Mode.MODE_SINGLE_PLAYER, State.STATE_WON, Difficulty.DIFFICULTY_NORMAL));

			// as a won game does: add, write, clear the evaluator's caches
			StatisticEntry[] l_entries =
			{
				Entry("asian", "L1", Difficulty.DIFFICULTY_NORMAL, Mode.MODE_SINGLE_PLAYER, State.STATE_WON, 500, 120),
				Entry("asian", "L1", Difficulty.DIFFICULTY_NORMAL, Mode.MODE_SINGLE_PLAYER, State.STATE_WON, 700, 150),
				Entry("asian", "L2", Difficulty.DIFFICULTY_NORMAL, Mode.MODE_SINGLE_PLAYER, State.STATE_WON, 300, 90),
				Entry("asian", "L1", Difficulty.DIFFICULTY_NORMAL, Mode.MODE_SINGLE_PLAYER, State.STATE_LOST, 900, 30),
				Entry("asian", "L1", Difficulty.DIFFICULTY_EXPERT, Mode.MODE_SINGLE_PLAYER, State.STATE_WON, 800, 60),
				Entry("halloween", "L1", Difficulty.DIFFICULTY_NORMAL, Mode.MODE_SINGLE_PLAYER, State.STATE_WON, 1000, 10),
				Entry("asian", "L3", Difficulty.DIFFICULTY_NORMAL, Mode.MODE_MULTI_PLAYER, State.STATE_WON, 50, 5),
			};
			// Each entry differs from the first in a field the queries below filter on (score and
			// time, layout, state, difficulty, theme, mode), so each query selects a known subset.
			foreach (StatisticEntry l_entry in l_entries)
			{
				StatisticsManager.Instance.AddPlayerStatisticEntry(l_player, l_entry);
			}
			bool l_written = false;
			// The assert on l_written needs the callback to have run before WritePlayerStatistics
			// returns.
			StatisticsManager.Instance.WritePlayerStatistics(l_player, p_ok => l_written = p_ok);
			Assert.True(l_written);
			l_eval.ClearCaches();
			// Of the asian L1 entries only the 500 and 700 games are won, normal and
			// single-player; the lost 900 and the expert 800 are filtered out, so the best is 700.
			Assert.Equal(700, l_eval.GetLayoutBestScore("asian", "L1", Mode.MODE_SINGLE_PLAYER, State.STATE_WON, Difficulty.DIFFICULTY_NORMAL));

			// as after a restart: another data folder holds none, this one gives them back from disk
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(l_world.dataPath, "other"));
			Assert.Empty(Statistics(l_player).statistics);
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", l_world.dataPath);
			PlayerStatistics l_read = Statistics(l_player);
			// A new PlayerStatistics object comes back, and its lines equal the entries' ToString
			// in the order they were added.
			Assert.NotSame(l_first, l_read);
			Assert.Equal(Array.ConvertAll(l_entries, p_e => p_e.ToString()), l_read.ConvertToStrings());

			l_eval.Initialize(l_read);
			Assert.Equal(700, l_eval.GetLayoutBestScore("asian", "L1", Mode.MODE_SINGLE_PLAYER, State.STATE_WON, Difficulty.DIFFICULTY_NORMAL));
			// Best time is the smallest among the matching entries: 120 from the 500-point game,
			// not 150 from the 700-point one, so best score and best time can come from different
			// games.
			Assert.Equal(120, l_eval.GetLayoutBestTime("asian", "L1", Mode.MODE_SINGLE_PLAYER, State.STATE_WON, Difficulty.DIFFICULTY_NORMAL));
			// Over all asian layouts L1's 700 beats L2's 300; L3 is multi-player and is not
			// matched.
			Assert.Equal(700, l_eval.GetThemeBestScore("asian", Mode.MODE_SINGLE_PLAYER, State.STATE_WON, Difficulty.DIFFICULTY_NORMAL));
			Assert.Equal(1000, l_eval.GetThemeBestScore("halloween", Mode.MODE_SINGLE_PLAYER, State.STATE_WON, Difficulty.DIFFICULTY_NORMAL));
			// L1 and L2 count for asian normal; L3, won only in multi-player, does not, and the
			// lost L1 game adds nothing beyond the won ones. For expert only L1's 800-point game
			// exists.
			Assert.Equal(2, l_eval.GetCountOfLayoutsDoneForMedals("asian", Difficulty.DIFFICULTY_NORMAL));
			Assert.Equal(1, l_eval.GetCountOfLayoutsDoneForMedals("asian", Difficulty.DIFFICULTY_EXPERT));
			// Total time adds every entry whatever its theme, mode, state or difficulty:
			// 120+150+90+30+60+10+5 = 465.
			Assert.Equal(465, l_eval.GetTotalPlayingTime());
			// nothing matches: -1 (0 medals)
			Assert.Equal(-1, l_eval.GetLayoutBestScore("asian", "L2", Mode.MODE_SINGLE_PLAYER, State.STATE_LOST, Difficulty.DIFFICULTY_NORMAL));
			Assert.Equal(-1, l_eval.GetLayoutBestTime("asian", "nope", Mode.MODE_SINGLE_PLAYER, State.STATE_WON, Difficulty.DIFFICULTY_NORMAL));
			Assert.Equal(-1, l_eval.GetThemeBestScore("easter", Mode.MODE_SINGLE_PLAYER, State.STATE_WON, Difficulty.DIFFICULTY_NORMAL));
			Assert.Equal(0, l_eval.GetCountOfLayoutsDoneForMedals("easter", Difficulty.DIFFICULTY_NORMAL));
			// the caches cleared as often as a long session does: queries keep their own results
			for (int l_i = 0; l_i < 1200; l_i++)
			{
				// Each round clears and then asks two queries with different answers, so a result
				// handed to the wrong query fails one of them.
				l_eval.ClearCaches();
				Assert.Equal(300, l_eval.GetLayoutBestScore("asian", "L2", Mode.MODE_SINGLE_PLAYER, State.STATE_WON, Difficulty.DIFFICULTY_NORMAL));
				Assert.Equal(700, l_eval.GetLayoutBestScore("asian", "L1", Mode.MODE_SINGLE_PLAYER, State.STATE_WON, Difficulty.DIFFICULTY_NORMAL));
			}
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	/// <summary>The literal GlobalFirstScript.Awake appends after p_marker (the old folder), read from its code.</summary>
	private static string OldFolder(string p_marker)
	{
		// Reads Awake's IL body so the old folder follows whatever literal Awake holds.
		MethodInfo l_awake = typeof(GlobalFirstScript).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance);
		byte[] l_il = l_awake.GetMethodBody().GetILAsByteArray();
		// The bound i+4 < length keeps the four token bytes after the opcode inside the array.
		for (int l_i = 0; l_i + 4 < l_il.Length; l_i++)
		{
			// ldstr with a user-string token
			if (l_il[l_i] == 0x72 && l_il[l_i + 4] == 0x70)
			{
				// The token is little-endian: its high byte at i+4 is the table tag tested above,
				// and ToInt32 at i+1 reads the whole token for ResolveString.
				string l_text = l_awake.Module.ResolveString(BitConverter.ToInt32(l_il, l_i + 1));
				// The marker alone is not taken; the first literal that continues past it is
				// returned.
				if (l_text.StartsWith(p_marker) && l_text.Length > p_marker.Length)
				{
					return l_text;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Data folder under p_marker, stored version p_version, Player4's statistics already in the
	/// preferences, Player1's old file in the old folder; then GlobalFirstScript wakes.
	/// </summary>
	private static void RunMigration(TestWorld p_world, string p_marker, string p_version)
	{
		// The data folder is set before GlobalFirstScript wakes, so Awake sees it.
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", p_world.dataPath + p_marker + "current");
		// The stored version decides whether the move happens: with CURRENT_VERSION stored,
		// OldVersionStatisticsAreMigrated finds no statistics key for IDENTIFIER_PLAYER_0.
		PlayerPrefs.SetString("version", p_version);
		PlayerPrefs.SetString(GlobalUtils.GetPlayerStatisticsRegistryEntry(UserPreferences.IDENTIFIER_PLAYER_3), LINE_B);
		string l_old = p_world.dataPath + OldFolder(p_marker);
		Directory.CreateDirectory(l_old);
		// The old file holds LINE_A and LINE_B, each ended by CRLF.
		File.WriteAllText(l_old + "/" + UserPreferences.IDENTIFIER_PLAYER_0 + ".statistics", LINE_A + "\r\n" + LINE_B + "\r\n");
		// Adding the component runs its Awake here, so the move is done before the asserts below.
		new GameObject("GlobalFirstScript", typeof(GlobalFirstScript));
		// a player without an old file keeps what it had
		Assert.Equal(LINE_B, PlayerPrefs.GetString(GlobalUtils.GetPlayerStatisticsRegistryEntry(UserPreferences.IDENTIFIER_PLAYER_3)));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void OldVersionStatisticsAreMigrated()
	{
		foreach (string l_marker in new string[] { "/Caches/", "/Library/" })
		{
			using (TestWorld l_world = new TestWorld(false))
			{
				// Each marker is paired with the version string the fact gives it; both runs must
				// turn IDENTIFIER_PLAYER_0's old file into its two lines.
				RunMigration(l_world, l_marker, l_marker == "/Caches/" ? "5.02" : "5.03");
				Assert.Equal(new string[] { LINE_A, LINE_B }, Statistics(UserPreferences.IDENTIFIER_PLAYER_0).ConvertToStrings());
				// a game won since is written; a second start keeps it
				StatisticEntry l_won = Entry("asian", "L1", Difficulty.DIFFICULTY_NORMAL, Mode.MODE_SINGLE_PLAYER, State.STATE_WON, 1516, 120);
				StatisticsManager.Instance.AddPlayerStatisticEntry(UserPreferences.IDENTIFIER_PLAYER_0, l_won);
				// The write result is not checked here; the second GlobalFirstScript after it must
				// keep the won entry after the two moved lines, so a second start does not replace
				// them with the old file's.
				StatisticsManager.Instance.WritePlayerStatistics(UserPreferences.IDENTIFIER_PLAYER_0, null);
				new GameObject("GlobalFirstScript", typeof(GlobalFirstScript));
				Assert.Equal(new string[] { LINE_A, LINE_B, l_won.ToString() }, Statistics(UserPreferences.IDENTIFIER_PLAYER_0).ConvertToStrings());
			}
		}
		using (TestWorld l_world = new TestWorld(false))
		{
			RunMigration(l_world, "/Caches/", UserPreferences.CURRENT_VERSION);
			Assert.False(PlayerPrefs.HasKey(GlobalUtils.GetPlayerStatisticsRegistryEntry(UserPreferences.IDENTIFIER_PLAYER_0)));
		}
	}

	// notes each message; detaches itself on the first when asked
	private class Observer : IMessageObserver
	{
		/// <summary>
		/// Messages received, counting the one during which it detaches.
		/// </summary>
		public int count;
		public bool detach;

		void IMessageObserver.OnMessage(IMessage p_msg)
		{
			count++;
			if (detach)
			{
				MessageDispatcher.Instance.detachObserver(this);
			}
		}
	}

	[Fact]
	public void ObserverDetachingOnAMessageSkipsNoOther()
	{
		// Destroy before and after keeps this fact's observers apart from those of other facts.
		MessageDispatcher.Instance.Destroy();
		Observer l_first = new Observer { detach = true };
		Observer l_second = new Observer();
		MessageDispatcher.Instance.attachObserver(l_first, typeof(MessageEnableInputs));
		MessageDispatcher.Instance.attachObserver(l_second, typeof(MessageEnableInputs));
		// During the first post l_first detaches inside its own delivery and l_second must still
		// get the message; the second post reaches only l_second, giving counts 1 and 2.
		MessageDispatcher.Instance.postMessage(MessageEnableInputs.Create());
		MessageDispatcher.Instance.postMessage(MessageEnableInputs.Create());
		Assert.Equal(1, l_first.count);
		Assert.Equal(2, l_second.count);
		MessageDispatcher.Instance.Destroy();
	}

	[Fact]
	public void AppendLinesTaskRunsOnAWorkerAndCallsBackOnTheLoop()
	{
		using (TestWorld l_world = new TestWorld(false))
		{
			new GameObject("GlobalAsyncTaskBehaviour", typeof(GlobalAsyncTaskBehaviour));
			string l_path = Path.Combine(l_world.dataPath, "statistics", "queue.txt");
			// Thread of the frame loop; each callback compares its own thread with it.
			int l_loopThread = Environment.CurrentManagedThreadId;
			List<bool> l_results = new List<bool>();
			bool l_onLoop = true;
			Action<bool> l_done = p_ok =>
			{
				l_onLoop &= Environment.CurrentManagedThreadId == l_loopThread;
				l_results.Add(p_ok);
			};
			// the last one has a folder where its file should be: it reports failure
			string[] l_paths = { l_path, l_path, l_world.dataPath };
			for (int l_i = 0; l_i < l_paths.Length; l_i++)
			{
				// Each task appends one "P;i\n" line; the count checked right after posting shows
				// the callback did not run inside postMessage, and RunUntil then steps frames
				// until it has.
				MessageDispatcher.Instance.postMessage(MessageAsyncAction.Create(new AsyncTaskAppendLinesToFile(new string[] { "P;" + l_i + "\n" }, l_paths[l_i], l_done)));
				Assert.Equal(l_i, l_results.Count);
				Assert.True(TestWorld.RunUntil(() => l_results.Count == l_i + 1));
			}
			Assert.Equal(new bool[] { true, true, false }, l_results);
			Assert.True(l_onLoop);
			// Only the two file paths were written, in posting order, with the lines exactly as
			// given.
			Assert.Equal("P;0\nP;1\n", File.ReadAllText(l_path));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void PurchaserAnswersUnpaidAndRestoringFails()
	{
		using (TestWorld l_world = new TestWorld(false))
		{
			// the store is kept in static fields: start from none, as a fresh program does
			foreach (string l_field in new string[] { "m_StoreController", "m_StoreExtensionProvider" })
			{
				// The target is null because the fields are static.
				typeof(Purchaser).GetField(l_field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			}
			Purchaser l_purchaser = new GameObject("Purchaser").AddComponent<Purchaser>();
			int l_ok = 0;
			List<string> l_progress = new List<string>();
			List<string> l_failures = new List<string>();
			Purchaser.OnBuyMahjongLicenceOk l_onOk = () => l_ok++;
			Purchaser.OnBuyInProgress l_onProgress = p_text => l_progress.Add(p_text);
			Purchaser.OnBuyFailure l_onFailure = p_text => l_failures.Add(p_text);

			// Restoring before any purchase fails during the call itself: one failure.
			l_purchaser.RestorePurchases(l_onOk, l_onProgress, l_onFailure);
			Assert.Single(l_failures);
			EngineLoop.Step(TestWorld.FRAME);

			l_purchaser.BuyNonConsumableMahjongLicence(l_onOk, l_onProgress, l_onFailure);
			Assert.Equal(0, l_ok);
			Assert.Single(l_progress);
			Assert.Equal(2, l_failures.Count);
			Assert.Contains("UserCancelled", l_failures[1]);

			StandInStore.SucceedNextPurchaseForTest();
			// After SucceedNextPurchaseForTest the purchase calls the OK delegate once and adds no
			// failure.
			l_purchaser.BuyNonConsumableMahjongLicence(l_onOk, l_onProgress, l_onFailure);
			Assert.Equal(1, l_ok);
			Assert.Equal(2, l_failures.Count);

			// Restoring after a purchase still fails and does not call the OK delegate again.
			l_purchaser.RestorePurchases(l_onOk, l_onProgress, l_onFailure);
			Assert.Equal(1, l_ok);
			Assert.Equal(3, l_failures.Count);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void CurveLengthOfAStraightLineIsItsScreenLength()
	{
		HermiteCurve l_curve = new HermiteCurve();
		l_curve.addControlPoint(0f, 0f, 0f);
		// A single control point gives length 0.
		Assert.Equal(0f, l_curve.computeCurveLength(300f, 400f));
		l_curve.addControlPoint(10f, 10f, 5f);
		// Legs of 30 by 40 measure 50 each, so the two make 100 to three decimals; the z values 5
		// and 9 leave it unchanged.
		l_curve.addControlPoint(20f, 20f, 9f);
		// each leg is 30 by 40 on screen; z is not measured
		Assert.Equal(100f, l_curve.computeCurveLength(300f, 400f), 3);
	}

	[Fact]
	public void StatisticLineFormat()
	{
		// A trailing "\r", as left by splitting CRLF text on "\n", is dropped, so ToString gives
		// LINE_A back.
		StatisticEntry l_entry = StatisticEntry.CreateFromString(LINE_A + "\r");
		Assert.Equal(LINE_A, l_entry.ToString());
		Assert.Equal("asian", l_entry.GetThemeName());
		Assert.Equal("layout one", l_entry.GetLayoutName());
		Assert.Equal(Difficulty.DIFFICULTY_NORMAL, l_entry.GetDifficulty());
		Assert.Equal(Mode.MODE_SINGLE_PLAYER, l_entry.GetMode());
		Assert.Equal(State.STATE_WON, l_entry.GetState());
		Assert.Equal(new int[] { 20120103, 500, 1234, 120, 77 }, new int[] { l_entry.GetDate(), l_entry.GetScore(), l_entry.GetRandom(), l_entry.GetTime(), l_entry.GetLayoutDescriptionCRC() });
		// An empty text before the space reads back as a null theme.
		Assert.Null(StatisticEntry.CreateFromString(" 1,0,0,L,1,2,3,0,4").GetThemeName());
		// A new entry writes an empty theme and date 0.
		Assert.StartsWith(" 0,", new StatisticEntry().ToString());
		// No space, eight fields instead of nine, and a non-number where a number is expected:
		// each gives null.
		foreach (string l_bad in new string[] { "asian", "asian 1,0,0,L,1,2,3,0", "asian 1,x,0,L,1,2,3,0,4" })
		{
			Assert.Null(StatisticEntry.CreateFromString(l_bad));
		}
	}

	[Fact]
	public void ABadStoredLineStopsParsing()
	{
		using (TestWorld l_world = new TestWorld(false))
		{
			string l_player = "Player" + Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(GlobalUtils.GetPlayerStatisticsRegistryEntry(l_player), LINE_A + "\nbroken line\n" + LINE_B);
			// Reading stops at the broken line and keeps what came before it, so LINE_B after it
			// is lost.
			Assert.Equal(new string[] { LINE_A }, Statistics(l_player).ConvertToStrings());
			// CreateFromFileContent reports false when any line fails, here the last one, even
			// though the lines before it parse.
			Assert.False(new PlayerStatistics().CreateFromFileContent(LINE_B + "\n" + LINE_A + "\nbroken"));
			// the documented format ends with a line separator
			Assert.True(new PlayerStatistics().CreateFromFileContent(LINE_A + "\r\n" + LINE_B + "\r\n"));
		}
	}
}
