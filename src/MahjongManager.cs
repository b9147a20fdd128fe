/*
 * Runs one Mahjong game at a time on top of MahjongGrid and talks to the rest of the scene only
 * through MessageDispatcher messages. At Start it loads the themes; the first successful
 * MessageThemeLoaded picks the last layout played, and posts MessageLoadNewGameLayout, then
 * MessageCreateNewGameFromCurrentLayout with a fresh seed, each handled back in OnMessage.
 * CreateNewGame builds and centres the grid, resets the score, clock and combo state, and
 * announces the board. After that, Update advances the clock, ends late combo chains and turns
 * mouse clicks into selections and associations. After each deal, association or undo, the board
 * is checked for a stuck position, which is shuffled or lost.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The main scene script: starts the game (themes, statistics, last layout played), builds each new
/// grid and plays it (clicks, associations, combos, undo, advice cost, pause, shuffles, won, lost,
/// score and time).
/// </summary>
public class MahjongManager : MonoBehaviour, IMessageObserver
{
	/// <summary>
	/// NONE until the first grid is built; WON and LOST stop the game clock, combo timing and
	/// clicks in Update, and undo.
	/// </summary>
	public enum GameState
	{
		NONE,
		PLAYING,
		WON,
		LOST,
	}

	// Points of one association
	public const int SCORE_ASSOCIATION = 20;
	// Points taken by the advice button
	public const int SCORE_ADVICE_COST = 50;
	// A combo of n pairs gives COMBO_BONUS * (n - 1): 100, 200, 300 (a high combo) from 4 pairs...
	public const int SCORE_COMBO_BONUS = 100;
	// Game seconds within which the next association continues the chain
	public const float COMBO_DELAY = 4.0f;
	// Pairs the combo column can hold
	public const int COMBO_LIST_MAX = 9;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this object.
	/// </summary>
	public static MahjongManager Instance { get; private set; }
	// Seconds the boards are animated by: the game's clock (stopped by a pause), which runs on
	// once the game has ended
	public float AnimationTime { get; private set; }

	// Set by the scene
	public Camera boardCamera;
	public GameObject mainToolBar;
	public GameObject playerStatisticsEvaluator;

	/// <summary>
	/// Null until the first layout with tiles is dealt; a layout without tiles leaves the previous
	/// grid in place.
	/// </summary>
	public MahjongGrid mahjongGrid;

	// Tile world placement: x = l_xStart + l_xInc * gridX (y grows downwards, z towards the camera)
	public float l_xInc = 26f;
	/// <summary>
	/// Negative so that a larger grid y lands lower in the world: with l_yStart 0, grid y 4 gives
	/// world y -136.
	/// </summary>
	public float l_yInc = -34f;
	public float l_zInc = -10f;
	public float l_xStart = 0f;
	public float l_yStart = 0f;
	public float l_zStart = 0f;

	// World centres of the tiles on the static board, filled by the tiles renderer
	public List<Vector3> tilesWorldCenterCache = new List<Vector3>();

	private MainToolbarController _mainToolBar;
	private PlayerStatisticsEvaluator _statisticsEvaluator;

	private GameState gameState = GameState.NONE;
	private bool isPaused = false;
	private bool isFirstLayoutStarted = false;
	private bool isHighlighting = false;
	private float currentTime = 0f;
	private int currentScore = 0;
	/// <summary>
	/// int.MinValue makes the first PostScore of a game post even a score of 0.
	/// </summary>
	private int lastPostedScore = int.MinValue;

	// Current layout
	private int layoutIndex = -1;
	private string layoutName;
	private string layoutDescription;

	// Points of each association, undone from the top
	private Stack<int> associationPoints = new Stack<int>();
	// Current combo chain
	private int comboCount = 0;
	private float lastAssociationTime = 0f;
	/// <summary>
	/// The first pair of a chain waits here and enters the combo list only once a second pair joins
	/// the chain.
	/// </summary>
	private Pair<int, int> comboFirstPair;

	/// <summary>
	/// Unseeded, so each layout load deals with a different seed.
	/// </summary>
	private System.Random seedGenerator = new System.Random();

	#region Unity

	private void Awake()
	{
		Instance = this;

		if (mainToolBar != null)
		{
			_mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
		}
		if (playerStatisticsEvaluator != null)
		{
			_statisticsEvaluator = playerStatisticsEvaluator.GetComponent<PlayerStatisticsEvaluator>();
		}

		// These six message types are the ones OnMessage dispatches on; attaching in Awake lets
		// messages posted from other scripts' Start methods reach this object.
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageThemeLoaded));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageLoadNewGameLayout));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageCreateNewGameFromCurrentLayout));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongAskForUndo));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGamePause));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageShowSpecifiedGameAdvice));
	}

	// Everyone has attached to the messages by now: load the theme, the last layout follows
	private void Start()
	{
		// Statistics of the current player for the evaluator
		if (_statisticsEvaluator != null)
		{
			// The evaluator's Initialize is handed over as the callback that receives the current
			// player's statistics.
			StatisticsManager.Instance.GetPlayerStatistics(UserPreferences.GetCurrentPlayerID(), _statisticsEvaluator.Initialize);
		}

		ThemeManager l_themeManager = ThemeManager.Instance;
		if (l_themeManager != null)
		{
			// Default textures come first, then the theme list; a successful MessageThemeLoaded
			// then starts the first layout through OnMessage.
			l_themeManager.loadDefaultTextures();
			l_themeManager.loadAvailableThemes();
			l_themeManager.SetIsFirstLoadingDone();
		}
	}

	private void OnDestroy()
	{
		MessageDispatcher.Instance.detachObserver(this);
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void Update()
	{
		// Only a pause or a missing grid stops this clock, so board animations keep running after
		// WON or LOST while currentTime is frozen.
		AnimationTime += (isPaused || mahjongGrid == null) ? 0f : Time.deltaTime;
		if (gameState != GameState.PLAYING || isPaused || mahjongGrid == null)
		{
			return;
		}

		currentTime += Time.deltaTime;
		// Posted every playing frame, so the time display never waits for an event.
		MessageDispatcher.Instance.postMessage(MessageMahjongGameTimeUpdated.Create(currentTime));

		// The chain ends when no association came in time
		if (comboCount > 0 && currentTime - lastAssociationTime > COMBO_DELAY)
		{
			// Ending the chain here gives its bonus, for example 200 points for a chain of 3
			// pairs.
			EndComboChain();
		}

		// Clicks are ignored while the toolbar's closing stack holds an open dialog.
		if (Input.GetMouseButtonDown(0) && !IsDialogOpen())
		{
			OnClick(Input.mousePosition);
		}
	}

	#endregion

	#region Accessors

	// Game seconds, pauses excluded
	public float GetCurrentTime()
	{
		return currentTime;
	}

	public int GetCurrentScore()
	{
		return currentScore;
	}

	public GameState GetGameState()
	{
		return gameState;
	}

	// World centre of a tile's face
	public Vector3 GetTileWorldCenter(int p_tile)
	{
		// For example l_xStart 148, l_xInc 26 and grid x 4 give world x 252.
		return new Vector3(l_xStart + l_xInc * mahjongGrid.getXOfTileAt(p_tile),
		                   l_yStart + l_yInc * mahjongGrid.getYOfTileAt(p_tile),
		                   l_zStart + l_zInc * mahjongGrid.getZOfTileAt(p_tile));
	}

	private bool IsDialogOpen()
	{
		return _mainToolBar != null && _mainToolBar.GetClosingStackSize() > 0;
	}

	#endregion

	#region Messages

	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		Type l_type = p_msg.GetType();
		if (l_type == typeof(MessageThemeLoaded))
		{
			// Only the first successful theme load starts a layout; later theme loads keep the
			// game in progress.
			if (((MessageThemeLoaded)p_msg).isSuccess && !isFirstLayoutStarted)
			{
				isFirstLayoutStarted = true;
				StartLastLayoutPlayed();
			}
		}
		else if (l_type == typeof(MessageLoadNewGameLayout))
		{
			MessageLoadNewGameLayout l_msg = (MessageLoadNewGameLayout)p_msg;
			OnLoadNewGameLayout(l_msg.layoutIndex, l_msg.layoutName, l_msg.layoutDescription);
		}
		else if (l_type == typeof(MessageCreateNewGameFromCurrentLayout))
		{
			// The seed comes from the message, so the same seed on the same layout deals the same
			// faces.
			CreateNewGame(((MessageCreateNewGameFromCurrentLayout)p_msg).seed);
		}
		else if (l_type == typeof(MessageMahjongAskForUndo))
		{
			OnUndo();
		}
		else if (l_type == typeof(MessageMahjongGamePause))
		{
			// A pause freezes currentTime and AnimationTime and makes Update skip clicks, and
			// OnUndo does nothing while it lasts.
			isPaused = ((MessageMahjongGamePause)p_msg).isActivatePause;
		}
		else if (l_type == typeof(MessageShowSpecifiedGameAdvice))
		{
			// The advice costs points
			if (gameState == GameState.PLAYING)
			{
				// The advice is charged only while playing and is shown as a -50 score change.
				AddScore(-SCORE_ADVICE_COST, true);
			}
		}
	}

	#endregion

	#region New game

	// Starts the layout played last, found by name in the current theme, else by index
	private void StartLastLayoutPlayed()
	{
		ThemeManager l_themeManager = ThemeManager.Instance;
		int l_index = l_themeManager.GetThemeLayoutIndex(UserPreferences.GetLastLayoutPlayedName());
		// A negative index means the stored name was not found in the current theme; the stored
		// index is then clamped into 0..49.
		if (l_index < 0)
		{
			l_index = Mathf.Clamp(UserPreferences.GetLastLayoutPlayedIndex(), 0, GlobalUtils.LAYOUT_COUNT_PER_THEME - 1);
		}
		string l_name = l_themeManager.GetThemeLayoutName(l_index);
		string l_description = l_themeManager.GetThemeLayoutDescription(l_index);
		MessageDispatcher.Instance.postMessage(MessageLoadNewGameLayout.Create(l_index, l_name, l_description));
	}

	private void OnLoadNewGameLayout(int p_index, string p_name, string p_description)
	{
		layoutIndex = p_index;
		layoutName = p_name;
		layoutDescription = p_description;
		// The layout text is saved as its CRC-32 written in decimal, next to the index and the
		// name.
		UserPreferences.SetLastLayoutPlayed(p_index, p_name, ComputeCRC32(p_description).ToString());

		// The game is created through a message rather than a direct call, so other observers of
		// it see the new seed too.
		MessageDispatcher.Instance.postMessage(MessageCreateNewGameFromCurrentLayout.Create(seedGenerator.Next()));
	}

	// Builds the grid of the current layout with that seed, centres it and announces it
	private void CreateNewGame(int p_seed)
	{
		if (layoutDescription == null)
		{
			Debug.LogError("MahjongManager: no layout to start");
			return;
		}
		MahjongGrid l_grid = new MahjongGrid(layoutDescription, p_seed);
		// Returning before mahjongGrid is assigned keeps the previous game and its state
		// unchanged.
		if (l_grid.getCountOfTiles() == 0)
		{
			Debug.LogError("MahjongManager: layout " + layoutName + " has no tile");
			return;
		}
		mahjongGrid = l_grid;

		gameState = GameState.PLAYING;
		isPaused = false;
		isHighlighting = false;
		currentTime = 0f;
		AnimationTime = 0f;
		currentScore = 0;
		lastPostedScore = int.MinValue;
		associationPoints.Clear();
		comboCount = 0;
		comboFirstPair = null;

		// Centring comes before the announcements below, because GetTileWorldCenter depends on
		// l_xStart and l_yStart.
		CenterGrid();

		// Components are initialised before shadows are computed and before the grid is declared
		// ready; score, time and resting count follow.
		MessageDispatcher.Instance.postMessage(MessageInitializeGameComponents.Create());
		MessageDispatcher.Instance.postMessage(MessageComputeNewGameShadows.Create());
		MessageDispatcher.Instance.postMessage(MessageMahjongGridReadyToBePlayed.Create());
		PostScore();
		MessageDispatcher.Instance.postMessage(MessageMahjongGameTimeUpdated.Create(currentTime));
		MessageDispatcher.Instance.postMessage(MessageMahjongGameRestingTiles.Create(mahjongGrid.commandGetCountOfRestingTiles()));

		// A fresh deal may have no free matching pair, so it can be shuffled, or lost, at once.
		CheckForStuckGame();
	}

	// Puts the middle of the layout at the middle of the board camera's view
	private void CenterGrid()
	{
		// The grid has at least one tile here, so the bounds always get real values.
		int l_minX = int.MaxValue, l_maxX = int.MinValue, l_minY = int.MaxValue, l_maxY = int.MinValue;
		for (int l_i = 0, l_n = mahjongGrid.getCountOfTiles(); l_i < l_n; ++l_i)
		{
			l_minX = Math.Min(l_minX, mahjongGrid.getXOfTileAt(l_i));
			l_maxX = Math.Max(l_maxX, mahjongGrid.getXOfTileAt(l_i));
			l_minY = Math.Min(l_minY, mahjongGrid.getYOfTileAt(l_i));
			l_maxY = Math.Max(l_maxY, mahjongGrid.getYOfTileAt(l_i));
		}
		// Without a board camera the centre falls back to a fixed point.
		Vector3 l_center = (boardCamera != null) ? boardCamera.transform.position : new Vector3(512f, 384f, 0f);
		// Example: x from 0 to 28 with l_xInc 26 and a centre x of 512 gives 512 - 26 * 14 = 148;
		// y from 0 to 14 with l_yInc -34 and centre 384 gives 384 + 238 = 622.
		l_xStart = l_center.x - l_xInc * (l_minX + l_maxX) * 0.5f;
		l_yStart = l_center.y - l_yInc * (l_minY + l_maxY) * 0.5f;
		l_zStart = 0f;
	}

	// CRC-32 of the layout text
	private static uint ComputeCRC32(string p_text)
	{
		// Standard reflected CRC-32 over the UTF-8 bytes, one bit at a time, with the usual
		// initial value and final inversion.
		uint l_crc = 0xFFFFFFFF;
		byte[] l_bytes = Encoding.UTF8.GetBytes(p_text ?? string.Empty);
		foreach (byte l_byte in l_bytes)
		{
			l_crc ^= l_byte;
			for (int l_bit = 0; l_bit < 8; ++l_bit)
			{
				l_crc = ((l_crc & 1) != 0) ? ((l_crc >> 1) ^ 0xEDB88320) : (l_crc >> 1);
			}
		}
		return ~l_crc;
	}

	#endregion

	#region Playing

	// Topmost tile left under the screen point, -1 when none
	public int GetTileAtScreenPoint(Vector3 p_screenPoint)
	{
		if (mahjongGrid == null || boardCamera == null)
		{
			return -1;
		}
		Vector3 l_world = boardCamera.ScreenToWorldPoint(p_screenPoint);
		int l_result = -1;
		for (int l_i = 0, l_n = mahjongGrid.getCountOfTiles(); l_i < l_n; ++l_i)
		{
			if (mahjongGrid.isTileAssociated(l_i))
			{
				continue;
			}
			Vector3 l_center = GetTileWorldCenter(l_i);
			// The box reaches one full grid step each way, half a tile's two-step width; among
			// overlapping hits the highest layer wins, and on equal layers the lower index is
			// kept.
			if (Mathf.Abs(l_world.x - l_center.x) <= Mathf.Abs(l_xInc) && Mathf.Abs(l_world.y - l_center.y) <= Mathf.Abs(l_yInc)
			    && (l_result == -1 || mahjongGrid.getZOfTileAt(l_i) > mahjongGrid.getZOfTileAt(l_result)))
			{
				l_result = l_i;
			}
		}
		return l_result;
	}

	private void OnClick(Vector3 p_screenPoint)
	{
		// Highlighted tiles last until the next click
		if (isHighlighting)
		{
			// Any click, even one on empty space, clears the highlight left by a blocked click.
			isHighlighting = false;
			MessageDispatcher.Instance.postMessage(MessageMahjongGameHighlightBorderTiles.Create(false));
		}

		int l_tile = GetTileAtScreenPoint(p_screenPoint);
		if (l_tile < 0)
		{
			return;
		}

		// A covered or hemmed-in tile is never selected; the player gets the error sound and the
		// free tiles are highlighted.
		if (!mahjongGrid.isTileAssociable(l_tile))
		{
			// Blocked: show the free tiles
			MessageDispatcher.Instance.postMessage(MessageMahjongEventFailedToSelect.Create(l_tile));
			PlayFx(ThemeStructure.GAMEEVENT_FX_WRONG_ACTION);
			isHighlighting = true;
			MessageDispatcher.Instance.postMessage(MessageMahjongGameHighlightBorderTiles.Create(true));
			return;
		}

		int l_selected = mahjongGrid.getSelectedTile();
		// Clicking the selected tile again deselects it.
		if (l_selected == l_tile)
		{
			mahjongGrid.setSelectedTile(-1);
		}
		else if (l_selected >= 0 && mahjongGrid.isTileMatching(l_selected, l_tile))
		{
			Associate(l_selected, l_tile);
		}
		else
		{
			// A non-matching second tile is reported as an invalid association and then becomes
			// the new selection.
			if (l_selected >= 0)
			{
				MessageDispatcher.Instance.postMessage(MessageMahjongEventNewInvalidAssociation.Create(l_selected, l_tile));
			}
			mahjongGrid.setSelectedTile(l_tile);
			PlayFx(ThemeStructure.GAMEEVENT_FX_HIGH_SELECTION);
			MessageDispatcher.Instance.postMessage(MessageMahjongEventNewTilePartiallySelected.Create(l_tile));
			MessageDispatcher.Instance.postMessage(MessageMahjongEventNewTileFullySelected.Create(l_tile));
		}
	}

	private void Associate(int p_tile1, int p_tile2)
	{
		// The grid checks the pair again; on refusal no score, sound or message is produced.
		if (!mahjongGrid.commandAssociate(p_tile1, p_tile2))
		{
			return;
		}
		// Each association's points are pushed so OnUndo can take off exactly that amount.
		associationPoints.Push(SCORE_ASSOCIATION);
		currentScore += SCORE_ASSOCIATION;

		PlayFx(ThemeStructure.GAMEEVENT_FX_TILES_ASSOCIATION);
		MessageDispatcher.Instance.postMessage(MessageMahjongEventNewAssociation.Create(p_tile1, p_tile2));
		PostScore();
		MessageDispatcher.Instance.postMessage(MessageMahjongGameRestingTiles.Create(mahjongGrid.commandGetCountOfRestingTiles()));

		// Combo chain
		if (comboCount > 0 && currentTime - lastAssociationTime <= COMBO_DELAY)
		{
			// Example: three associations each within 4 seconds of the last give counts 1, 2 and
			// 3; the held first pair enters the list at count 2, so the list holds 3 pairs.
			++comboCount;
			if (comboCount == 2)
			{
				InsertIntoComboList(comboFirstPair.First, comboFirstPair.Second);
			}
			InsertIntoComboList(p_tile1, p_tile2);
			PlayFx(ThemeStructure.GAMEEVENT_FX_TILES_COMBO);
		}
		else
		{
			// A late association first closes the old chain, with its bonus, then starts a new one
			// from this pair.
			EndComboChain();
			comboCount = 1;
			comboFirstPair = new Pair<int, int>(p_tile1, p_tile2);
		}
		// Updated only after the comparison above, so the delay is measured from the previous
		// association.
		lastAssociationTime = currentTime;

		if (mahjongGrid.commandGetCountOfRestingTiles() == 0)
		{
			OnGameWon();
		}
		else
		{
			CheckForStuckGame();
		}
	}

	private void InsertIntoComboList(int p_tile1, int p_tile2)
	{
		// The list stops at 9 pairs, but later pairs still raise comboCount and so the bonus.
		if (mahjongGrid.getCountOfComboList() < COMBO_LIST_MAX)
		{
			mahjongGrid.commandInsertIntoComboList(p_tile1, p_tile2);
			MessageDispatcher.Instance.postMessage(MessageMahjongGameTilesInsertedIntoComboList.Create(p_tile1, p_tile2));
		}
	}

	// Empties the combo list and gives the bonus of the chain
	private void EndComboChain()
	{
		// The count is taken before the reset so the bonus uses the chain's length; a chain of one
		// pair gives nothing.
		int l_count = comboCount;
		comboCount = 0;
		comboFirstPair = null;
		if (mahjongGrid != null)
		{
			mahjongGrid.commandClearComboList();
		}
		if (l_count >= 2)
		{
			AddScore(SCORE_COMBO_BONUS * (l_count - 1), true);
		}
	}

	private void OnUndo()
	{
		if (gameState != GameState.PLAYING || isPaused || mahjongGrid == null)
		{
			return;
		}
		int l_tile1;
		int l_tile2;
		// With no association to undo, only the error sound plays.
		if (!mahjongGrid.commandUndoLastAssociation(out l_tile1, out l_tile2))
		{
			PlayFx(ThemeStructure.GAMEEVENT_FX_WRONG_ACTION);
			return;
		}

		// The pair leaves the chain
		if (comboCount > 0)
		{
			// The grid has already removed the undone pair from its combo list; below two pairs
			// the rest is cleared, since a single pair is not shown.
			--comboCount;
			if (comboCount < 2)
			{
				mahjongGrid.commandClearComboList();
			}
			if (comboCount == 0)
			{
				comboFirstPair = null;
			}
		}

		MessageDispatcher.Instance.postMessage(MessageMahjongEventNewUndo.Create(l_tile1, l_tile2));
		// Only the association's own points come off; combo bonuses and advice costs stay.
		int l_points = (associationPoints.Count > 0) ? associationPoints.Pop() : 0;
		AddScore(-l_points, true);
		MessageDispatcher.Instance.postMessage(MessageMahjongGameRestingTiles.Create(mahjongGrid.commandGetCountOfRestingTiles()));
		CheckForStuckGame();
	}

	// Changes the score, tells the combo text when asked, and posts the new score
	private void AddScore(int p_points, bool p_isShown)
	{
		// Nothing keeps the score from going below zero.
		currentScore += p_points;
		if (p_isShown)
		{
			MessageDispatcher.Instance.postMessage(MessageMahjongAddScore.Create(p_points));
		}
		PostScore();
	}

	private void PostScore()
	{
		// Unchanged scores are not posted again.
		if (currentScore != lastPostedScore)
		{
			lastPostedScore = currentScore;
			MessageDispatcher.Instance.postMessage(MessageMahjongGameScoreUpdated.Create(currentScore));
		}
	}

	// No free pair left: shuffle the faces, or lose when no shuffle can help
	private void CheckForStuckGame()
	{
		// Nothing is done while a free matching pair remains, the board is empty, or the game has
		// ended.
		if (gameState != GameState.PLAYING || mahjongGrid.commandGetCountOfRestingTiles() == 0 || mahjongGrid.commandAddNewAdvices(false) > 0)
		{
			return;
		}
		// The chain is closed with its bonus before the faces change; the shuffle message goes
		// before commandShuffle and the UV update after it.
		if (mahjongGrid.isShuffleUseful())
		{
			EndComboChain();
			MessageDispatcher.Instance.postMessage(MessageMahjongGameIsBeingShuffled.Create());
			mahjongGrid.commandShuffle();
			MessageDispatcher.Instance.postMessage(MessageMahjongUpdateTilesUV.Create());
		}
		else
		{
			OnGameLost();
		}
	}

	private void OnGameWon()
	{
		// The chain bonus is added before the state changes, so it counts in the final score.
		EndComboChain();
		gameState = GameState.WON;
		PlayFx(ThemeStructure.GAMEEVENT_FX_GAME_IS_WON);
		MessageDispatcher.Instance.postMessage(MessageMahjongGamePrepareShowParticles.Create());
		MessageDispatcher.Instance.postMessage(MessageMahjongGameShowParticles.Create(true));
		MessageDispatcher.Instance.postMessage(MessageMahjongGameIsWon.Create());
	}

	private void OnGameLost()
	{
		EndComboChain();
		gameState = GameState.LOST;
		PlayFx(ThemeStructure.GAMEEVENT_FX_GAME_IS_LOST);
		MessageDispatcher.Instance.postMessage(MessageMahjongGameIsLost.Create());
	}

	private void PlayFx(string p_identifier)
	{
		// Without a theme manager or a clip for that identifier, no sound message is posted.
		AudioClip l_clip = (ThemeManager.Instance != null) ? ThemeManager.Instance.GetThemeFx(p_identifier) : null;
		if (l_clip != null)
		{
			// Only the association sound gets its own type; every other effect is posted as a
			// standard effect.
			MessagePlayAudioFx.TYPE l_type = (p_identifier == ThemeStructure.GAMEEVENT_FX_TILES_ASSOCIATION) ? MessagePlayAudioFx.TYPE.TILE_ASSOCIATION_FX : MessagePlayAudioFx.TYPE.STANDARD_FX;
			MessageDispatcher.Instance.postMessage(MessagePlayAudioFx.Create(l_clip, l_type));
		}
	}

	#endregion
}
