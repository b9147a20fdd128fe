/*
 * Builds a hard-coded asset manifest for one named theme. The constructor passes the name to
 * Initialize, which compares it exactly against six theme names; on a match it sets the file root,
 * preview, icon, size estimate and asset bundle name, and fills three dictionaries. The files
 * dictionary maps string identifiers to relative file paths; the identifiers come from the public
 * constants or from a prefix plus a number. intValues holds entry counts and floatValues holds
 * lighting figures. IsValid checks the scalar fields and that some file was registered, logging
 * every failure in one error line, and the getters hand out the fields and the live dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each instance describes one theme. The three dictionaries start empty and only Initialize adds
/// to them, so an instance holds what one matching branch added, or nothing when the name matched
/// no branch.
/// </summary>
public class ThemeStructure {

	/// <summary>
	/// Base location for this theme's files. Each branch sets it to a root that ends in a slash and
	/// names the theme folder, while every path put into files starts without a slash. It stays
	/// null when the theme name matches no branch, and IsValid reports that.
	/// </summary>
	private string httpFilesRoot;

	/// <summary>
	/// Keys of intValues. Every branch stores all four, and each count equals the number of
	/// prefixed entries the same branch adds to files. For example, halloween adds BACKGROUND_FX_1
	/// through BACKGROUND_FX_12 and stores 12 under BACKGROUND_FX_COUNT. No count is stored for
	/// layouts; every branch adds exactly LAYOUT_1 through LAYOUT_50.
	/// </summary>
	public static readonly string BACKGROUND_IMAGES_COUNT = "BACKGROUND_IMAGES_COUNT";
	public static readonly string ARRIVAL_CURVES_COUNT = "ARRIVAL_CURVES_COUNT";
	public static readonly string BACKGROUND_FX_COUNT = "BACKGROUND_FX_COUNT";
	public static readonly string BACKGROUND_MUSIC_COUNT = "BACKGROUND_MUSIC_COUNT";
	/// <summary>
	/// Keys of floatValues. Every branch stores all five with its own numbers. This class only
	/// stores them and returns them through GetFloatValuesDictionary.
	/// </summary>
	public static readonly string TILES_LIGHT_INTENSITY = "TILES_LIGHT_INTENSITY";
	public static readonly string SYMBOLS_LIGHT_INTENSITY = "SYMBOLS_LIGHT_INTENSITY";
	public static readonly string SYMBOLS_LIGHT_BUMP_RX = "SYMBOLS_LIGHT_BUMP_RX";
	public static readonly string SYMBOLS_LIGHT_BUMP_RY = "SYMBOLS_LIGHT_BUMP_RY";
	public static readonly string SYMBOLS_LIGHT_BUMP_DELTA = "SYMBOLS_LIGHT_BUMP_DELTA";
	/// <summary>
	/// Fixed identifiers for event sounds in files. Each branch also registers a light-selection
	/// sound under the literal key GAMEEVENT_FX_LIGHT_SELECTION, which has no constant here, so a
	/// lookup for that sound has to use exactly that text.
	/// </summary>
	public static readonly string GAMEEVENT_FX_GAME_IS_LOST = "GAMEEVENT_FX_GAME_IS_LOST";
	public static readonly string GAMEEVENT_FX_GAME_IS_WON = "GAMEEVENT_FX_GAME_IS_WON";
	public static readonly string GAMEEVENT_FX_HIGH_SELECTION = "GAMEEVENT_FX_HIGH_SELECTION";
	public static readonly string GAMEEVENT_FX_TILE_MOUSE_OVER = "GAMEEVENT_FX_TILE_MOUSE_OVER";
	public static readonly string GAMEEVENT_FX_TILES_ASSOCIATION = "GAMEEVENT_FX_TILES_ASSOCIATION";
	public static readonly string GAMEEVENT_FX_TILES_COMBO = "GAMEEVENT_FX_TILES_COMBO";
	public static readonly string GAMEEVENT_FX_WRONG_ACTION = "GAMEEVENT_FX_WRONG_ACTION";
	/// <summary>
	/// Prefixes that get a number starting at 1 appended, so BACKGROUND_FX_ + "1" gives
	/// BACKGROUND_FX_1. Within a branch the numbers run without gaps up to the matching count, even
	/// where the file names skip numbers.
	/// </summary>
	public static readonly string BACKGROUND_FX_PREFIX = "BACKGROUND_FX_";
	public static readonly string BACKGROUND_MUSIC_PREFIX = "BACKGROUND_MUSIC_";
	public static readonly string BACKGROUND_IMAGE_PREFIX = "BACKGROUND_IMAGE_";
	/// <summary>
	/// Worked case: a zero-based layout index of 0 becomes LAYOUT_1, and index 49 becomes
	/// LAYOUT_50, the highest layout key any branch adds.
	/// </summary>
	public static readonly string LAYOUT_IDENTIFIER_PREFIX = "LAYOUT_"; // To be completed with index + 1
	public static readonly string ARRIVAL_CURVE_IDENTIFIER_PREFIX = "ARRIVAL_CURVE_"; // To be completed with index + 1
	/// <summary>
	/// Texture keys. Every branch adds TILES_DIFFUSE and TILES_BACKGROUND_DIFFUSE. Only asian,
	/// future, halloween and wonderland add TILES_BUMP, so the christmas and easter files
	/// dictionaries have no entry for that key.
	/// </summary>
	public static readonly string TILES_DIFFUSE = "TILES_DIFFUSE";
	public static readonly string TILES_BUMP = "TILES_BUMP";
	public static readonly string TILES_BACKGROUND_DIFFUSE = "TILES_BACKGROUND_DIFFUSE";
	public static readonly string TILES_BACKGROUND_BUMP = "TILES_BACKGROUND_BUMP";
	/// <summary>
	/// Identifier for the UI atlas prefab path, which every branch adds. Future and wonderland add
	/// it before their audio entries and the others add it after their textures; because lookups go
	/// by key, this order has no effect on them.
	/// </summary>
	public static readonly string UI_ATLAS = "UI_ATLAS";

	/// <summary>
	/// Preview image name. Each branch assigns the literal "preview.jpg", and IsValid rejects the
	/// field when it is null or empty.
	/// </summary>
	private string preview;
	
	/// <summary>
	/// These two constants hold the same text that every branch assigns to preview and icon. The
	/// branches assign literals rather than these fields, so changing a constant alone does not
	/// change the names an instance stores.
	/// </summary>
	public static readonly string PREVIEW_IMAGE_NAME = "preview.jpg";
	public static readonly string ICON_IMAGE_NAME = "icon.png";

	/// <summary>
	/// Icon file name, set to "icon.png" by every branch; it stays null for an unmatched name, and
	/// that fails IsValid.
	/// </summary>
	private string icon;
	/// <summary>
	/// Size estimate in kilobytes. Every branch sets 5000, and the default 0 left by an unmatched
	/// name fails IsValid's greater-than-zero check.
	/// </summary>
	private int approxSizeInKb;
	/// <summary>
	/// Asset bundle file name, built from the theme name in each branch. IsValid does not check
	/// this field, so for an unmatched name it simply stays null.
	/// </summary>
	private string assetBundle;
	/// <summary>
	/// Maps identifier to relative path, for example BACKGROUND_MUSIC_1 to the first music track.
	/// The identifier is the key and the path is the value, so two identifiers may share a path,
	/// but one identifier can appear only once.
	/// </summary>
	private Dictionary<string, string> files = new Dictionary<string, string>();
	/// <summary>
	/// Counts keyed by the four count constants; empty for an unmatched name.
	/// </summary>
	private Dictionary<string, int> intValues = new Dictionary<string, int>();
	/// <summary>
	/// Lighting figures keyed by the five float constants; empty for an unmatched name.
	/// </summary>
	private Dictionary<string, float> floatValues = new Dictionary<string, float>();

	/// <summary>
	/// Runs Initialize at once. A new instance is therefore already filled for a known name, or
	/// left with null strings, a zero size and empty dictionaries for any other name, null
	/// included.
	/// </summary>
	public ThemeStructure (string p_themeName) {
		Initialize(p_themeName);
	}

	/// <summary>
	/// Picks a branch by ordinal, case-sensitive string equality, so "Asian" or " asian" match
	/// nothing, and null matches nothing without throwing. It never clears earlier state and adds
	/// with Dictionary.Add throughout. A second call with a known name on an already filled
	/// instance therefore throws ArgumentException at its first AddFile, whose key (BACKGROUND_FX_1
	/// or UI_ATLAS) every branch adds. By then the scalar fields already hold the new theme's
	/// values.
	/// </summary>
	public void Initialize (string p_themeName) {

		// Local helper that takes the path first and the identifier second, the reverse of the
		// dictionary's key-then-value order. It stores files[id] = path through Add, so a repeated
		// id throws ArgumentException while a repeated path is accepted.
		System.Action<string, string> AddFile = delegate(string path, string id) {
			files.Add(id, path);
		};

		// Asian branch: 4 background sounds, 2 music tracks, 1 background image, a bump texture
		// and 50 layouts. Every branch sets the same root, preview, icon, size and bundle fields;
		// only the theme folder and the bundle name change.
		if (p_themeName == "asian") {			
		
			httpFilesRoot = "http://www.theme-files.example/mahjong2/themes/asian/";
			preview = "preview.jpg";
			approxSizeInKb = 5000;
			icon = "icon.png";
			assetBundle = "assetBundle_asian.unity3d";

			// Keys run 1 to 4 while the file numbers skip A02. The keys, not the file names, are
			// what line up with the 4 stored under BACKGROUND_FX_COUNT below.
			AddFile("audio/fx_A01.ogg", BACKGROUND_FX_PREFIX + "1");
			AddFile("audio/fx_A03.ogg", BACKGROUND_FX_PREFIX + "2");
			AddFile("audio/fx_A04.ogg", BACKGROUND_FX_PREFIX + "3");
			AddFile("audio/fx_A05.ogg", BACKGROUND_FX_PREFIX + "4");
			AddFile ("audio/music_Lotus.ogg", BACKGROUND_MUSIC_PREFIX + "1");
			AddFile ("audio/music_Shogun.ogg", BACKGROUND_MUSIC_PREFIX + "2");
			
			AddFile ("audio/gameevent_game_is_lost.ogg", GAMEEVENT_FX_GAME_IS_LOST);
			AddFile ("audio/gameevent_game_is_won.ogg", GAMEEVENT_FX_GAME_IS_WON);
			AddFile ("audio/gameevent_high_selection.ogg", GAMEEVENT_FX_HIGH_SELECTION);
			// Literal key following the constants' naming pattern; every branch registers it the
			// same way.
			AddFile ("audio/gameevent_light_selection.ogg", "GAMEEVENT_FX_LIGHT_SELECTION");
			AddFile ("audio/gameevent_tile_mouse_over.ogg", GAMEEVENT_FX_TILE_MOUSE_OVER);
			AddFile ("audio/gameevent_tiles_association.ogg", GAMEEVENT_FX_TILES_ASSOCIATION);
			AddFile ("audio/gameevent_tiles_combo.ogg", GAMEEVENT_FX_TILES_COMBO);
			AddFile ("audio/gameevent_wrong_action.ogg", GAMEEVENT_FX_WRONG_ACTION);

			AddFile("textures/AsianBackgroundImage01.jpg", BACKGROUND_IMAGE_PREFIX+"1");
			// Asian registers TILES_BUMP on the next line; christmas and easter register none.
			AddFile("textures/AsianTilesDecorations.png", TILES_DIFFUSE);
			AddFile("textures/AsianTilesDecorationsBump.jpg", TILES_BUMP);
			AddFile("textures/AsianTilesBackgrounds4.jpg", TILES_BACKGROUND_DIFFUSE);

			// The path is stored verbatim, spaces included, as are the layout paths below.
			AddFile ("ui/uiAtlas - asian.prefab", UI_ATLAS);

			// Fifty layouts numbered 1 to 50, with no count entry recording that, unlike the audio
			// and image groups. Each path is kept character for character, including spaces and
			// symbols such as the ampersand in LAYOUT_19.
			AddFile("layouts/layout_Turtle.txt", LAYOUT_IDENTIFIER_PREFIX+"1");
			AddFile("layouts/layout_Yang khiong.txt", LAYOUT_IDENTIFIER_PREFIX+"2");
			AddFile("layouts/layout_Song tchi ouen.txt", LAYOUT_IDENTIFIER_PREFIX+"3");
			AddFile("layouts/layout_Kao Chi.txt", LAYOUT_IDENTIFIER_PREFIX+"4");
			AddFile("layouts/layout_Mong Kao Jen.txt", LAYOUT_IDENTIFIER_PREFIX+"5");
			AddFile("layouts/layout_Thao Han.txt", LAYOUT_IDENTIFIER_PREFIX+"6");
			AddFile("layouts/layout_Tsin Tsan.txt", LAYOUT_IDENTIFIER_PREFIX+"7");
			AddFile("layouts/layout_Pe Kiu Y.txt", LAYOUT_IDENTIFIER_PREFIX+"8");
			AddFile("layouts/layout_Li Chang Yn.txt", LAYOUT_IDENTIFIER_PREFIX+"9");
			AddFile("layouts/layout_Oey Yng Voe.txt", LAYOUT_IDENTIFIER_PREFIX+"10");
			AddFile("layouts/layout_Ouang Oey.txt", LAYOUT_IDENTIFIER_PREFIX+"11");
			AddFile("layouts/layout_Ban Gu.txt", LAYOUT_IDENTIFIER_PREFIX+"12");
			AddFile("layouts/layout_Xin Qiji.txt", LAYOUT_IDENTIFIER_PREFIX+"13");
			AddFile("layouts/layout_Shih Wu.txt", LAYOUT_IDENTIFIER_PREFIX+"14");
			AddFile("layouts/layout_Katana.txt", LAYOUT_IDENTIFIER_PREFIX+"15");
			AddFile("layouts/layout_Pan Yue.txt", LAYOUT_IDENTIFIER_PREFIX+"16");
			AddFile("layouts/layout_Cai Yong.txt", LAYOUT_IDENTIFIER_PREFIX+"17");
			AddFile("layouts/layout_Liu  Zongyuan.txt", LAYOUT_IDENTIFIER_PREFIX+"18");
			AddFile("layouts/layout_Yin & Yang.txt", LAYOUT_IDENTIFIER_PREFIX+"19");
			AddFile("layouts/layout_Kokan Shiren.txt", LAYOUT_IDENTIFIER_PREFIX+"20");
			AddFile("layouts/layout_Bao Zhao.txt", LAYOUT_IDENTIFIER_PREFIX+"21");
			AddFile("layouts/layout_Yang Wanli.txt", LAYOUT_IDENTIFIER_PREFIX+"22");
			AddFile("layouts/layout_Li Qingzhao.txt", LAYOUT_IDENTIFIER_PREFIX+"23");
			AddFile("layouts/layout_Ri Piji.txt", LAYOUT_IDENTIFIER_PREFIX+"24");
			AddFile("layouts/layout_Feng Yansi.txt", LAYOUT_IDENTIFIER_PREFIX+"25");
			AddFile("layouts/layout_Meng Haoran.txt", LAYOUT_IDENTIFIER_PREFIX+"26");
			AddFile("layouts/layout_Sima Xiangru.txt", LAYOUT_IDENTIFIER_PREFIX+"27");
			AddFile("layouts/layout_Xu Zhimo.txt", LAYOUT_IDENTIFIER_PREFIX+"28");
			AddFile("layouts/layout_Kung Fu.txt", LAYOUT_IDENTIFIER_PREFIX+"29");
			AddFile("layouts/layout_Bai Juyi.txt", LAYOUT_IDENTIFIER_PREFIX+"30");
			AddFile("layouts/layout_Cai Yan.txt", LAYOUT_IDENTIFIER_PREFIX+"31");
			AddFile("layouts/layout_Natsume Soseki.txt", LAYOUT_IDENTIFIER_PREFIX+"32");
			AddFile("layouts/layout_Zhang Heng.txt", LAYOUT_IDENTIFIER_PREFIX+"33");
			AddFile("layouts/layout_Song Yu.txt", LAYOUT_IDENTIFIER_PREFIX+"34");
			AddFile("layouts/layout_Mao Zedong.txt", LAYOUT_IDENTIFIER_PREFIX+"35");
			AddFile("layouts/layout_Gido Shushin.txt", LAYOUT_IDENTIFIER_PREFIX+"36");
			AddFile("layouts/layout_Qin Guan.txt", LAYOUT_IDENTIFIER_PREFIX+"37");
			AddFile("layouts/layout_Wei Zhuang.txt", LAYOUT_IDENTIFIER_PREFIX+"38");
			AddFile("layouts/layout_Shen Yue.txt", LAYOUT_IDENTIFIER_PREFIX+"39");
			AddFile("layouts/layout_Wang Changlin.txt", LAYOUT_IDENTIFIER_PREFIX+"40");
			AddFile("layouts/layout_Ruan Ji.txt", LAYOUT_IDENTIFIER_PREFIX+"41");
			AddFile("layouts/layout_Zhang Ji.txt", LAYOUT_IDENTIFIER_PREFIX+"42");
			AddFile("layouts/layout_Nalan Xingde.txt", LAYOUT_IDENTIFIER_PREFIX+"43");
			AddFile("layouts/layout_Wen Yiduo.txt", LAYOUT_IDENTIFIER_PREFIX+"44");
			AddFile("layouts/layout_Yang Yanzhi.txt", LAYOUT_IDENTIFIER_PREFIX+"45");
			AddFile("layouts/layout_Pi Rixiu.txt", LAYOUT_IDENTIFIER_PREFIX+"46");
			AddFile("layouts/layout_Su Xiaoxiao.txt", LAYOUT_IDENTIFIER_PREFIX+"47");
			AddFile("layouts/layout_Tao Qian.txt", LAYOUT_IDENTIFIER_PREFIX+"48");
			AddFile("layouts/layout_Wu Jiaji.txt", LAYOUT_IDENTIFIER_PREFIX+"49");
			AddFile("layouts/layout_Cao Pi.txt", LAYOUT_IDENTIFIER_PREFIX+"50");

			// Counts for asian: 1 image, no arrival curves (and no ARRIVAL_CURVE_ keys in files),
			// 4 background sounds matching BACKGROUND_FX_1 to 4, and 2 tracks matching
			// BACKGROUND_MUSIC_1 to 2.
			intValues.Add(BACKGROUND_IMAGES_COUNT, 1);
			intValues.Add(ARRIVAL_CURVES_COUNT, 0);
			intValues.Add(BACKGROUND_FX_COUNT, 4);
			intValues.Add(BACKGROUND_MUSIC_COUNT, 2);

			// The same five keys recur in every branch with theme-specific numbers.
			// SYMBOLS_LIGHT_BUMP_RY is 340.0 in all six branches, while SYMBOLS_LIGHT_BUMP_RX is
			// 20.0 here and 10.0 or 30.0 in two other themes.
			floatValues.Add (TILES_LIGHT_INTENSITY, 0.75f);
			floatValues.Add (SYMBOLS_LIGHT_INTENSITY, 1.1f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_RX, 20.0f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_RY, 340.0f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_DELTA, 3.0f);
		}

		else if (p_themeName == "christmas") {

			// Christmas registers exactly the same audio paths, event sounds and audio counts as
			// asian. Only the textures, UI atlas, layouts and float values differ between the two.
			httpFilesRoot = "http://www.theme-files.example/mahjong2/themes/christmas/";
			preview = "preview.jpg";
			approxSizeInKb = 5000;
			icon = "icon.png";
			assetBundle = "assetBundle_christmas.unity3d";
			
			AddFile("audio/fx_A01.ogg", BACKGROUND_FX_PREFIX + "1");
			AddFile("audio/fx_A03.ogg", BACKGROUND_FX_PREFIX + "2");
			AddFile("audio/fx_A04.ogg", BACKGROUND_FX_PREFIX + "3");
			AddFile("audio/fx_A05.ogg", BACKGROUND_FX_PREFIX + "4");
			AddFile ("audio/music_Lotus.ogg", BACKGROUND_MUSIC_PREFIX + "1");
			AddFile ("audio/music_Shogun.ogg", BACKGROUND_MUSIC_PREFIX + "2");
			
			AddFile ("audio/gameevent_game_is_lost.ogg", GAMEEVENT_FX_GAME_IS_LOST);
			AddFile ("audio/gameevent_game_is_won.ogg", GAMEEVENT_FX_GAME_IS_WON);
			AddFile ("audio/gameevent_high_selection.ogg", GAMEEVENT_FX_HIGH_SELECTION);
			AddFile ("audio/gameevent_light_selection.ogg", "GAMEEVENT_FX_LIGHT_SELECTION");
			AddFile ("audio/gameevent_tile_mouse_over.ogg", GAMEEVENT_FX_TILE_MOUSE_OVER);
			AddFile ("audio/gameevent_tiles_association.ogg", GAMEEVENT_FX_TILES_ASSOCIATION);
			AddFile ("audio/gameevent_tiles_combo.ogg", GAMEEVENT_FX_TILES_COMBO);
			AddFile ("audio/gameevent_wrong_action.ogg", GAMEEVENT_FX_WRONG_ACTION);

			AddFile("textures/ChristmasBackgroundImage01.jpg", BACKGROUND_IMAGE_PREFIX+"1");
			AddFile("textures/ChristmasTilesDecorations.png", TILES_DIFFUSE);
			// No TILES_BUMP entry follows for christmas, so its files dictionary lacks that key.
			AddFile("textures/ChristmasTilesBackground4.jpg", TILES_BACKGROUND_DIFFUSE);

			AddFile ("ui/uiAtlas - christmas.prefab", UI_ATLAS);

			AddFile("layouts/layout_Santa Claus.txt", LAYOUT_IDENTIFIER_PREFIX+"1");
			AddFile("layouts/layout_Two Trees.txt", LAYOUT_IDENTIFIER_PREFIX+"2");
			AddFile("layouts/layout_Big Gift.txt", LAYOUT_IDENTIFIER_PREFIX+"3");
			AddFile("layouts/layout_Entry.txt", LAYOUT_IDENTIFIER_PREFIX+"4");
			AddFile("layouts/layout_Balls.txt", LAYOUT_IDENTIFIER_PREFIX+"5");
			AddFile("layouts/layout_Psyko Flake.txt", LAYOUT_IDENTIFIER_PREFIX+"6");
			AddFile("layouts/layout_Little Snowman.txt", LAYOUT_IDENTIFIER_PREFIX+"7");
			AddFile("layouts/layout_Omen.txt", LAYOUT_IDENTIFIER_PREFIX+"8");
			AddFile("layouts/layout_Star Flake.txt", LAYOUT_IDENTIFIER_PREFIX+"9");
			AddFile("layouts/layout_Big Christmas Tree.txt", LAYOUT_IDENTIFIER_PREFIX+"10");
			AddFile("layouts/layout_Sledge.txt", LAYOUT_IDENTIFIER_PREFIX+"11");
			AddFile("layouts/layout_Highlighted Star.txt", LAYOUT_IDENTIFIER_PREFIX+"12");
			AddFile("layouts/layout_Ring.txt", LAYOUT_IDENTIFIER_PREFIX+"13");
			AddFile("layouts/layout_Candles.txt", LAYOUT_IDENTIFIER_PREFIX+"14");
			AddFile("layouts/layout_Funny balls.txt", LAYOUT_IDENTIFIER_PREFIX+"15");
			AddFile("layouts/layout_Gifts.txt", LAYOUT_IDENTIFIER_PREFIX+"16");
			AddFile("layouts/layout_Two trees by night.txt", LAYOUT_IDENTIFIER_PREFIX+"17");
			AddFile("layouts/layout_Parfums.txt", LAYOUT_IDENTIFIER_PREFIX+"18");
			AddFile("layouts/layout_Present Ring.txt", LAYOUT_IDENTIFIER_PREFIX+"19");
			AddFile("layouts/layout_Socks.txt", LAYOUT_IDENTIFIER_PREFIX+"20");
			AddFile("layouts/layout_Cool Snowman.txt", LAYOUT_IDENTIFIER_PREFIX+"21");
			AddFile("layouts/layout_Le Noeud.txt", LAYOUT_IDENTIFIER_PREFIX+"22");
			AddFile("layouts/layout_Cat foot.txt", LAYOUT_IDENTIFIER_PREFIX+"23");
			AddFile("layouts/layout_Snowflake2.txt", LAYOUT_IDENTIFIER_PREFIX+"24");
			AddFile("layouts/layout_Horseshoe.txt", LAYOUT_IDENTIFIER_PREFIX+"25");
			AddFile("layouts/layout_Music.txt", LAYOUT_IDENTIFIER_PREFIX+"26");
			AddFile("layouts/layout_The Chalet.txt", LAYOUT_IDENTIFIER_PREFIX+"27");
			AddFile("layouts/layout_Ice Wine.txt", LAYOUT_IDENTIFIER_PREFIX+"28");
			AddFile("layouts/layout_Merry.txt", LAYOUT_IDENTIFIER_PREFIX+"29");
			AddFile("layouts/layout_Temple Snow.txt", LAYOUT_IDENTIFIER_PREFIX+"30");
			AddFile("layouts/layout_Sugar.txt", LAYOUT_IDENTIFIER_PREFIX+"31");
			AddFile("layouts/layout_Unhappy Balls.txt", LAYOUT_IDENTIFIER_PREFIX+"32");
			AddFile("layouts/layout_Happy Ball.txt", LAYOUT_IDENTIFIER_PREFIX+"33");
			AddFile("layouts/layout_Snowflake1.txt", LAYOUT_IDENTIFIER_PREFIX+"34");
			AddFile("layouts/layout_Champagne.txt", LAYOUT_IDENTIFIER_PREFIX+"35");
			AddFile("layouts/layout_Happy Star.txt", LAYOUT_IDENTIFIER_PREFIX+"36");
			AddFile("layouts/layout_Love Balls.txt", LAYOUT_IDENTIFIER_PREFIX+"37");
			AddFile("layouts/layout_Fireplace.txt", LAYOUT_IDENTIFIER_PREFIX+"38");
			AddFile("layouts/layout_Dinde.txt", LAYOUT_IDENTIFIER_PREFIX+"39");
			AddFile("layouts/layout_Toque.txt", LAYOUT_IDENTIFIER_PREFIX+"40");
			AddFile("layouts/layout_Book.txt", LAYOUT_IDENTIFIER_PREFIX+"41");
			AddFile("layouts/layout_Chair.txt", LAYOUT_IDENTIFIER_PREFIX+"42");
			AddFile("layouts/layout_Glass.txt", LAYOUT_IDENTIFIER_PREFIX+"43");
			AddFile("layouts/layout_Ski.txt", LAYOUT_IDENTIFIER_PREFIX+"44");
			AddFile("layouts/layout_Swowflake 3.txt", LAYOUT_IDENTIFIER_PREFIX+"45");
			AddFile("layouts/layout_Dec 25.txt", LAYOUT_IDENTIFIER_PREFIX+"46");
			AddFile("layouts/layout_Chocolate.txt", LAYOUT_IDENTIFIER_PREFIX+"47");
			AddFile("layouts/layout_Thermometre.txt", LAYOUT_IDENTIFIER_PREFIX+"48");
			AddFile("layouts/layout_Happy.txt", LAYOUT_IDENTIFIER_PREFIX+"49");
			AddFile("layouts/layout_Real Present.txt", LAYOUT_IDENTIFIER_PREFIX+"50");
			
			// Same counts as asian, matching the same four background sound keys and two music
			// keys.
			intValues.Add(BACKGROUND_IMAGES_COUNT, 1);
			intValues.Add(ARRIVAL_CURVES_COUNT, 0);
			intValues.Add(BACKGROUND_FX_COUNT, 4);
			intValues.Add(BACKGROUND_MUSIC_COUNT, 2);

			floatValues.Add (TILES_LIGHT_INTENSITY, 0.85f);
			floatValues.Add (SYMBOLS_LIGHT_INTENSITY, 0.5f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_RX, 20.0f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_RY, 340.0f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_DELTA, 5.0f);
		}

		else if (p_themeName == "easter") {
			// Easter has five background sounds and four tracks, with the same audio paths and
			// counts that wonderland uses. Easter adds no TILES_BUMP either.
			httpFilesRoot = "http://www.theme-files.example/mahjong2/themes/easter/";
			preview = "preview.jpg";
			approxSizeInKb = 5000;
			icon = "icon.png";
			assetBundle = "assetBundle_easter.unity3d";
			
			// File numbers PW01, PW02, PW04, PW05 and PW06 map to keys 1 to 5, so BACKGROUND_FX_3
			// refers to fx_PW04_random.ogg.
			AddFile("audio/fx_PW01_random.ogg", BACKGROUND_FX_PREFIX + "1");
			AddFile("audio/fx_PW02_random.ogg", BACKGROUND_FX_PREFIX + "2");
			AddFile("audio/fx_PW04_random.ogg", BACKGROUND_FX_PREFIX + "3");
			AddFile("audio/fx_PW05_random.ogg", BACKGROUND_FX_PREFIX + "4");
			AddFile("audio/fx_PW06_random.ogg", BACKGROUND_FX_PREFIX + "5");
			AddFile ("audio/music_By the Beach.ogg", BACKGROUND_MUSIC_PREFIX + "1");
			AddFile ("audio/music_Funky Folk Long.ogg", BACKGROUND_MUSIC_PREFIX + "2");
			AddFile ("audio/music_PW03.ogg", BACKGROUND_MUSIC_PREFIX + "3");
			AddFile ("audio/music_Who's Blues Long.ogg", BACKGROUND_MUSIC_PREFIX + "4");
			
			AddFile ("audio/gameevent_game_is_lost.ogg", GAMEEVENT_FX_GAME_IS_LOST);
			AddFile ("audio/gameevent_game_is_won.ogg", GAMEEVENT_FX_GAME_IS_WON);
			AddFile ("audio/gameevent_high_selection.ogg", GAMEEVENT_FX_HIGH_SELECTION);
			AddFile ("audio/gameevent_light_selection.ogg", "GAMEEVENT_FX_LIGHT_SELECTION");
			AddFile ("audio/gameevent_tile_mouse_over.ogg", GAMEEVENT_FX_TILE_MOUSE_OVER);
			AddFile ("audio/gameevent_tiles_association.ogg", GAMEEVENT_FX_TILES_ASSOCIATION);
			AddFile ("audio/gameevent_tiles_combo.ogg", GAMEEVENT_FX_TILES_COMBO);
			AddFile ("audio/gameevent_wrong_action.ogg", GAMEEVENT_FX_WRONG_ACTION);

			AddFile("textures/EasterBackgroundImage01.jpg", BACKGROUND_IMAGE_PREFIX+"1");
			AddFile("textures/EasterTilesDecorations.png", TILES_DIFFUSE);
			AddFile("textures/EasterTilesBackground4.jpg", TILES_BACKGROUND_DIFFUSE);

			AddFile ("ui/uiAtlas - easter.prefab", UI_ATLAS);

			AddFile("layouts/layout_Flying Bell.txt", LAYOUT_IDENTIFIER_PREFIX+"1");
			AddFile("layouts/layout_Big Egg.txt", LAYOUT_IDENTIFIER_PREFIX+"2");
			AddFile("layouts/layout_Chocolate Bunny.txt", LAYOUT_IDENTIFIER_PREFIX+"3");
			AddFile("layouts/layout_Chocolate Piranha.txt", LAYOUT_IDENTIFIER_PREFIX+"4");
			AddFile("layouts/layout_Bell.txt", LAYOUT_IDENTIFIER_PREFIX+"5");
			AddFile("layouts/layout_Cocoa.txt", LAYOUT_IDENTIFIER_PREFIX+"6");
			AddFile("layouts/layout_Chocolate Bars.txt", LAYOUT_IDENTIFIER_PREFIX+"7");
			AddFile("layouts/layout_White Chocolate Fish.txt", LAYOUT_IDENTIFIER_PREFIX+"8");
			AddFile("layouts/layout_Bunny tom.txt", LAYOUT_IDENTIFIER_PREFIX+"9");
			AddFile("layouts/layout_Chick.txt", LAYOUT_IDENTIFIER_PREFIX+"10");
			AddFile("layouts/layout_Tree.txt", LAYOUT_IDENTIFIER_PREFIX+"11");
			AddFile("layouts/layout_Basket.txt", LAYOUT_IDENTIFIER_PREFIX+"12");
			AddFile("layouts/layout_Chocolate Eggs.txt", LAYOUT_IDENTIFIER_PREFIX+"13");
			AddFile("layouts/layout_Fish Prada.txt", LAYOUT_IDENTIFIER_PREFIX+"14");
			AddFile("layouts/layout_Easter.txt", LAYOUT_IDENTIFIER_PREFIX+"15");
			AddFile("layouts/layout_Bunny Chris.txt", LAYOUT_IDENTIFIER_PREFIX+"16");
			AddFile("layouts/layout_Flowers.txt", LAYOUT_IDENTIFIER_PREFIX+"17");
			AddFile("layouts/layout_Jesus.txt", LAYOUT_IDENTIFIER_PREFIX+"18");
			AddFile("layouts/layout_Monocycle.txt", LAYOUT_IDENTIFIER_PREFIX+"19");
			AddFile("layouts/layout_King Crown.txt", LAYOUT_IDENTIFIER_PREFIX+"20");
			AddFile("layouts/layout_Tulips.txt", LAYOUT_IDENTIFIER_PREFIX+"21");
			AddFile("layouts/layout_Bird.txt", LAYOUT_IDENTIFIER_PREFIX+"22");
			AddFile("layouts/layout_Tree Flowers.txt", LAYOUT_IDENTIFIER_PREFIX+"23");
			AddFile("layouts/layout_Guitar.txt", LAYOUT_IDENTIFIER_PREFIX+"24");
			AddFile("layouts/layout_Temple.txt", LAYOUT_IDENTIFIER_PREFIX+"25");
			AddFile("layouts/layout_Ball.txt", LAYOUT_IDENTIFIER_PREFIX+"26");
			AddFile("layouts/layout_Chocolate Valrhona.txt", LAYOUT_IDENTIFIER_PREFIX+"27");
			AddFile("layouts/layout_Crown.txt", LAYOUT_IDENTIFIER_PREFIX+"28");
			AddFile("layouts/layout_Good Egg.txt", LAYOUT_IDENTIFIER_PREFIX+"29");
			AddFile("layouts/layout_Labyrinth.txt", LAYOUT_IDENTIFIER_PREFIX+"30");
			AddFile("layouts/layout_Wave.txt", LAYOUT_IDENTIFIER_PREFIX+"31");
			AddFile("layouts/layout_Butterfly.txt", LAYOUT_IDENTIFIER_PREFIX+"32");
			AddFile("layouts/layout_Fishes.txt", LAYOUT_IDENTIFIER_PREFIX+"33");
			AddFile("layouts/layout_Cui Cui.txt", LAYOUT_IDENTIFIER_PREFIX+"34");
			AddFile("layouts/layout_Beautiful Butterfly.txt", LAYOUT_IDENTIFIER_PREFIX+"35");
			AddFile("layouts/layout_Salamander.txt", LAYOUT_IDENTIFIER_PREFIX+"36");
			AddFile("layouts/layout_Love.txt", LAYOUT_IDENTIFIER_PREFIX+"37");
			AddFile("layouts/layout_Mushroom.txt", LAYOUT_IDENTIFIER_PREFIX+"38");
			AddFile("layouts/layout_Sablier.txt", LAYOUT_IDENTIFIER_PREFIX+"39");
			AddFile("layouts/layout_Temple Flower.txt", LAYOUT_IDENTIFIER_PREFIX+"40");
			AddFile("layouts/layout_Chocolate Egg 2.txt", LAYOUT_IDENTIFIER_PREFIX+"41");
			AddFile("layouts/layout_Spiral.txt", LAYOUT_IDENTIFIER_PREFIX+"42");
			AddFile("layouts/layout_Escargot.txt", LAYOUT_IDENTIFIER_PREFIX+"43");
			AddFile("layouts/layout_Big Flower.txt", LAYOUT_IDENTIFIER_PREFIX+"44");
			AddFile("layouts/layout_Big Tree.txt", LAYOUT_IDENTIFIER_PREFIX+"45");
			AddFile("layouts/layout_Temple White.txt", LAYOUT_IDENTIFIER_PREFIX+"46");
			AddFile("layouts/layout_Boat.txt", LAYOUT_IDENTIFIER_PREFIX+"47");
			AddFile("layouts/layout_Pascua.txt", LAYOUT_IDENTIFIER_PREFIX+"48");
			AddFile("layouts/layout_Tornado.txt", LAYOUT_IDENTIFIER_PREFIX+"49");
			AddFile("layouts/layout_Fish Mad.txt", LAYOUT_IDENTIFIER_PREFIX+"50");
			
			intValues.Add(BACKGROUND_IMAGES_COUNT, 1);
			intValues.Add(ARRIVAL_CURVES_COUNT, 0);
			// The 5 and the 4 match BACKGROUND_FX_1 to 5 and BACKGROUND_MUSIC_1 to 4 added above.
			intValues.Add(BACKGROUND_FX_COUNT, 5);
			intValues.Add(BACKGROUND_MUSIC_COUNT, 4);

			floatValues.Add (TILES_LIGHT_INTENSITY, 0.8f);
			floatValues.Add (SYMBOLS_LIGHT_INTENSITY, 0.6f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_RX, 20.0f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_RY, 340.0f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_DELTA, 5.0f);
		}

		else if (p_themeName == "future") {
			// Future is the only branch with more than one background image.
			httpFilesRoot = "http://www.theme-files.example/mahjong2/themes/future/";
			preview = "preview.jpg";
			approxSizeInKb = 5000;
			icon = "icon.png";
			assetBundle = "assetBundle_future.unity3d";

			// UI_ATLAS comes first here. Because lookups go by key, reordering these calls changes
			// nothing for keyed lookups.
			AddFile ("ui/uiAtlas - future.prefab", UI_ATLAS);
			AddFile("audio/fx_N01_random.ogg", BACKGROUND_FX_PREFIX + "1");
			AddFile("audio/fx_N02_random.ogg", BACKGROUND_FX_PREFIX + "2");
			AddFile("audio/fx_N03_random.ogg", BACKGROUND_FX_PREFIX + "3");
			AddFile("audio/fx_N04_random.ogg", BACKGROUND_FX_PREFIX + "4");
			AddFile("audio/fx_N05_random.ogg", BACKGROUND_FX_PREFIX + "5");
			AddFile("audio/fx_N06_random.ogg", BACKGROUND_FX_PREFIX + "6");
			AddFile ("audio/music_Crime Lab.ogg", BACKGROUND_MUSIC_PREFIX + "1");
			AddFile ("audio/music_Satellites.ogg", BACKGROUND_MUSIC_PREFIX + "2");
			AddFile ("audio/music_Silent Motion.ogg", BACKGROUND_MUSIC_PREFIX + "3");
			
			AddFile ("audio/gameevent_game_is_lost.ogg", GAMEEVENT_FX_GAME_IS_LOST);
			AddFile ("audio/gameevent_game_is_won.ogg", GAMEEVENT_FX_GAME_IS_WON);
			AddFile ("audio/gameevent_high_selection.ogg", GAMEEVENT_FX_HIGH_SELECTION);
			AddFile ("audio/gameevent_light_selection.ogg", "GAMEEVENT_FX_LIGHT_SELECTION");
			AddFile ("audio/gameevent_tile_mouse_over.ogg", GAMEEVENT_FX_TILE_MOUSE_OVER);
			AddFile ("audio/gameevent_tiles_association.ogg", GAMEEVENT_FX_TILES_ASSOCIATION);
			AddFile ("audio/gameevent_tiles_combo.ogg", GAMEEVENT_FX_TILES_COMBO);
			AddFile ("audio/gameevent_wrong_action.ogg", GAMEEVENT_FX_WRONG_ACTION);

			// Three images under keys 1 to 3, matched by the BACKGROUND_IMAGES_COUNT of 3 below;
			// every other branch adds only BACKGROUND_IMAGE_1.
			AddFile("textures/FutureBackgroundImage01.png", BACKGROUND_IMAGE_PREFIX+"1");
			AddFile("textures/FutureBackgroundImage02.png", BACKGROUND_IMAGE_PREFIX+"2");
			AddFile("textures/FutureBackgroundImage03.png", BACKGROUND_IMAGE_PREFIX+"3");
			AddFile("textures/FutureTilesDecorations.png", TILES_DIFFUSE);
			AddFile("textures/FutureTilesDecorationsBump.jpg", TILES_BUMP);
			AddFile("textures/FutureTilesBackgrounds4.jpg", TILES_BACKGROUND_DIFFUSE);

			AddFile("layouts/layout_Spacecraft AriaSpace.txt", LAYOUT_IDENTIFIER_PREFIX+"1");
			AddFile("layouts/layout_Robot.txt", LAYOUT_IDENTIFIER_PREFIX+"2");
			AddFile("layouts/layout_Alien Cherno.txt", LAYOUT_IDENTIFIER_PREFIX+"3");
			AddFile("layouts/layout_Futurist Temple.txt", LAYOUT_IDENTIFIER_PREFIX+"4");
			AddFile("layouts/layout_Star 17TK9.txt", LAYOUT_IDENTIFIER_PREFIX+"5");
			AddFile("layouts/layout_Stairs.txt", LAYOUT_IDENTIFIER_PREFIX+"6");
			AddFile("layouts/layout_Levitation Auto.txt", LAYOUT_IDENTIFIER_PREFIX+"7");
			AddFile("layouts/layout_Pyramid.txt", LAYOUT_IDENTIFIER_PREFIX+"8");
			AddFile("layouts/layout_Design.txt", LAYOUT_IDENTIFIER_PREFIX+"9");
			AddFile("layouts/layout_Love.txt", LAYOUT_IDENTIFIER_PREFIX+"10");
			AddFile("layouts/layout_Special Star.txt", LAYOUT_IDENTIFIER_PREFIX+"11");
			AddFile("layouts/layout_Computer.txt", LAYOUT_IDENTIFIER_PREFIX+"12");
			AddFile("layouts/layout_City.txt", LAYOUT_IDENTIFIER_PREFIX+"13");
			AddFile("layouts/layout_Planet.txt", LAYOUT_IDENTIFIER_PREFIX+"14");
			AddFile("layouts/layout_Star A547Y2.txt", LAYOUT_IDENTIFIER_PREFIX+"15");
			AddFile("layouts/layout_Big Brother.txt", LAYOUT_IDENTIFIER_PREFIX+"16");
			AddFile("layouts/layout_Spacecraft ASA.txt", LAYOUT_IDENTIFIER_PREFIX+"17");
			AddFile("layouts/layout_Arrow.txt", LAYOUT_IDENTIFIER_PREFIX+"18");
			AddFile("layouts/layout_Alien Friendly.txt", LAYOUT_IDENTIFIER_PREFIX+"19");
			AddFile("layouts/layout_Alien Commander.txt", LAYOUT_IDENTIFIER_PREFIX+"20");
			AddFile("layouts/layout_Euro.txt", LAYOUT_IDENTIFIER_PREFIX+"21");
			AddFile("layouts/layout_Interrogation.txt", LAYOUT_IDENTIFIER_PREFIX+"22");
			AddFile("layouts/layout_Dollar.txt", LAYOUT_IDENTIFIER_PREFIX+"23");
			AddFile("layouts/layout_Etoile Filante.txt", LAYOUT_IDENTIFIER_PREFIX+"24");
			AddFile("layouts/layout_M Spok.txt", LAYOUT_IDENTIFIER_PREFIX+"25");
			AddFile("layouts/layout_Soucoupe.txt", LAYOUT_IDENTIFIER_PREFIX+"26");
			AddFile("layouts/layout_Infini.txt", LAYOUT_IDENTIFIER_PREFIX+"27");
			AddFile("layouts/layout_3D.txt", LAYOUT_IDENTIFIER_PREFIX+"28");
			AddFile("layouts/layout_Pendule.txt", LAYOUT_IDENTIFIER_PREFIX+"29");
			AddFile("layouts/layout_Stop.txt", LAYOUT_IDENTIFIER_PREFIX+"30");
			AddFile("layouts/layout_Avion.txt", LAYOUT_IDENTIFIER_PREFIX+"31");
			AddFile("layouts/layout_Sablier.txt", LAYOUT_IDENTIFIER_PREFIX+"32");
			AddFile("layouts/layout_Archos.txt", LAYOUT_IDENTIFIER_PREFIX+"33");
			AddFile("layouts/layout_Telescope.txt", LAYOUT_IDENTIFIER_PREFIX+"34");
			AddFile("layouts/layout_Feu Pieton.txt", LAYOUT_IDENTIFIER_PREFIX+"35");
			AddFile("layouts/layout_Casino.txt", LAYOUT_IDENTIFIER_PREFIX+"36");
			AddFile("layouts/layout_Facebook.txt", LAYOUT_IDENTIFIER_PREFIX+"37");
			AddFile("layouts/layout_Cle.txt", LAYOUT_IDENTIFIER_PREFIX+"38");
			AddFile("layouts/layout_Calendrier.txt", LAYOUT_IDENTIFIER_PREFIX+"39");
			AddFile("layouts/layout_Code.txt", LAYOUT_IDENTIFIER_PREFIX+"40");
			AddFile("layouts/layout_Martien.txt", LAYOUT_IDENTIFIER_PREFIX+"41");
			AddFile("layouts/layout_Android.txt", LAYOUT_IDENTIFIER_PREFIX+"42");
			AddFile("layouts/layout_Butterfly.txt", LAYOUT_IDENTIFIER_PREFIX+"43");
			AddFile("layouts/layout_Brain.txt", LAYOUT_IDENTIFIER_PREFIX+"44");
			AddFile("layouts/layout_Foule.txt", LAYOUT_IDENTIFIER_PREFIX+"45");
			AddFile("layouts/layout_Futur.txt", LAYOUT_IDENTIFIER_PREFIX+"46");
			AddFile("layouts/layout_Love Me.txt", LAYOUT_IDENTIFIER_PREFIX+"47");
			AddFile("layouts/layout_Trotinette.txt", LAYOUT_IDENTIFIER_PREFIX+"48");
			AddFile("layouts/layout_Springboard.txt", LAYOUT_IDENTIFIER_PREFIX+"49");
			AddFile("layouts/layout_Moon.txt", LAYOUT_IDENTIFIER_PREFIX+"50");			
			
			// 3 images, 6 background sounds matching BACKGROUND_FX_1 to 6, and 3 tracks matching
			// BACKGROUND_MUSIC_1 to 3.
			intValues.Add(BACKGROUND_IMAGES_COUNT, 3);
			intValues.Add(ARRIVAL_CURVES_COUNT, 0);
			intValues.Add(BACKGROUND_FX_COUNT, 6);
			intValues.Add(BACKGROUND_MUSIC_COUNT, 3);

			floatValues.Add (TILES_LIGHT_INTENSITY, 0.9f);
			floatValues.Add (SYMBOLS_LIGHT_INTENSITY, 1.3f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_RX, 10.0f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_RY, 340.0f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_DELTA, 2.0f);
		}

		else if (p_themeName == "halloween") {
			// Halloween has the largest set of background sounds, twelve, and a single music
			// track.
			httpFilesRoot = "http://www.theme-files.example/mahjong2/themes/halloween/";
			preview = "preview.jpg";
			approxSizeInKb = 5000;
			icon = "icon.png";
			assetBundle = "assetBundle_halloween.unity3d";

			// File numbers 01 to 16, with 05, 11, 12 and 14 absent, map onto keys 1 to 12. For
			// instance, fx_H06 becomes BACKGROUND_FX_5 and fx_H13 becomes BACKGROUND_FX_10.
			AddFile("audio/fx_H01_random.ogg", BACKGROUND_FX_PREFIX + "1");
			AddFile("audio/fx_H02_random.ogg", BACKGROUND_FX_PREFIX + "2");
			AddFile("audio/fx_H03_random.ogg", BACKGROUND_FX_PREFIX + "3");
			AddFile("audio/fx_H04_random.ogg", BACKGROUND_FX_PREFIX + "4");
			AddFile("audio/fx_H06_random.ogg", BACKGROUND_FX_PREFIX + "5");
			AddFile("audio/fx_H07_random.ogg", BACKGROUND_FX_PREFIX + "6");
			AddFile("audio/fx_H08_random.ogg", BACKGROUND_FX_PREFIX + "7");
			AddFile("audio/fx_H09_random.ogg", BACKGROUND_FX_PREFIX + "8");
			AddFile("audio/fx_H10_random.ogg", BACKGROUND_FX_PREFIX + "9");
			AddFile("audio/fx_H13_random.ogg", BACKGROUND_FX_PREFIX + "10");
			AddFile("audio/fx_H15_random.ogg", BACKGROUND_FX_PREFIX + "11");
			AddFile("audio/fx_H16_random.ogg", BACKGROUND_FX_PREFIX + "12");
			AddFile("audio/music_halloween01.ogg", BACKGROUND_MUSIC_PREFIX + "1");
			
			AddFile ("audio/gameevent_game_is_lost.ogg", GAMEEVENT_FX_GAME_IS_LOST);
			AddFile ("audio/gameevent_game_is_won.ogg", GAMEEVENT_FX_GAME_IS_WON);
			AddFile ("audio/gameevent_high_selection.ogg", GAMEEVENT_FX_HIGH_SELECTION);
			AddFile ("audio/gameevent_light_selection.ogg", "GAMEEVENT_FX_LIGHT_SELECTION");
			AddFile ("audio/gameevent_tile_mouse_over.ogg", GAMEEVENT_FX_TILE_MOUSE_OVER);
			AddFile ("audio/gameevent_tiles_association.ogg", GAMEEVENT_FX_TILES_ASSOCIATION);
			AddFile ("audio/gameevent_tiles_combo.ogg", GAMEEVENT_FX_TILES_COMBO);
			AddFile ("audio/gameevent_wrong_action.ogg", GAMEEVENT_FX_WRONG_ACTION);

			AddFile("textures/HalloweenBackgroundImage01.jpg", BACKGROUND_IMAGE_PREFIX+"1");
			AddFile("textures/HalloweenTilesDecoration.png", TILES_DIFFUSE);
			AddFile("textures/HalloweenTilesDecorationBump.jpg", TILES_BUMP);
			AddFile("textures/HalloweenTilesBackground4.jpg", TILES_BACKGROUND_DIFFUSE);

			AddFile ("ui/uiAtlas - halloween.prefab", UI_ATLAS);

			AddFile("layouts/layout_Witch Zara.txt", LAYOUT_IDENTIFIER_PREFIX+"1");
			AddFile("layouts/layout_Dumb bat.txt", LAYOUT_IDENTIFIER_PREFIX+"2");
			AddFile("layouts/layout_Old cemetery.txt", LAYOUT_IDENTIFIER_PREFIX+"3");
			AddFile("layouts/layout_Horror spider.txt", LAYOUT_IDENTIFIER_PREFIX+"4");
			AddFile("layouts/layout_Stupid monster.txt", LAYOUT_IDENTIFIER_PREFIX+"5");
			AddFile("layouts/layout_Skull.txt", LAYOUT_IDENTIFIER_PREFIX+"6");
			AddFile("layouts/layout_Vampire grave.txt", LAYOUT_IDENTIFIER_PREFIX+"7");
			AddFile("layouts/layout_Vampire ghost.txt", LAYOUT_IDENTIFIER_PREFIX+"8");
			AddFile("layouts/layout_Haunted Pumpkin.txt", LAYOUT_IDENTIFIER_PREFIX+"9");
			AddFile("layouts/layout_Mystic Pirate.txt", LAYOUT_IDENTIFIER_PREFIX+"10");
			AddFile("layouts/layout_Witch Tata.txt", LAYOUT_IDENTIFIER_PREFIX+"11");
			AddFile("layouts/layout_Church.txt", LAYOUT_IDENTIFIER_PREFIX+"12");
			AddFile("layouts/layout_Sweet.txt", LAYOUT_IDENTIFIER_PREFIX+"13");
			AddFile("layouts/layout_Pumpkin.txt", LAYOUT_IDENTIFIER_PREFIX+"14");
			AddFile("layouts/layout_Dark bat.txt", LAYOUT_IDENTIFIER_PREFIX+"15");
			AddFile("layouts/layout_Damaged bone.txt", LAYOUT_IDENTIFIER_PREFIX+"16");
			AddFile("layouts/layout_RIP grave.txt", LAYOUT_IDENTIFIER_PREFIX+"17");
			AddFile("layouts/layout_Black Spider.txt", LAYOUT_IDENTIFIER_PREFIX+"18");
			AddFile("layouts/layout_Damned Fish.txt", LAYOUT_IDENTIFIER_PREFIX+"19");
			AddFile("layouts/layout_Which House.txt", LAYOUT_IDENTIFIER_PREFIX+"20");
			AddFile("layouts/layout_Monster Moon.txt", LAYOUT_IDENTIFIER_PREFIX+"21");
			AddFile("layouts/layout_Enchanted Apple.txt", LAYOUT_IDENTIFIER_PREFIX+"22");
			AddFile("layouts/layout_Spiders.txt", LAYOUT_IDENTIFIER_PREFIX+"23");
			AddFile("layouts/layout_Black Cat.txt", LAYOUT_IDENTIFIER_PREFIX+"24");
			AddFile("layouts/layout_Broken Heart.txt", LAYOUT_IDENTIFIER_PREFIX+"25");
			AddFile("layouts/layout_Michoko.txt", LAYOUT_IDENTIFIER_PREFIX+"26");
			AddFile("layouts/layout_Cercueil.txt", LAYOUT_IDENTIFIER_PREFIX+"27");
			AddFile("layouts/layout_Hand.txt", LAYOUT_IDENTIFIER_PREFIX+"28");
			AddFile("layouts/layout_Sweets.txt", LAYOUT_IDENTIFIER_PREFIX+"29");
			AddFile("layouts/layout_Long Spider.txt", LAYOUT_IDENTIFIER_PREFIX+"30");
			AddFile("layouts/layout_Knife.txt", LAYOUT_IDENTIFIER_PREFIX+"31");
			AddFile("layouts/layout_Bat2.txt", LAYOUT_IDENTIFIER_PREFIX+"32");
			AddFile("layouts/layout_Halloween.txt", LAYOUT_IDENTIFIER_PREFIX+"33");
			AddFile("layouts/layout_Corbeau.txt", LAYOUT_IDENTIFIER_PREFIX+"34");
			AddFile("layouts/layout_Witch Hat.txt", LAYOUT_IDENTIFIER_PREFIX+"35");
			AddFile("layouts/layout_Chaudron.txt", LAYOUT_IDENTIFIER_PREFIX+"36");
			AddFile("layouts/layout_Hammer.txt", LAYOUT_IDENTIFIER_PREFIX+"37");
			AddFile("layouts/layout_Potion.txt", LAYOUT_IDENTIFIER_PREFIX+"38");
			AddFile("layouts/layout_Candle.txt", LAYOUT_IDENTIFIER_PREFIX+"39");
			AddFile("layouts/layout_Music.txt", LAYOUT_IDENTIFIER_PREFIX+"40");
			AddFile("layouts/layout_Pumpkin2.txt", LAYOUT_IDENTIFIER_PREFIX+"41");
			AddFile("layouts/layout_Knife2.txt", LAYOUT_IDENTIFIER_PREFIX+"42");
			AddFile("layouts/layout_Bat3.txt", LAYOUT_IDENTIFIER_PREFIX+"43");
			AddFile("layouts/layout_Monster Frank.txt", LAYOUT_IDENTIFIER_PREFIX+"44");
			AddFile("layouts/layout_Clock.txt", LAYOUT_IDENTIFIER_PREFIX+"45");
			AddFile("layouts/layout_Chainsaw.txt", LAYOUT_IDENTIFIER_PREFIX+"46");
			AddFile("layouts/layout_Axe.txt", LAYOUT_IDENTIFIER_PREFIX+"47");
			AddFile("layouts/layout_Fear Spider.txt", LAYOUT_IDENTIFIER_PREFIX+"48");
			AddFile("layouts/layout_Dead Men.txt", LAYOUT_IDENTIFIER_PREFIX+"49");
			AddFile("layouts/layout_Witch Kiss.txt", LAYOUT_IDENTIFIER_PREFIX+"50");
			
			intValues.Add(BACKGROUND_IMAGES_COUNT, 1);
			intValues.Add(ARRIVAL_CURVES_COUNT, 0);
			// 12 matches BACKGROUND_FX_1 to BACKGROUND_FX_12 above, and 1 matches the lone
			// BACKGROUND_MUSIC_1.
			intValues.Add(BACKGROUND_FX_COUNT, 12);
			intValues.Add(BACKGROUND_MUSIC_COUNT, 1);

			floatValues.Add (TILES_LIGHT_INTENSITY, 0.8f);
			floatValues.Add (SYMBOLS_LIGHT_INTENSITY, 1.5f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_RX, 20.0f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_RY, 340.0f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_DELTA, 5.0f);
		}

		else if (p_themeName == "wonderland") {
			// Wonderland reuses easter's audio paths and counts, but it adds TILES_BUMP along with
			// its own textures, atlas and layouts.
			httpFilesRoot = "http://www.theme-files.example/mahjong2/themes/wonderland/";
			preview = "preview.jpg";
			approxSizeInKb = 5000;
			icon = "icon.png";
			assetBundle = "assetBundle_wonderland.unity3d";

			AddFile ("ui/uiAtlas - wonderland.prefab", UI_ATLAS);
			AddFile("audio/fx_PW01_random.ogg", BACKGROUND_FX_PREFIX + "1");
			AddFile("audio/fx_PW02_random.ogg", BACKGROUND_FX_PREFIX + "2");
			AddFile("audio/fx_PW04_random.ogg", BACKGROUND_FX_PREFIX + "3");
			AddFile("audio/fx_PW05_random.ogg", BACKGROUND_FX_PREFIX + "4");
			AddFile("audio/fx_PW06_random.ogg", BACKGROUND_FX_PREFIX + "5");
			AddFile ("audio/music_By the Beach.ogg", BACKGROUND_MUSIC_PREFIX + "1");
			AddFile ("audio/music_Funky Folk Long.ogg", BACKGROUND_MUSIC_PREFIX + "2");
			AddFile ("audio/music_PW03.ogg", BACKGROUND_MUSIC_PREFIX + "3");
			AddFile ("audio/music_Who's Blues Long.ogg", BACKGROUND_MUSIC_PREFIX + "4");
			
			AddFile ("audio/gameevent_game_is_lost.ogg", GAMEEVENT_FX_GAME_IS_LOST);
			AddFile ("audio/gameevent_game_is_won.ogg", GAMEEVENT_FX_GAME_IS_WON);
			AddFile ("audio/gameevent_high_selection.ogg", GAMEEVENT_FX_HIGH_SELECTION);
			AddFile ("audio/gameevent_light_selection.ogg", "GAMEEVENT_FX_LIGHT_SELECTION");
			AddFile ("audio/gameevent_tile_mouse_over.ogg", GAMEEVENT_FX_TILE_MOUSE_OVER);
			AddFile ("audio/gameevent_tiles_association.ogg", GAMEEVENT_FX_TILES_ASSOCIATION);
			AddFile ("audio/gameevent_tiles_combo.ogg", GAMEEVENT_FX_TILES_COMBO);
			AddFile ("audio/gameevent_wrong_action.ogg", GAMEEVENT_FX_WRONG_ACTION);

			AddFile("textures/WonderlandBackgroundImage01.jpg", BACKGROUND_IMAGE_PREFIX+"1");
			AddFile("textures/WonderlandTilesDecorations.png", TILES_DIFFUSE);
			AddFile("textures/WonderlandTilesDecorationsBump.jpg", TILES_BUMP);
			AddFile("textures/WonderlandTilesBackgrounds4.jpg", TILES_BACKGROUND_DIFFUSE);

			// Some layout paths here, such as Mushroom and Flowers, also appear in easter. Each
			// instance has its own files dictionary and root, so the entries are unrelated.
			AddFile("layouts/layout_Pear.txt", LAYOUT_IDENTIFIER_PREFIX+"1");
			AddFile("layouts/layout_Cherries.txt", LAYOUT_IDENTIFIER_PREFIX+"2");
			AddFile("layouts/layout_B.txt", LAYOUT_IDENTIFIER_PREFIX+"3");
			AddFile("layouts/layout_Big Butterfly.txt", LAYOUT_IDENTIFIER_PREFIX+"4");
			AddFile("layouts/layout_Meadow.txt", LAYOUT_IDENTIFIER_PREFIX+"5");
			AddFile("layouts/layout_Fun.txt", LAYOUT_IDENTIFIER_PREFIX+"6");
			AddFile("layouts/layout_Spots.txt", LAYOUT_IDENTIFIER_PREFIX+"7");
			AddFile("layouts/layout_Mushroom.txt", LAYOUT_IDENTIFIER_PREFIX+"8");
			AddFile("layouts/layout_Sun.txt", LAYOUT_IDENTIFIER_PREFIX+"9");
			AddFile("layouts/layout_A.txt", LAYOUT_IDENTIFIER_PREFIX+"10");
			AddFile("layouts/layout_Temple Butterfly.txt", LAYOUT_IDENTIFIER_PREFIX+"11");
			AddFile("layouts/layout_Cloud.txt", LAYOUT_IDENTIFIER_PREFIX+"12");
			AddFile("layouts/layout_Kind Flower.txt", LAYOUT_IDENTIFIER_PREFIX+"13");
			AddFile("layouts/layout_Little Butterfly.txt", LAYOUT_IDENTIFIER_PREFIX+"14");
			AddFile("layouts/layout_Apple.txt", LAYOUT_IDENTIFIER_PREFIX+"15");
			AddFile("layouts/layout_Flowers.txt", LAYOUT_IDENTIFIER_PREFIX+"16");
			AddFile("layouts/layout_Rainy Day.txt", LAYOUT_IDENTIFIER_PREFIX+"17");
			AddFile("layouts/layout_C.txt", LAYOUT_IDENTIFIER_PREFIX+"18");
			AddFile("layouts/layout_Path.txt", LAYOUT_IDENTIFIER_PREFIX+"19");
			AddFile("layouts/layout_Smile.txt", LAYOUT_IDENTIFIER_PREFIX+"20");
			AddFile("layouts/layout_Heart.txt", LAYOUT_IDENTIFIER_PREFIX+"21");
			AddFile("layouts/layout_D.txt", LAYOUT_IDENTIFIER_PREFIX+"22");
			AddFile("layouts/layout_A Bio World.txt", LAYOUT_IDENTIFIER_PREFIX+"23");
			AddFile("layouts/layout_Jumper.txt", LAYOUT_IDENTIFIER_PREFIX+"24");
			AddFile("layouts/layout_Temple Wings.txt", LAYOUT_IDENTIFIER_PREFIX+"25");
			AddFile("layouts/layout_Snake.txt", LAYOUT_IDENTIFIER_PREFIX+"26");
			AddFile("layouts/layout_E.txt", LAYOUT_IDENTIFIER_PREFIX+"27");
			AddFile("layouts/layout_Nice Mushroom.txt", LAYOUT_IDENTIFIER_PREFIX+"28");
			AddFile("layouts/layout_Banana.txt", LAYOUT_IDENTIFIER_PREFIX+"29");
			AddFile("layouts/layout_Star.txt", LAYOUT_IDENTIFIER_PREFIX+"30");
			AddFile("layouts/layout_F.txt", LAYOUT_IDENTIFIER_PREFIX+"31");
			AddFile("layouts/layout_Carnivore Plant.txt", LAYOUT_IDENTIFIER_PREFIX+"32");
			AddFile("layouts/layout_Storm.txt", LAYOUT_IDENTIFIER_PREFIX+"33");
			AddFile("layouts/layout_Temple Fire.txt", LAYOUT_IDENTIFIER_PREFIX+"34");
			AddFile("layouts/layout_Temple Straw.txt", LAYOUT_IDENTIFIER_PREFIX+"35");
			AddFile("layouts/layout_G.txt", LAYOUT_IDENTIFIER_PREFIX+"36");
			AddFile("layouts/layout_Fraise.txt", LAYOUT_IDENTIFIER_PREFIX+"37");
			AddFile("layouts/layout_Tortue.txt", LAYOUT_IDENTIFIER_PREFIX+"38");
			AddFile("layouts/layout_Tuyaux.txt", LAYOUT_IDENTIFIER_PREFIX+"39");
			AddFile("layouts/layout_Money.txt", LAYOUT_IDENTIFIER_PREFIX+"40");
			AddFile("layouts/layout_Tetris Elements.txt", LAYOUT_IDENTIFIER_PREFIX+"41");
			AddFile("layouts/layout_Love Tree.txt", LAYOUT_IDENTIFIER_PREFIX+"42");
			AddFile("layouts/layout_H.txt", LAYOUT_IDENTIFIER_PREFIX+"43");
			AddFile("layouts/layout_Thank you.txt", LAYOUT_IDENTIFIER_PREFIX+"44");
			AddFile("layouts/layout_Princess.txt", LAYOUT_IDENTIFIER_PREFIX+"45");
			AddFile("layouts/layout_Ladders.txt", LAYOUT_IDENTIFIER_PREFIX+"46");
			AddFile("layouts/layout_Lemon.txt", LAYOUT_IDENTIFIER_PREFIX+"47");
			AddFile("layouts/layout_I.txt", LAYOUT_IDENTIFIER_PREFIX+"48");
			AddFile("layouts/layout_Boo.txt", LAYOUT_IDENTIFIER_PREFIX+"49");
			AddFile("layouts/layout_Temple Boxes.txt", LAYOUT_IDENTIFIER_PREFIX+"50");
			
			intValues.Add(BACKGROUND_IMAGES_COUNT, 1);
			intValues.Add(ARRIVAL_CURVES_COUNT, 0);
			intValues.Add(BACKGROUND_FX_COUNT, 5);
			intValues.Add(BACKGROUND_MUSIC_COUNT, 4);

			floatValues.Add (TILES_LIGHT_INTENSITY, 0.7f);
			// At 2.0 this is the highest SYMBOLS_LIGHT_INTENSITY of the six themes, and 30.0 is
			// the largest SYMBOLS_LIGHT_BUMP_RX.
			floatValues.Add (SYMBOLS_LIGHT_INTENSITY, 2.0f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_RX, 30.0f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_RY, 340.0f);
			floatValues.Add (SYMBOLS_LIGHT_BUMP_DELTA, 5.0f);
		}
	}

	/// <summary>
	/// Runs every check even after one fails, so a single call reports all problems at once. It
	/// covers only httpFilesRoot, preview, icon, approxSizeInKb and files, not assetBundle,
	/// intValues or floatValues. For any of the six known names all checks pass; for an unmatched
	/// name all five fail.
	/// </summary>
	public bool IsValid() {

		bool valid = true;

		// Messages are appended with no separator. For an unmatched name the text becomes
		// "httpFilesRoot is buggy.preview is buggy.icon is buggy.appoxSizeInKb is
		// buggy.files.count = 0!".
		string errStr = string.Empty;
		if (httpFilesRoot == null || httpFilesRoot.Length < 1) {
			errStr += "httpFilesRoot is buggy.";
			valid = false;
		}

		// Null and empty strings both fail; every branch sets a non-empty name.
		if (preview == null || preview.Length < 1) {
			errStr += "preview is buggy.";
			valid = false;
		}

		if (icon == null || icon.Length < 1) {
			errStr += "icon is buggy.";
			valid = false;
		}

		// Zero and negative sizes both fail; an unmatched name leaves the default 0.
		if (approxSizeInKb <= 0) {
			errStr += "appoxSizeInKb is buggy.";
			valid = false;
		}

		// An empty files dictionary means no branch ran, since each branch adds at least 68
		// entries.
		if (files.Count == 0) {
			errStr += "files.count = 0!";
			valid = false;
		}
		// Logs once through Unity's Debug.LogError, and only when at least one check failed.
		if (!string.IsNullOrEmpty(errStr)) {
			Debug.LogError ("ThemeStructure IsValid failed: " + errStr);
		}

		// False if any single check failed; the flag is never set back to true.
		return valid;
	}

	/// <summary>
	/// Always 5000 for a known theme and 0 otherwise.
	/// </summary>
	public int GetApproxSizeInKb() {
		return approxSizeInKb;
	}

	/// <summary>
	/// Null for an unmatched theme name, since IsValid does not check this field.
	/// </summary>
	public string GetAssetBundle() {
		return assetBundle;
	}

	/// <summary>
	/// Returns this instance's own dictionary, not a copy, so a caller that adds or removes entries
	/// changes what this instance and every later caller see.
	/// </summary>
	public Dictionary<string, string> GetFilesDictionary() {
		return files;
	}

	/// <summary>
	/// Same live reference as the files getter; changes made by the caller stay in this instance.
	/// </summary>
	public Dictionary<string, int> GetIntValuesDictionary() {
		return intValues;
	}

	/// <summary>
	/// Same live reference as the other dictionary getters.
	/// </summary>
	public Dictionary<string, float> GetFloatValuesDictionary() {
		return floatValues;
	}

	/// <summary>
	/// Null when no branch matched; IsValid is what reports that case.
	/// </summary>
	public string GetHttpFilesRoot() {
		return httpFilesRoot;
	}

	/// <summary>
	/// "icon.png" for every known theme and null otherwise.
	/// </summary>
	public string GetIcon() {
		return icon;
	}

	/// <summary>
	/// "preview.jpg" for every known theme and null otherwise.
	/// </summary>
	public string GetPreview() {
		return preview;
	}
}
