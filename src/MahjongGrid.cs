using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The rules of one game: the layout (x, y, z in half-tile units), the faces dealt by a seed, the
/// free rule, associations and their undo, advices, shuffles, the selected tile and the combo list.
/// </summary>
public class MahjongGrid
{
	// Board events the renderers name
	public enum BoardEvent
	{
		BOARD_EVENT_NEW_ADVICE,
		BOARD_EVENT_NEW_ASSOCIATION,
		BOARD_EVENT_UNUSED,
		BOARD_EVENT_NEW_PARTIALLY_SELECTED,
		BOARD_EVENT_UNDO,
		BOARD_EVENT_COMBO,
	}

	public const int MAX_TILES = 144;

	// Types whose faces all match each other (values 1-4, once each)
	public const int TYPE_ANY_MATCH_1 = 6;
	public const int TYPE_ANY_MATCH_2 = 7;

	// Last advice given to the player, -1 when none
	public int resultLastAdviceTile1 = -1;
	public int resultLastAdviceTile2 = -1;

	private int[] tilesX = new int[0];
	private int[] tilesY = new int[0];
	private int[] tilesZ = new int[0];
	private int[] tilesType = new int[0];
	private int[] tilesValue = new int[0];
	private bool[] tilesAssociated = new bool[0];
	private int countOfTiles = 0;

	private int seed = 0;
	private Random random = new Random(0);

	// Associations made, in order, as tile pairs
	private List<Pair<int, int>> associations = new List<Pair<int, int>>();
	// Pairs of the current combo chain
	private List<Pair<int, int>> comboList = new List<Pair<int, int>>();
	private int selectedTile = -1;
	private int adviceIndex = 0;

	// Builds the grid from a layout text and deals it with the seed
	public MahjongGrid(string p_layoutDescription, int p_seed)
	{
		commandLoadLayout(p_layoutDescription);
		commandDeal(p_seed);
	}

	#region layout and deal

	// Reads one tile a line, "x,y,z"; keeps at most 144 tiles and an even count
	private void commandLoadLayout(string p_layoutDescription)
	{
		List<int[]> l_tiles = new List<int[]>();
		if (p_layoutDescription != null)
		{
			string[] l_lines = p_layoutDescription.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string l_line in l_lines)
			{
				string[] l_parts = l_line.Split(new char[] { ',', ';', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				int l_x, l_y, l_z;
				if (l_parts.Length >= 3
				    && int.TryParse(l_parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out l_x)
				    && int.TryParse(l_parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out l_y)
				    && int.TryParse(l_parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out l_z))
				{
					if (l_tiles.Count < MAX_TILES)
					{
						l_tiles.Add(new int[] { l_x, l_y, l_z });
					}
				}
			}
		}
		// Tiles go by pairs
		if ((l_tiles.Count & 1) != 0)
		{
			l_tiles.RemoveAt(l_tiles.Count - 1);
		}

		countOfTiles = l_tiles.Count;
		tilesX = new int[countOfTiles];
		tilesY = new int[countOfTiles];
		tilesZ = new int[countOfTiles];
		tilesType = new int[countOfTiles];
		tilesValue = new int[countOfTiles];
		tilesAssociated = new bool[countOfTiles];
		for (int l_i = 0; l_i < countOfTiles; ++l_i)
		{
			tilesX[l_i] = l_tiles[l_i][0];
			tilesY[l_i] = l_tiles[l_i][1];
			tilesZ[l_i] = l_tiles[l_i][2];
		}
	}

	// Deals the faces: whole matching pairs picked by the seed, then permuted by the seed
	private void commandDeal(int p_seed)
	{
		seed = p_seed;
		random = new Random(p_seed);

		// Every face pair of a full set, 72 of them
		List<int[]> l_pairs = new List<int[]>();
		for (int l_type = 1; l_type <= 5; ++l_type)
		{
			int l_maxValue = (l_type <= 3) ? 9 : ((l_type == 4) ? 4 : 3);
			for (int l_value = 1; l_value <= l_maxValue; ++l_value)
			{
				l_pairs.Add(new int[] { l_type, l_value, l_type, l_value });
				l_pairs.Add(new int[] { l_type, l_value, l_type, l_value });
			}
		}
		for (int l_type = TYPE_ANY_MATCH_1; l_type <= TYPE_ANY_MATCH_2; ++l_type)
		{
			l_pairs.Add(new int[] { l_type, 1, l_type, 2 });
			l_pairs.Add(new int[] { l_type, 3, l_type, 4 });
		}
		Shuffle(l_pairs);

		List<int[]> l_faces = new List<int[]>();
		for (int l_i = 0; l_i < countOfTiles / 2; ++l_i)
		{
			l_faces.Add(new int[] { l_pairs[l_i][0], l_pairs[l_i][1] });
			l_faces.Add(new int[] { l_pairs[l_i][2], l_pairs[l_i][3] });
		}
		Shuffle(l_faces);

		for (int l_i = 0; l_i < countOfTiles; ++l_i)
		{
			tilesType[l_i] = l_faces[l_i][0];
			tilesValue[l_i] = l_faces[l_i][1];
			tilesAssociated[l_i] = false;
		}
		associations.Clear();
		comboList.Clear();
		selectedTile = -1;
		ResetAdvice();
	}

	private void Shuffle<T>(List<T> p_list)
	{
		for (int l_i = p_list.Count - 1; l_i > 0; --l_i)
		{
			int l_j = random.Next(l_i + 1);
			T l_swap = p_list[l_i];
			p_list[l_i] = p_list[l_j];
			p_list[l_j] = l_swap;
		}
	}

	public int getSeed()
	{
		return seed;
	}

	#endregion

	#region tiles

	public int getCountOfTiles()
	{
		return countOfTiles;
	}

	private bool IsInRange(int p_tile)
	{
		return p_tile >= 0 && p_tile < countOfTiles;
	}

	public int getXOfTileAt(int p_tile)
	{
		return tilesX[p_tile];
	}

	public int getYOfTileAt(int p_tile)
	{
		return tilesY[p_tile];
	}

	public int getZOfTileAt(int p_tile)
	{
		return tilesZ[p_tile];
	}

	// 1..7, indexes ThemeManager.UV_SYMBOLS_U/V
	public int getTypeOfTileAt(int p_tile)
	{
		return tilesType[p_tile];
	}

	// From 1
	public int getValueOfTileAt(int p_tile)
	{
		return tilesValue[p_tile];
	}

	// Same face, or both of one of the two "any match" types
	public bool isTileMatching(int p_tile1, int p_tile2)
	{
		if (!IsInRange(p_tile1) || !IsInRange(p_tile2) || p_tile1 == p_tile2)
		{
			return false;
		}
		return IsFaceMatching(tilesType[p_tile1], tilesValue[p_tile1], tilesType[p_tile2], tilesValue[p_tile2]);
	}

	private static bool IsFaceMatching(int p_type1, int p_value1, int p_type2, int p_value2)
	{
		if (p_type1 != p_type2)
		{
			return false;
		}
		return p_type1 == TYPE_ANY_MATCH_1 || p_type1 == TYPE_ANY_MATCH_2 || p_value1 == p_value2;
	}

	// Out of range counts as associated, so nothing is restored for it
	public bool isTileAssociated(int p_tile)
	{
		return !IsInRange(p_tile) || tilesAssociated[p_tile];
	}

	// True when both tiles overlap in the plane
	private bool IsOverlapping(int p_tile1, int p_tile2)
	{
		return Math.Abs(tilesX[p_tile1] - tilesX[p_tile2]) < 2 && Math.Abs(tilesY[p_tile1] - tilesY[p_tile2]) < 2;
	}

	// Free: no tile above overlaps it, and its left or right side is open on its own layer
	public bool isTileFree(int p_tile)
	{
		if (!IsInRange(p_tile) || tilesAssociated[p_tile])
		{
			return false;
		}
		bool l_isLeftBlocked = false;
		bool l_isRightBlocked = false;
		for (int l_i = 0; l_i < countOfTiles; ++l_i)
		{
			if (l_i == p_tile || tilesAssociated[l_i])
			{
				continue;
			}
			if (tilesZ[l_i] > tilesZ[p_tile])
			{
				if (IsOverlapping(l_i, p_tile))
				{
					return false;
				}
			}
			else if (tilesZ[l_i] == tilesZ[p_tile] && Math.Abs(tilesY[l_i] - tilesY[p_tile]) < 2)
			{
				int l_dx = tilesX[l_i] - tilesX[p_tile];
				if (l_dx < 0 && l_dx >= -2)
				{
					l_isLeftBlocked = true;
				}
				else if (l_dx > 0 && l_dx <= 2)
				{
					l_isRightBlocked = true;
				}
			}
		}
		return !(l_isLeftBlocked && l_isRightBlocked);
	}

	// Free and not associated (out of range: false)
	public bool isTileAssociable(int p_tile)
	{
		return isTileFree(p_tile);
	}

	// True when a tile of that layer covers the half-tile cell (p_cx..p_cx+1, p_cy..p_cy+1)
	private bool IsCellOccupied(int p_z, int p_cx, int p_cy)
	{
		for (int l_i = 0; l_i < countOfTiles; ++l_i)
		{
			if (!tilesAssociated[l_i] && tilesZ[l_i] == p_z
			    && p_cx >= tilesX[l_i] - 1 && p_cx <= tilesX[l_i]
			    && p_cy >= tilesY[l_i] - 1 && p_cy <= tilesY[l_i])
			{
				return true;
			}
		}
		return false;
	}

	// 3 bits for one side: bit 0 and bit 1 for the two cells along it, bit 2 for the cell past its end
	// (0 when both cells along it are taken)
	private int SideMask(int p_z, int p_cx1, int p_cy1, int p_cx2, int p_cy2, int p_cx3, int p_cy3)
	{
		int l_mask = 0;
		if (!IsCellOccupied(p_z, p_cx1, p_cy1))
		{
			l_mask |= 1;
		}
		if (!IsCellOccupied(p_z, p_cx2, p_cy2))
		{
			l_mask |= 2;
		}
		// The corner counts only for a side that is open
		if (l_mask != 0 && !IsCellOccupied(p_z, p_cx3, p_cy3))
		{
			l_mask |= 4;
		}
		return l_mask;
	}

	// Four 3-bit nibbles, left << 12 | right << 8 | down << 4 | up, set for the empty neighbouring
	// cells of that side on the tile's own layer (y grows downwards); 0 when surrounded
	public int getShadowMasks(int p_tile)
	{
		if (!IsInRange(p_tile) || tilesAssociated[p_tile])
		{
			return 0;
		}
		int l_x = tilesX[p_tile];
		int l_y = tilesY[p_tile];
		int l_z = tilesZ[p_tile];
		int l_left = SideMask(l_z, l_x - 2, l_y - 1, l_x - 2, l_y, l_x - 2, l_y + 1);
		int l_right = SideMask(l_z, l_x + 1, l_y - 1, l_x + 1, l_y, l_x + 1, l_y + 1);
		int l_down = SideMask(l_z, l_x - 1, l_y + 1, l_x, l_y + 1, l_x + 1, l_y + 1);
		int l_up = SideMask(l_z, l_x - 1, l_y - 2, l_x, l_y - 2, l_x + 1, l_y - 2);
		return (l_left << 12) | (l_right << 8) | (l_down << 4) | l_up;
	}

	#endregion

	#region associations

	// Associates two matching free tiles; false when not allowed
	public bool commandAssociate(int p_tile1, int p_tile2)
	{
		if (!isTileAssociable(p_tile1) || !isTileAssociable(p_tile2) || !isTileMatching(p_tile1, p_tile2))
		{
			return false;
		}
		tilesAssociated[p_tile1] = true;
		tilesAssociated[p_tile2] = true;
		associations.Add(new Pair<int, int>(p_tile1, p_tile2));
		if (selectedTile == p_tile1 || selectedTile == p_tile2)
		{
			selectedTile = -1;
		}
		ResetAdvice();
		return true;
	}

	// Undoes the last association; false when there is none
	public bool commandUndoLastAssociation(out int p_tile1, out int p_tile2)
	{
		p_tile1 = -1;
		p_tile2 = -1;
		if (associations.Count == 0)
		{
			return false;
		}
		Pair<int, int> l_last = associations[associations.Count - 1];
		associations.RemoveAt(associations.Count - 1);
		p_tile1 = l_last.First;
		p_tile2 = l_last.Second;
		tilesAssociated[p_tile1] = false;
		tilesAssociated[p_tile2] = false;
		commandRemoveFromComboList(p_tile1, p_tile2);
		// A selected tile may now be covered
		if (selectedTile != -1 && !isTileAssociable(selectedTile))
		{
			selectedTile = -1;
		}
		ResetAdvice();
		return true;
	}

	public int getCountOfAssociations()
	{
		return associations.Count;
	}

	// Tiles left on the board
	public int commandGetCountOfRestingTiles()
	{
		int l_count = 0;
		for (int l_i = 0; l_i < countOfTiles; ++l_i)
		{
			if (!tilesAssociated[l_i])
			{
				++l_count;
			}
		}
		return l_count;
	}

	// Tiles left that match this tile's face, the tile included (4, 2 or 0)
	public int commandGetCountOfRestingTiles(int p_tile)
	{
		if (!IsInRange(p_tile))
		{
			return 0;
		}
		int l_count = 0;
		for (int l_i = 0; l_i < countOfTiles; ++l_i)
		{
			if (!tilesAssociated[l_i] && IsFaceMatching(tilesType[p_tile], tilesValue[p_tile], tilesType[l_i], tilesValue[l_i]))
			{
				++l_count;
			}
		}
		return l_count;
	}

	#endregion

	#region advices

	private void ResetAdvice()
	{
		adviceIndex = 0;
		resultLastAdviceTile1 = -1;
		resultLastAdviceTile2 = -1;
	}

	// Every pair of free matching tiles, in tile order
	private List<Pair<int, int>> GetFreePairs()
	{
		List<int> l_free = new List<int>();
		for (int l_i = 0; l_i < countOfTiles; ++l_i)
		{
			if (isTileAssociable(l_i))
			{
				l_free.Add(l_i);
			}
		}
		List<Pair<int, int>> l_pairs = new List<Pair<int, int>>();
		for (int l_i = 0; l_i < l_free.Count; ++l_i)
		{
			for (int l_j = l_i + 1; l_j < l_free.Count; ++l_j)
			{
				if (isTileMatching(l_free[l_i], l_free[l_j]))
				{
					l_pairs.Add(new Pair<int, int>(l_free[l_i], l_free[l_j]));
				}
			}
		}
		return l_pairs;
	}

	// Number of free matching pairs; a player's request (true) puts the next one in resultLastAdviceTile1/2
	public int commandAddNewAdvices(bool p_isPlayerRequest)
	{
		List<Pair<int, int>> l_pairs = GetFreePairs();
		if (p_isPlayerRequest)
		{
			if (l_pairs.Count > 0)
			{
				Pair<int, int> l_pair = l_pairs[adviceIndex % l_pairs.Count];
				++adviceIndex;
				resultLastAdviceTile1 = l_pair.First;
				resultLastAdviceTile2 = l_pair.Second;
			}
			else
			{
				resultLastAdviceTile1 = -1;
				resultLastAdviceTile2 = -1;
			}
		}
		return l_pairs.Count;
	}

	#endregion

	#region shuffle

	// A shuffle can give a free pair only when two tiles at least are free
	public bool isShuffleUseful()
	{
		int l_free = 0;
		for (int l_i = 0; l_i < countOfTiles; ++l_i)
		{
			if (isTileAssociable(l_i) && ++l_free >= 2)
			{
				return true;
			}
		}
		return false;
	}

	// Permutes the faces of the tiles left; when possible a free matching pair is ensured. Returns
	// true when a free pair exists afterwards.
	public bool commandShuffle()
	{
		List<int> l_resting = new List<int>();
		List<int[]> l_faces = new List<int[]>();
		for (int l_i = 0; l_i < countOfTiles; ++l_i)
		{
			if (!tilesAssociated[l_i])
			{
				l_resting.Add(l_i);
				l_faces.Add(new int[] { tilesType[l_i], tilesValue[l_i] });
			}
		}
		Shuffle(l_faces);
		for (int l_i = 0; l_i < l_resting.Count; ++l_i)
		{
			tilesType[l_resting[l_i]] = l_faces[l_i][0];
			tilesValue[l_resting[l_i]] = l_faces[l_i][1];
		}
		selectedTile = -1;
		comboList.Clear();
		ResetAdvice();

		if (commandAddNewAdvices(false) == 0 && isShuffleUseful())
		{
			// Move a face matching the first free tile onto a second free tile
			int l_free1 = -1;
			int l_free2 = -1;
			for (int l_i = 0; l_i < countOfTiles; ++l_i)
			{
				if (isTileAssociable(l_i))
				{
					if (l_free1 == -1)
					{
						l_free1 = l_i;
					}
					else
					{
						l_free2 = l_i;
						break;
					}
				}
			}
			for (int l_i = 0; l_i < l_resting.Count; ++l_i)
			{
				int l_tile = l_resting[l_i];
				if (l_tile != l_free1 && isTileMatching(l_tile, l_free1))
				{
					int l_type = tilesType[l_tile];
					int l_value = tilesValue[l_tile];
					tilesType[l_tile] = tilesType[l_free2];
					tilesValue[l_tile] = tilesValue[l_free2];
					tilesType[l_free2] = l_type;
					tilesValue[l_free2] = l_value;
					break;
				}
			}
		}
		return commandAddNewAdvices(false) > 0;
	}

	#endregion

	#region selection and combo list

	// -1 when none
	public int getSelectedTile()
	{
		return selectedTile;
	}

	public void setSelectedTile(int p_tile)
	{
		selectedTile = IsInRange(p_tile) ? p_tile : -1;
	}

	public bool isTileInComboList(int p_tile)
	{
		foreach (Pair<int, int> l_pair in comboList)
		{
			if (l_pair.First == p_tile || l_pair.Second == p_tile)
			{
				return true;
			}
		}
		return false;
	}

	public void commandInsertIntoComboList(int p_tile1, int p_tile2)
	{
		comboList.Add(new Pair<int, int>(p_tile1, p_tile2));
	}

	public void commandRemoveFromComboList(int p_tile1, int p_tile2)
	{
		comboList.RemoveAll(l_pair => (l_pair.First == p_tile1 && l_pair.Second == p_tile2) || (l_pair.First == p_tile2 && l_pair.Second == p_tile1));
	}

	public void commandClearComboList()
	{
		comboList.Clear();
	}

	public int getCountOfComboList()
	{
		return comboList.Count;
	}

	#endregion
}
