/*
 * Plays small layouts on MahjongGrid alone and through the scene from TestWorld.Start, checking
 * the grid's state, the messages posted and what the tiles, symbols, rest-count and shadow
 * renderers show. The class observes the game's messages and writes each as a short line into log,
 * so facts compare message sequences as strings. Deal starts the scene and loads a layout, Click
 * turns a tile index into a screen click followed by one frame, and TestWorld.Run advances time so
 * that timed board animations can end. Field, Active and Drawn read the renderers' private pools
 * and static meshes by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of a dealt grid, and the game played through the example's scene (clicks, associations,
/// undo, advice, combos, pause, shuffle, lost, won) as the manager and the four board renderers show
/// it.
/// </summary>
public class GameTests : IMessageObserver
{
	// a row of three (the middle one blocked) and three lone tiles
	private const string ROW = "0,0,0\n2,0,0\n4,0,0\n10,0,0\n14,0,0\n18,0,0";
	// two stacks of two: only the two tops are free
	private const string STACKS = "0,0,0\n0,0,1\n6,0,0\n6,0,1";
	/// <summary>
	/// Names of the renderers' private board pools, read through Field and Active.
	/// </summary>
	private const string OPAQUES = "dynamicBoardsOpaques";
	private const string TRANSPARENTS = "dynamicBoardsTransparents";
	private const string COMBOS = "dynamicBoardsCombos";
	private const string DYNAMICS = "dynamicBoards";

	/// <summary>
	/// One line per observed message in arrival order; Deal clears it before a seeded deal so only
	/// the new game's lines remain.
	/// </summary>
	private readonly List<string> log = new List<string>();
	/// <summary>
	/// Scene of the last Deal; Click uses its board camera and the facts use its renderers.
	/// </summary>
	private Scene scene;

	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		// Unlisted message types add no line, and a type is only seen once Deal has attached this
		// observer for it.
		switch (p_msg)
		{
			case MessageMahjongEventNewTilePartiallySelected l_m: log.Add("select " + l_m.tile); break;
			case MessageMahjongEventNewAssociation l_m: log.Add("assoc " + l_m.tile1 + " " + l_m.tile2); break;
			case MessageMahjongEventNewUndo l_m: log.Add("undo " + l_m.tile1 + " " + l_m.tile2); break;
			case MessageShowSpecifiedGameAdvice l_m: log.Add("advice " + l_m.tile1 + " " + l_m.tile2); break;
			case MessageMahjongGameTilesInsertedIntoComboList l_m: log.Add("combo " + l_m.tile1 + " " + l_m.tile2); break;
			case MessageMahjongAddScore l_m: log.Add("score " + l_m.score); break;
			case MessageMahjongGameHighlightBorderTiles l_m: log.Add("highlight " + l_m.isHighlight); break;
			case MessageMahjongGameIsBeingShuffled: log.Add("shuffle"); break;
			case MessageMahjongUpdateTilesUV: log.Add("uv"); break;
			case MessageMahjongGameIsWon: log.Add("won"); break;
			case MessageMahjongGameIsLost: log.Add("lost"); break;
		}
	}

	// p_count tiles on one layer, p_columns a row, p_step half-tiles apart
	private static string Layout(int p_count, int p_columns, int p_step)
	{
		// Tile i sits at column i%columns and row i/columns, times the step; a step of 2 makes
		// touching tiles, 4 leaves gaps. Layout(4,4,2) gives "0,0,0\n2,0,0\n4,0,0\n6,0,0", and
		// Layout(150,15,4) gives ten rows of fifteen separate tiles.
		return string.Join("\n", Enumerable.Range(0, p_count).Select(l_i => (l_i % p_columns * p_step) + "," + (l_i / p_columns * p_step) + ",0"));
	}

	// starts the scene, listens, and plays p_layout (dealt with p_seed when one is given)
	private MahjongGrid Deal(TestWorld p_world, string p_layout, int p_seed = -1)
	{
		// Observers are attached after the scene starts, so messages posted during start-up are
		// not logged.
		scene = p_world.Start();
		foreach (Type l_type in new Type[] { typeof(MessageMahjongEventNewTilePartiallySelected), typeof(MessageMahjongEventNewAssociation),
			typeof(MessageMahjongEventNewUndo), typeof(MessageShowSpecifiedGameAdvice), typeof(MessageMahjongGameTilesInsertedIntoComboList),
			typeof(MessageMahjongAddScore), typeof(MessageMahjongGameHighlightBorderTiles), typeof(MessageMahjongGameIsBeingShuffled),
			typeof(MessageMahjongUpdateTilesUV), typeof(MessageMahjongGameIsWon), typeof(MessageMahjongGameIsLost) })
		{
			MessageDispatcher.Instance.attachObserver(this, l_type);
		}
		// The load deals the layout; with a seed the log is cleared and the same layout dealt
		// again from that seed, so only the seeded game's messages remain.
		MessageDispatcher.Instance.postMessage(MessageLoadNewGameLayout.Create(0, "Test", p_layout));
		if (p_seed >= 0)
		{
			log.Clear();
			MessageDispatcher.Instance.postMessage(MessageCreateNewGameFromCurrentLayout.Create(p_seed));
		}
		// One frame lets the scene take in the new game before the grid is read from the manager.
		EngineLoop.Step(TestWorld.FRAME);
		return MahjongManager.Instance.mahjongGrid;
	}

	// a click on the tile's centre through the board camera, then one frame
	private void Click(int p_tile)
	{
		// The tile's world centre goes through the board camera to screen coordinates, so the
		// click takes the scene's own picking path; the frame after it lets the click be handled.
		Input.ClickAt(scene.boardCamera.WorldToScreenPoint(MahjongManager.Instance.GetTileWorldCenter(p_tile)));
		EngineLoop.Step(TestWorld.FRAME);
	}

	private static int[] FreePair(MahjongGrid p_grid)
	{
		// First free matching pair in index order, or null; callers index the result directly, so
		// they use it only where a pair is sure to exist.
		for (int l_i = 0; l_i < p_grid.getCountOfTiles(); l_i++)
		{
			for (int l_j = l_i + 1; l_j < p_grid.getCountOfTiles(); l_j++)
			{
				if (p_grid.isTileAssociable(l_i) && p_grid.isTileAssociable(l_j) && p_grid.isTileMatching(l_i, l_j))
				{
					return new int[] { l_i, l_j };
				}
			}
		}
		return null;
	}

	// a renderer's private board or pool (no message tells what they hold)
	private static T Field<T>(object p_owner, string p_name)
	{
		// GetField gives null for a wrong name and the call then throws, so a renamed field fails
		// the fact.
		return (T)p_owner.GetType().GetField(p_name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p_owner);
	}

	private static List<MahjongRenderingComponent> Active(object p_renderer, string p_pool)
	{
		return Field<MahjongRenderingComponent[]>(p_renderer, p_pool).Where(l_b => l_b.gameObject.activeSelf).ToList();
	}

	private static Mesh StaticMesh(object p_renderer)
	{
		return Field<MahjongRenderingComponent>(p_renderer, "staticBoard").gameObject.GetComponent<MeshFilter>().mesh;
	}

	// true when the tile's instance of a static board (144 instances) has triangles that draw
	private static bool Drawn(object p_renderer, int p_tile)
	{
		int[] l_t = StaticMesh(p_renderer).triangles;
		// Each tile owns an equal slice of the index array, n = length / MAX_TILES, and counts as
		// drawn when any index in its slice differs from the slice's first, since one repeated
		// index draws nothing. With n = 6, tile 3 is indices 18 to 23.
		int l_n = l_t.Length / MahjongGrid.MAX_TILES;
		return Enumerable.Range(p_tile * l_n, l_n).Any(l_k => l_t[l_k] != l_t[p_tile * l_n]);
	}

	[Fact]
	public void GridFreeRuleAndLayoutReading()
	{
		// a row of three, a tile half over the third, a junk line, and a fifth tile dropped (odd count)
		MahjongGrid l_grid = new MahjongGrid("0,0,0\n2,0,0\n4,0,0\nnot a tile\n5,1,1\n9,9,9\n", 1);
		// "not a tile" is skipped, and the five remaining tiles are cut to an even four by
		// dropping 9,9,9.
		Assert.Equal(4, l_grid.getCountOfTiles());
		// Tile 0 is the row's open end, tile 1 has neighbours on both sides, tile 2 lies under
		// 5,1,1, and 5,1,1 itself is free.
		Assert.Equal(new bool[] { true, false, false, true }, Enumerable.Range(0, 4).Select(l_grid.isTileFree));
		// 150 tiles are cut to the 144 maximum.
		Assert.Equal(144, new MahjongGrid(Layout(150, 15, 4), 1).getCountOfTiles());

		// a row of four whose two ends match: once they go, the middle two are free and advised
		string l_row = Layout(4, 4, 2);
		int l_seed = 0;
		// Seeds are tried from 0 until the two ends match; dealing again with that seed gives the
		// same faces.
		while (!new MahjongGrid(l_row, l_seed).isTileMatching(0, 3))
		{
			l_seed++;
		}
		l_grid = new MahjongGrid(l_row, l_seed);
		// Only tiles 0 and 3 are free, so there is one advice; tile 1, between two neighbours, is
		// not associable.
		Assert.Equal(1, l_grid.commandAddNewAdvices(false));
		Assert.False(l_grid.isTileAssociable(1));
		Assert.True(l_grid.commandAssociate(0, 3));
		// Associating the same pair a second time is refused.
		Assert.False(l_grid.commandAssociate(0, 3));
		Assert.True(l_grid.isTileAssociated(0) && l_grid.isTileAssociable(1) && l_grid.isTileAssociable(2));
		Assert.Equal(2, l_grid.commandGetCountOfRestingTiles());
		// With the ends gone, 1 and 2 are free and, the deal being whole pairs, match; after the
		// call with true the result fields hold that pair.
		Assert.Equal(1, l_grid.commandAddNewAdvices(true));
		Assert.Equal((1, 2), (l_grid.resultLastAdviceTile1, l_grid.resultLastAdviceTile2));
	}

	[Fact]
	public void GridDealMatchingAndShadowMasks()
	{
		MahjongGrid l_grid = new MahjongGrid(Layout(144, 16, 2), 7);
		Func<int, int, int> l_find = (p_type, p_value) => Enumerable.Range(0, 144).First(l_t => l_grid.getTypeOfTileAt(l_t) == p_type && l_grid.getValueOfTileAt(l_t) == p_value);
		// Tiles are grouped by type*10+value, which stays unique since no value goes past 9.
		Dictionary<int, int> l_faces = Enumerable.Range(0, 144).GroupBy(l_t => l_grid.getTypeOfTileAt(l_t) * 10 + l_grid.getValueOfTileAt(l_t)).ToDictionary(l_g => l_g.Key, l_g => l_g.Count());
		// Types 1 to 5 have 9+9+9+4+3 = 34 faces four times each, 136 tiles; types 6 and 7 have 4
		// faces once each, the other 8: 42 faces, 144 tiles.
		Assert.Equal(42, l_faces.Count);
		for (int l_type = 1; l_type <= 7; l_type++)
		{
			for (int l_value = 1; l_value <= new int[] { 9, 9, 9, 4, 3, 4, 4 }[l_type - 1]; l_value++)
			{
				Assert.Equal(l_type <= 5 ? 4 : 1, l_faces[l_type * 10 + l_value]);
			}
		}
		// any two faces of one "any value" type match; plain faces need the same value
		Assert.True(l_grid.isTileMatching(l_find(6, 1), l_find(6, 4)));
		Assert.True(l_grid.isTileMatching(l_find(7, 2), l_find(7, 3)));
		Assert.False(l_grid.isTileMatching(l_find(6, 1), l_find(7, 1)));
		Assert.False(l_grid.isTileMatching(l_find(2, 1), l_find(2, 2)));
		Assert.False(l_grid.isTileMatching(l_find(2, 1), l_find(2, 1)));
		// Given a tile, the count is of tiles that match it: here all four of type 6.
		Assert.Equal(4, l_grid.commandGetCountOfRestingTiles(l_find(6, 3)));
		// a layout of fewer tiles takes whole matching pairs, whatever the seed
		for (int l_seed = 0; l_seed < 20; l_seed++)
		{
			MahjongGrid l_small = new MahjongGrid(Layout(20, 10, 2), l_seed);
			// An even count for every tile means the 20 tiles form whole pairs.
			Assert.All(Enumerable.Range(0, 20), l_t => Assert.Equal(0, l_small.commandGetCountOfRestingTiles(l_t) % 2));
		}

		// a lone tile; a row of three; a tile whose right neighbour sits half a tile lower
		l_grid = new MahjongGrid("20,0,0\n0,0,0\n2,0,0\n4,0,0\n10,10,0\n12,11,0", 1);
		// Tiles 0 to 4 are the lone tile, the row's left end, middle and right end, and the tile
		// with the lower neighbour; the neighbour's own mask is not checked.
		Assert.Equal(new int[] { 0x7777, 0x7077, 0x0077, 0x0777, 0x7137 }, Enumerable.Range(0, 5).Select(l_grid.getShadowMasks));
	}

	[Fact]
	public void ClickSelectsAndAMatchingClickAssociates()
	{
		using (TestWorld l_world = new TestWorld())
		{
			// Dealt without a seed; FreePair takes only free tiles, so tile 1 is never in the
			// pair.
			MahjongGrid l_grid = Deal(l_world, ROW);
			int[] l_pair = FreePair(l_grid);
			Click(l_pair[0]);
			Assert.Equal(new string[] { "select " + l_pair[0] }, log);
			Assert.Equal(l_pair[0], l_grid.getSelectedTile());
			MahjongRenderingComponent l_selection = Active(scene.tiles, OPAQUES).Single();
			// While selected, the tile is drawn by one opaque board and left out of the static
			// mesh.
			Assert.Equal((MahjongGrid.BoardEvent.BOARD_EVENT_NEW_PARTIALLY_SELECTED, l_pair[0]), (l_selection.eventConcerned, l_selection.tile1));
			Assert.False(Drawn(scene.tiles, l_pair[0]));
			// the rest-count marker shows after its delay (1 s)
			MahjongRenderingComponent l_marker = Field<MahjongRenderingComponent[]>(scene.restCounts, DYNAMICS).Single(l_b => l_b.isReadyToBeActivated);
			Assert.Equal(l_pair[0], l_marker.tile1);
			// The marker was the rest-count board ready to be activated for the selected tile; it
			// is still off at 0.8 s and on by 1.2 s.
			TestWorld.Run(0.8f);
			Assert.False(l_marker.gameObject.activeSelf);
			TestWorld.Run(0.4f);
			Assert.True(l_marker.gameObject.activeSelf);

			Click(l_pair[1]);
			Assert.Equal("assoc " + l_pair[0] + " " + l_pair[1], log.Last());
			// An association scores 20 and leaves 4 of the 6 tiles.
			Assert.Equal(20, MahjongManager.Instance.GetCurrentScore());
			Assert.Equal(4, l_grid.commandGetCountOfRestingTiles());
			Assert.Empty(Active(scene.tiles, OPAQUES));
			// The removed pair shows as one transparent tile board and one symbol board, both gone
			// within 1.1 s, along with the marker.
			Assert.Single(Active(scene.tiles, TRANSPARENTS));
			Assert.Single(Active(scene.symbols, DYNAMICS));
			TestWorld.Run(1.1f);
			Assert.Empty(Active(scene.tiles, TRANSPARENTS));
			Assert.Empty(Active(scene.symbols, DYNAMICS));
			Assert.False(l_marker.gameObject.activeSelf);
			foreach (int l_tile in l_pair)
			{
				Assert.True(l_grid.isTileAssociated(l_tile));
				Assert.False(Drawn(scene.tiles, l_tile) || Drawn(scene.symbols, l_tile));
			}
			// Tile 1, never part of a free pair in ROW, stays in both static meshes.
			Assert.True(Drawn(scene.tiles, 1) && Drawn(scene.symbols, 1));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void AnotherFaceMovesTheSelectionAndTheSameTileUnselects()
	{
		using (TestWorld l_world = new TestWorld())
		{
			int l_seed = 0;
			// Seeds are tried until tiles 0 and 3 do not match, so clicking 3 moves the selection
			// instead of associating.
			while (new MahjongGrid(ROW, l_seed).isTileMatching(0, 3))
			{
				l_seed++;
			}
			MahjongGrid l_grid = Deal(l_world, ROW, l_seed);
			Click(0);
			Click(3);
			Assert.Equal(new string[] { "select 0", "select 3" }, log);
			Assert.Equal(3, l_grid.getSelectedTile());
			TestWorld.Run(1.1f);
			// After 1.1 s only tile 3's selection board is active and tile 0 is back in the static
			// mesh.
			Assert.Equal(3, Active(scene.tiles, OPAQUES).Single().tile1);
			Assert.True(Drawn(scene.tiles, 0));
			// Clicking the selected tile clears the selection without an association.
			Click(3);
			Assert.Equal(-1, l_grid.getSelectedTile());
			TestWorld.Run(1.1f);
			Assert.Empty(Active(scene.tiles, OPAQUES));
			Assert.True(Drawn(scene.tiles, 3));
			Assert.Equal(0, l_grid.getCountOfAssociations());
		}
	}

	[Fact]
	public void BlockedClickHighlightsTheFreeTilesUntilTheNextClick()
	{
		using (TestWorld l_world = new TestWorld())
		{
			MahjongGrid l_grid = Deal(l_world, ROW);
			Click(1);
			// Clicking blocked tile 1 selects nothing and posts one highlight message.
			Assert.Equal(new string[] { "highlight True" }, log);
			Assert.Equal(-1, l_grid.getSelectedTile());
			Color32[] l_colors = StaticMesh(scene.tiles).colors32;
			// The fact reads tile t's colour at vertex t*12: the five free tiles turn green 200,
			// tile 1 at vertex 12 does not.
			Assert.Equal(new byte[] { 200, 200, 200, 200, 200 }, new int[] { 0, 2, 3, 4, 5 }.Select(l_t => l_colors[l_t * 12].g));
			Assert.NotEqual(200, l_colors[12].g);
			Click(0);
			// The next click first ends the highlight, then selects, and tile 0's green is back to
			// 255.
			Assert.Equal(new string[] { "highlight True", "highlight False", "select 0" }, log);
			Assert.Equal(255, StaticMesh(scene.tiles).colors32[0].g);
		}
	}

	[Fact]
	public void UndoRestoresTheTilesAndTakesThePointsBack()
	{
		using (TestWorld l_world = new TestWorld())
		{
			MahjongGrid l_grid = Deal(l_world, ROW);
			int[] l_pair = FreePair(l_grid);
			Click(l_pair[0]);
			Click(l_pair[1]);
			TestWorld.Run(1.2f);
			// The undo button is clicked by name. Skipping the select and assoc lines, undo posts
			// the pair and a score of -20, bringing the score back to 0.
			Program.Execute(scene, "click ButtonUndo");
			Assert.Equal(new string[] { "undo " + l_pair[0] + " " + l_pair[1], "score -20" }, log.Skip(2));
			Assert.Equal(0, MahjongManager.Instance.GetCurrentScore());
			Assert.False(l_grid.isTileAssociated(l_pair[0]) || l_grid.isTileAssociated(l_pair[1]));
			// Undo animates in the same pools as the association, marked BOARD_EVENT_UNDO; after
			// 1.1 s both tiles are back in the static meshes with all 6 resting.
			Assert.Equal(MahjongGrid.BoardEvent.BOARD_EVENT_UNDO, Active(scene.tiles, TRANSPARENTS).Single().eventConcerned);
			Assert.Equal(MahjongGrid.BoardEvent.BOARD_EVENT_UNDO, Active(scene.symbols, DYNAMICS).Single().eventConcerned);
			TestWorld.Run(1.1f);
			Assert.Empty(Active(scene.tiles, TRANSPARENTS));
			Assert.Empty(Active(scene.symbols, DYNAMICS));
			Assert.True(l_pair.All(l_t => Drawn(scene.tiles, l_t) && Drawn(scene.symbols, l_t)));
			Assert.Equal(6, l_grid.commandGetCountOfRestingTiles());
		}
	}

	[Fact]
	public void AdviceNamesAFreePairCostsPointsAndGivesTheTilesBack()
	{
		using (TestWorld l_world = new TestWorld())
		{
			MahjongGrid l_grid = Deal(l_world, ROW);
			Program.Execute(scene, "click ButtonAdvice");
			// The pair is parsed from the "advice a b" line; Single fails when there is no advice
			// line or more than one.
			int[] l_pair = log.Single(l_l => l_l.StartsWith("advice")).Split(' ').Skip(1).Select(int.Parse).ToArray();
			Assert.True(l_grid.isTileAssociable(l_pair[0]) && l_grid.isTileAssociable(l_pair[1]) && l_grid.isTileMatching(l_pair[0], l_pair[1]));
			Assert.Contains("score -50", log);
			Assert.Equal(-50, MahjongManager.Instance.GetCurrentScore());
			// An advice costs 50, shown as a penalty in the combo label and in the score label.
			Assert.Equal(("Penalty -50", "Score: -50"), (scene.scoreAndTime.comboLabel.text, scene.scoreAndTime.scoreLabel.text));
			Assert.Equal(MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ADVICE, Active(scene.tiles, OPAQUES).Single().eventConcerned);
			Assert.Equal(MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ADVICE, Active(scene.symbols, DYNAMICS).Single().eventConcerned);
			// While advised the pair is drawn only by the advice boards; 4.5 s later both boards
			// are gone and the tiles are back.
			Assert.DoesNotContain(l_pair, l_t => Drawn(scene.tiles, l_t) || Drawn(scene.symbols, l_t));
			TestWorld.Run(4.5f);
			Assert.Empty(Active(scene.tiles, OPAQUES));
			Assert.Empty(Active(scene.symbols, DYNAMICS));
			Assert.True(l_pair.All(l_t => Drawn(scene.tiles, l_t) && Drawn(scene.symbols, l_t)));
			// an advice whose pair is taken ends within the frame
			Program.Execute(scene, "click ButtonAdvice");
			Program.Execute(scene, "tile advice");
			Assert.DoesNotContain(Active(scene.symbols, DYNAMICS), l_b => l_b.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ADVICE);
		}
	}

	[Fact]
	public void ComboChainsGoIntoTheComboListAndEndWithTheirBonus()
	{
		using (TestWorld l_world = new TestWorld())
		{
			// 34 tiles four half-tiles apart are all free, so FreePair finds a pair until the 17
			// pairs are gone.
			MahjongGrid l_grid = Deal(l_world, Layout(34, 9, 4));
			UILabel l_label = scene.scoreAndTime.comboLabel;
			foreach (int l_length in new int[] { 2, 4 })
			{
				log.Clear();
				List<string> l_expected = new List<string>();
				// Pairs matched with no time passing between them form one chain; each enters the
				// combo list and gets a combo board on tiles and symbols.
				for (int l_i = 0; l_i < l_length; l_i++)
				{
					int[] l_pair = FreePair(l_grid);
					Click(l_pair[0]);
					Click(l_pair[1]);
					l_expected.Add("combo " + l_pair[0] + " " + l_pair[1]);
				}
				Assert.Equal(l_expected, log.Where(l_l => l_l.StartsWith("combo")));
				Assert.Equal(l_length, l_grid.getCountOfComboList());
				Assert.Equal(l_length, Active(scene.tiles, COMBOS).Count);
				Assert.Equal(l_length, Active(scene.symbols, COMBOS).Count);
				TestWorld.Run(4.2f);
				// After 4.2 s the chain ends with 100 per pair after the first: 100 for 2, 300 for
				// 4; from 300 the label reads "Great combo! ".
				int l_bonus = 100 * (l_length - 1);
				Assert.Equal("score " + l_bonus, log.Last());
				Assert.Equal((l_bonus < 300 ? "Combo " : "Great combo! ") + GlobalUtils.ConvertScore(l_bonus), l_label.text);
				Assert.Equal(0, l_grid.getCountOfComboList());
				TestWorld.Run(1.1f);
				Assert.Empty(Active(scene.tiles, COMBOS));
				Assert.Empty(Active(scene.symbols, COMBOS));
			}
			// Six associations at 20 plus both bonuses: 120 + 100 + 300 = 520.
			Assert.Equal(6 * 20 + 100 + 300, MahjongManager.Instance.GetCurrentScore());

			// a full list (9) fading out when a new chain starts: its first pair takes the last board,
			// which animates as the others do
			for (int l_i = 0; l_i < 11; l_i++)
			{
				// These 11 pairs and the 6 above make all 17 pairs. Time runs after the ninth (l_i
				// == 8), so that chain ends and fades while the last two pairs start a new one.
				int[] l_pair = FreePair(l_grid);
				Click(l_pair[0]);
				Click(l_pair[1]);
				if (l_i == 8)
				{
					TestWorld.Run(4.2f);
				}
			}
			// Ten combo boards are active at once, and none is fully transparent.
			Assert.Equal(10, Active(scene.tiles, COMBOS).Count);
			Assert.All(Active(scene.tiles, COMBOS).Concat(Active(scene.symbols, COMBOS)), l_b => Assert.True(l_b.material.color.a > 0));
		}
	}

	[Fact]
	public void PauseStopsTheClockAndTheClicks()
	{
		using (TestWorld l_world = new TestWorld())
		{
			MahjongGrid l_grid = Deal(l_world, ROW);
			// Half a second passes first, so the clock is not at its start when paused.
			TestWorld.Run(0.5f);
			Program.Execute(scene, "click ButtonPause");
			Assert.True(scene.pausePanel.activeInHierarchy);
			float l_time = MahjongManager.Instance.GetCurrentTime();
			string l_shown = scene.scoreAndTime.timeLabel.text;
			TestWorld.Run(1f);
			Click(0);
			// While paused the game time and its label stay put, and the click on tile 0 posts
			// nothing.
			Assert.Equal(l_time, MahjongManager.Instance.GetCurrentTime());
			Assert.Equal(l_shown, scene.scoreAndTime.timeLabel.text);
			Assert.Empty(log);
			Program.Execute(scene, "click PauseResume");
			TestWorld.Run(1f);
			Assert.False(scene.pausePanel.activeInHierarchy);
			// After resuming, the clock advances by the second run, within 0.1 s either way.
			Assert.InRange(MahjongManager.Instance.GetCurrentTime() - l_time, 0.9f, 1.1f);
			Assert.NotEqual(l_shown, scene.scoreAndTime.timeLabel.text);
			Click(0);
			Assert.Equal(new string[] { "select 0" }, log);
		}
	}

	[Fact]
	public void StuckBoardIsShuffledAndAnUnsolvableStackIsLost()
	{
		using (TestWorld l_world = new TestWorld())
		{
			int l_seed = 0;
			// Seeds are tried until the two free tops do not match; l_dealt keeps that deal to
			// compare faces with.
			while (new MahjongGrid(STACKS, l_seed).commandAddNewAdvices(false) > 0)
			{
				l_seed++;
			}
			MahjongGrid l_dealt = new MahjongGrid(STACKS, l_seed);
			MahjongGrid l_grid = Deal(l_world, STACKS, l_seed);
			// A deal with no free pair is shuffled at once and its UVs updated; afterwards there
			// is an advice and some tile's face has changed.
			Assert.Equal(new string[] { "shuffle", "uv" }, log);
			Assert.True(l_grid.commandAddNewAdvices(false) > 0);
			Assert.Contains(Enumerable.Range(0, 4), l_t => l_grid.getTypeOfTileAt(l_t) != l_dealt.getTypeOfTileAt(l_t) || l_grid.getValueOfTileAt(l_t) != l_dealt.getValueOfTileAt(l_t));
			// the symbols show the shuffled faces
			Vector2[] l_uvs = Field<MahjongRenderingComponent>(scene.symbols, "staticBoard").diffuse;
			for (int l_t = 0; l_t < 4; l_t++)
			{
				Vector4 l_uv = ThemeManager.ComputeUVForTile(l_grid.getTypeOfTileAt(l_t), l_grid.getValueOfTileAt(l_t));
				// The fact reads tile t's UV at entry t*4; its corner matches ComputeUVForTile's x
				// and y for the shuffled face.
				Assert.Equal((l_uv.x, l_uv.y), (l_uvs[l_t * 4].x, l_uvs[l_t * 4].y));
			}
			// four tiles alone on their layers: four shadow quads each
			int[] l_shadows = Field<Mesh>(scene.shadows, "meshShadowsStatic").triangles;
			// Triangles whose first two indices differ are drawn; two per quad, so 16 quads give
			// 32.
			Assert.Equal(16 * 2, Enumerable.Range(0, l_shadows.Length / 3).Count(l_i => l_shadows[l_i * 3] != l_shadows[l_i * 3 + 1]));

			log.Clear();
			MessageDispatcher.Instance.postMessage(MessageLoadNewGameLayout.Create(0, "Stack", "0,0,0\n0,0,1"));
			// A stack of two has only its top free, so no pair can ever be made: lost is posted
			// within the post itself.
			Assert.Equal(new string[] { "lost" }, log);
			Assert.Equal(MahjongManager.GameState.LOST, MahjongManager.Instance.GetGameState());

			// a pair (three quads each), then lone tiles (four each) up to the 200-quad budget
			MessageDispatcher.Instance.postMessage(MessageLoadNewGameLayout.Create(0, "Wide", "100,0,0\n102,0,0\n" + Layout(50, 10, 4)));
			l_shadows = Field<Mesh>(scene.shadows, "meshShadowsStatic").triangles;
			// The touching pair gives 3 quads each, 6; each lone tile adds 4, and 6 + 48*4 = 198
			// is the most that fits under 200, so two of the 50 lone tiles get none.
			Assert.Equal((6 + 48 * 4) * 2, Enumerable.Range(0, l_shadows.Length / 3).Count(l_i => l_shadows[l_i * 3] != l_shadows[l_i * 3 + 1]));
		}
	}

	[Fact]
	public void DestroyedBoardsAreFreedAndBuiltAgainByTheNextGame()
	{
		using (TestWorld l_world = new TestWorld())
		{
			MahjongGrid l_grid = Deal(l_world, ROW);
			MessageDispatcher.Instance.postMessage(MessageDestroyGameObjects.Create());
			// Destroying the game objects frees the static boards' position data in both
			// renderers.
			Assert.Null(scene.tiles.GetStaticBoardPositionsData());
			Assert.Null(scene.symbols.GetStaticBoardPositionsData());
			TestWorld.Run(0.2f);
			// Updating the theme while no boards exist throws nothing.
			MessageDispatcher.Instance.postMessage(MessageUpdateObjectsUsingTheme.Create());
			Assert.Empty(EngineLoop.Exceptions);
			// a new game builds them again
			MessageDispatcher.Instance.postMessage(MessageCreateNewGameFromCurrentLayout.Create(1));
			// The grid is read again from the manager after the new game.
			l_grid = MahjongManager.Instance.mahjongGrid;
			int[] l_pair = FreePair(l_grid);
			Click(l_pair[0]);
			Click(l_pair[1]);
			Assert.Single(Active(scene.tiles, TRANSPARENTS));
			Assert.Single(Active(scene.symbols, DYNAMICS));
			Assert.True(Drawn(scene.tiles, 1) && Drawn(scene.symbols, 1));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void WholeGameIsWonWithTheGridKeptAndNoPoolExhausted()
	{
		using (TestWorld l_world = new TestWorld())
		{
			// 144 touching tiles, 16 columns by 9 rows; the loop allows 100 rounds for the 72
			// pairs and stops once the game is no longer PLAYING.
			MahjongGrid l_grid = Deal(l_world, Layout(144, 16, 2));
			// Console output during play is captured; it must not contain "No room".
			string l_logs = TestWorld.CaptureConsole(() =>
			{
				for (int l_n = 0; l_n < 100 && MahjongManager.Instance.GetGameState() == MahjongManager.GameState.PLAYING; l_n++)
				{
					int[] l_pair = FreePair(l_grid);
					Click(l_pair[0]);
					Click(l_pair[1]);
					// Each association gets a transparent tile board for exactly that pair.
					Assert.Contains(Active(scene.tiles, TRANSPARENTS), l_b => l_b.tile1 == l_pair[0] && l_b.tile2 == l_pair[1]);
					// a shuffle rebuilds the symbols, ending their animations
					Assert.True(log.Last() == "uv" || Active(scene.symbols, DYNAMICS).Any(l_b => l_b.tile1 == l_pair[0] && l_b.tile2 == l_pair[1]));
					// 0.3 s between pairs keeps several animations running at once.
					TestWorld.Run(0.3f);
				}
			});
			Assert.Equal(MahjongManager.GameState.WON, MahjongManager.Instance.GetGameState());
			Assert.Contains("won", log);
			Assert.Equal(72, log.Count(l_l => l_l.StartsWith("assoc")));
			// The won game keeps its grid object, with all 144 tiles and none resting.
			Assert.Same(l_grid, MahjongManager.Instance.mahjongGrid);
			Assert.Equal((144, 0), (l_grid.getCountOfTiles(), l_grid.commandGetCountOfRestingTiles()));
			float l_time = MahjongManager.Instance.GetCurrentTime();
			string l_shown = scene.scoreAndTime.timeLabel.text;
			// the boards' animations run to their end; the game's time stays that of the win
			TestWorld.Run(3f);
			// After 3 s no board in any pool is still active.
			Assert.Empty(new string[] { OPAQUES, TRANSPARENTS, COMBOS }.SelectMany(l_p => Active(scene.tiles, l_p)).Concat(Active(scene.symbols, DYNAMICS)).Concat(Active(scene.symbols, COMBOS)));
			Assert.Equal((l_time, l_shown), (MahjongManager.Instance.GetCurrentTime(), scene.scoreAndTime.timeLabel.text));
			// The win stored exactly one statistics line for the current player, with the whole
			// seconds of the game time.
			Assert.Equal((int)l_time, StatisticEntry.CreateFromString(PlayerPrefs.GetString(GlobalUtils.GetPlayerStatisticsRegistryEntry(UserPreferences.GetCurrentPlayerID())).Split('\n').Single()).GetTime());
			Assert.DoesNotContain("No room", l_logs);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
