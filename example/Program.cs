/*
 * Builds the scene, registers this class for four game messages and steps frames until the board
 * is dealt or 1800 frames pass, then runs each line of standard input as a command. Blank lines
 * and lines starting with '#' are skipped; other lines are echoed and passed to Execute. Execute
 * splits a line into at most three words and hands it to a helper. Most helpers find objects in
 * the shared static scene and then act on them by calling methods through reflection, by simulated
 * input or by setting a popup or slider. Commands that act on the game then step one frame so
 * their effect runs before the next line is read.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host: builds the scene, runs frames (30 a second, paced to the clock) and passes the
/// player's commands, read from standard input one a line, into the game; it tells when a theme
/// is loaded, a board dealt and a game won or lost.
/// </summary>
public class Program : IMessageObserver
{
	/// <summary>
	/// 1/30 s, about 33.3 ms: each frame advances game time by exactly this amount, whatever the
	/// real time taken.
	/// </summary>
	private const float FRAME_TIME = 1f / 30f;
	private const string HELP =
		"help                      this list\n" +
		"press <object> <method>   send a method to an object or behaviour, e.g. press MainToolbarController OnButtonPause\n" +
		"click <button>            click a shown button by its object name (toolbar, dialogs, message box)\n" +
		"escape                    press Escape\n" +
		"tile <index>|advice       click a tile of the board (advice: the two tiles of the last advice)\n" +
		"pick <object> <value>     choose a value of a popup list (or set a slider, 0 to 1)\n" +
		"wait <seconds>            let the game run\n" +
		"labels <object>           print every label (and popup list) under an object\n" +
		"tiles                     print the tiles left on the board";

	/// <summary>
	/// Set by Main and again by every Execute call; every helper below reads it, so Execute can run
	/// on a scene built elsewhere.
	/// </summary>
	private static Scene s_scene;
	/// <summary>
	/// Started when the class initialises; only the difference between two readings inside Frame is
	/// used.
	/// </summary>
	private static Stopwatch s_clock = Stopwatch.StartNew();
	/// <summary>
	/// Set only by OnMessage when the grid-ready message arrives; it ends the startup loop in Main.
	/// </summary>
	private static bool s_dealt;

	public static void Main(string[] p_args)
	{
		s_scene = Scene.Build();
		Program l_reporter = new Program();
		// OnMessage tells the types apart by elimination, so any other message type registered
		// here would print as "game lost".
		MessageDispatcher.Instance.attachObserver(l_reporter, typeof(MessageThemeLoaded));
		MessageDispatcher.Instance.attachObserver(l_reporter, typeof(MessageMahjongGridReadyToBePlayed));
		MessageDispatcher.Instance.attachObserver(l_reporter, typeof(MessageMahjongGameIsWon));
		MessageDispatcher.Instance.attachObserver(l_reporter, typeof(MessageMahjongGameIsLost));
		// the start: run until the theme is loaded and the board dealt (at most a minute)
		for (int l_i = 0; l_i < 60 * 30 && !s_dealt; l_i++)
		{
			// The loop counts frames, so the limit is a minute of game time; it takes longer on
			// the wall clock when steps run over 33 ms.
			Frame();
		}
		if (!s_dealt)
		{
			Console.WriteLine("no board after a minute; reading commands anyway");
		}
		string l_line;
		// ReadLine returns null at the end of input, which ends the loop and the program.
		while ((l_line = Console.ReadLine()) != null)
		{
			l_line = l_line.Trim();
			// Lines starting with '#' are not echoed.
			if (l_line.Length > 0 && !l_line.StartsWith("#"))
			{
				Console.WriteLine("> " + l_line);
				Execute(s_scene, l_line);
			}
		}
	}

	/// <summary>Runs one command line on the scene.</summary>
	public static void Execute(Scene p_scene, string p_line)
	{
		s_scene = p_scene;
		// A count of 3 keeps the rest of the line, inner spaces included, in the last word: "pick
		// PopupPlayer Some Name" gives arg1 "PopupPlayer" and arg2 "Some Name".
		string[] l_words = p_line.Split(new char[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
		string l_arg1 = l_words.Length > 1 ? l_words[1] : null;
		string l_arg2 = l_words.Length > 2 ? l_words[2] : null;
		// Needs at least one word, so p_line must hold a non-blank character; Main passes only
		// trimmed, non-empty lines.
		switch (l_words[0])
		{
			case "help": Console.WriteLine(HELP); break;
			// Acting commands step one frame afterwards; wait steps its own frames, and labels and
			// tiles only print.
			case "press": Press(l_arg1, l_arg2); Frame(); break;
			case "click": Click(l_arg1); Frame(); break;
			case "escape": Input.PressKey(KeyCode.Escape); Frame(); break;
			case "tile": ClickTile(l_arg1); Frame(); break;
			case "pick": Pick(l_arg1, l_arg2); Frame(); break;
			case "wait": Wait(l_arg1); break;
			case "labels": PrintLabels(l_arg1); break;
			case "tiles": PrintTiles(); break;
			default: Console.WriteLine("unknown command '" + l_words[0] + "' (help lists them)"); break;
		}
	}

	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		if (p_msg is MessageThemeLoaded)
		{
			// Theme success is reported with the theme name from ThemeManager; failure prints no
			// name.
			Console.WriteLine(((MessageThemeLoaded)p_msg).isSuccess ? "theme loaded: " + ThemeManager.Instance.GetThemeName() : "theme loading failed");
		}
		else if (p_msg is MessageMahjongGridReadyToBePlayed)
		{
			s_dealt = true;
			Console.WriteLine("board dealt: layout " + UserPreferences.GetLastLayoutPlayedName() + ", " + MahjongManager.Instance.mahjongGrid.getCountOfTiles() + " tiles");
		}
		else
		{
			// Only the won and lost types reach this branch, because just four types are
			// registered in Main.
			Console.WriteLine(p_msg is MessageMahjongGameIsWon ? "game won" : "game lost");
		}
	}

	/// <summary>One frame of game time, paced to the clock.</summary>
	private static void Frame()
	{
		// Game time always moves by FRAME_TIME; then the thread sleeps for what is left of 33 ms.
		// If a step took 10 ms, it sleeps 23 ms. If it took 40 ms, the remainder is negative and
		// it does not sleep, nor does the next frame catch up.
		long l_start = s_clock.ElapsedMilliseconds;
		EngineLoop.Step(FRAME_TIME);
		int l_rest = (int)(FRAME_TIME * 1000) - (int)(s_clock.ElapsedMilliseconds - l_start);
		if (l_rest > 0)
		{
			Thread.Sleep(l_rest);
		}
	}

	private static void Wait(string p_seconds)
	{
		float l_seconds;
		// The invariant culture makes "0.5" parse under any locale. A missing argument (null)
		// fails to parse and prints the usage line.
		if (!float.TryParse(p_seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out l_seconds))
		{
			Console.WriteLine("wait <seconds>");
			return;
		}
		// Rounds up to whole frames: "wait 1" gives 30 frames, "wait 0.05" gives ceil(1.5) = 2,
		// and zero or a negative number gives none.
		for (int l_i = 0; l_i < Mathf.CeilToInt(l_seconds / FRAME_TIME); l_i++)
		{
			Frame();
		}
	}

	/// <summary>An object by name, else the object of the first behaviour of that type name.</summary>
	private static GameObject FindTarget(string p_name)
	{
		// An exact object name is tried first, depth-first through the scene. Only when no object
		// has that name does the type-name search run.
		GameObject l_go = p_name == null ? null : s_scene.Find(p_name);
		if (l_go == null && p_name != null)
		{
			// The true argument includes inactive objects, so behaviours on hidden panels are
			// found as well. The first match in hierarchy order wins.
			foreach (MonoBehaviour l_mb in s_scene.root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (l_mb.GetType().Name == p_name)
				{
					return l_mb.gameObject;
				}
			}
			Console.WriteLine("no object '" + p_name + "'");
		}
		return l_go;
	}

	/// <summary>Calls p_method on the behaviours of p_target, optional parameters taking their defaults.</summary>
	private static bool Send(GameObject p_target, string p_method)
	{
		bool l_found = false;
		// Only the target's own behaviours are searched, not its children. Every behaviour that
		// has the method is invoked, so one command can run several methods.
		foreach (MonoBehaviour l_mb in p_target.GetComponents<MonoBehaviour>())
		{
			MethodInfo l_method = l_mb.GetType().GetMethod(p_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// Methods with any required parameter are skipped. Only methods that take no
			// parameters, or only optional ones, can be sent.
			if (l_method == null || Array.Exists(l_method.GetParameters(), p_p => !p_p.IsOptional))
			{
				continue;
			}
			l_found = true;
			// Each optional parameter gets its declared default.
			object[] l_args = Array.ConvertAll(l_method.GetParameters(), p_p => p_p.DefaultValue);
			try
			{
				l_method.Invoke(l_mb, l_args);
			}
			catch (TargetInvocationException l_e)
			{
				// Reflection wraps the method's own exception, so the inner one is printed. The
				// loop then goes on to the next behaviour.
				Console.WriteLine("exception in " + p_method + ": " + l_e.InnerException);
			}
		}
		if (!l_found)
		{
			Console.WriteLine("no method " + p_method + " on " + p_target.name);
		}
		return l_found;
	}

	private static void Press(string p_target, string p_method)
	{
		// FindTarget reports a missing object itself. A missing method name does nothing and
		// prints nothing.
		GameObject l_go = FindTarget(p_target);
		if (l_go != null && p_method != null)
		{
			// Trimmed because the method word may carry the rest of the line.
			Send(l_go, p_method.Trim());
		}
	}

	/// <summary>As the player's click: only a shown, enabled button answers.</summary>
	private static void Click(string p_button)
	{
		// Only exact object names are looked up here, never behaviour type names as in FindTarget.
		GameObject l_go = p_button == null ? null : s_scene.Find(p_button);
		if (l_go == null)
		{
			Console.WriteLine("no button '" + p_button + "'");
			return;
		}
		BoxCollider l_collider = l_go.GetComponent<BoxCollider>();
		// An object with no BoxCollider passes this check whenever it is active.
		if (!l_go.activeInHierarchy || (l_collider != null && !l_collider.enabled))
		{
			Console.WriteLine(p_button + " is not shown or not enabled");
			return;
		}
		System.Collections.Generic.KeyValuePair<GameObject, string> l_message;
		// Buttons built with a target are sent their mapped method. The others, such as the
		// message box buttons, get OnClick on themselves, and nothing fails if no behaviour
		// answers.
		if (s_scene.buttons.TryGetValue(p_button, out l_message))
		{
			Send(l_message.Key, l_message.Value);
		}
		else
		{
			l_go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	private static void Pick(string p_object, string p_value)
	{
		GameObject l_go = FindTarget(p_object);
		if (l_go == null || p_value == null)
		{
			return;
		}
		// When an object has both components, the popup list takes precedence.
		UIPopupList l_popup = l_go.GetComponent<UIPopupList>();
		UISlider l_slider = l_go.GetComponent<UISlider>();
		float l_number;
		if (l_popup != null)
		{
			// The value must equal an entry of the list exactly. Otherwise the entries are printed
			// and nothing changes.
			if (l_popup.items.Contains(p_value))
			{
				l_popup.value = p_value;
			}
			else
			{
				Console.WriteLine("'" + p_value + "' is not in the list: " + string.Join(", ", l_popup.items));
			}
		}
		else if (l_slider != null && float.TryParse(p_value, NumberStyles.Float, CultureInfo.InvariantCulture, out l_number))
		{
			// The parsed number is passed on as it is. A text that does not parse falls through to
			// the message below.
			l_slider.value = l_number;
		}
		else
		{
			Console.WriteLine(p_object + " is not a popup list or a slider");
		}
	}

	private static void PrintLabels(string p_object)
	{
		GameObject l_go = FindTarget(p_object);
		if (l_go == null)
		{
			return;
		}
		// GetComponentsInChildren also includes the object's own components, and the true argument
		// adds hidden ones, which are marked "(hidden)".
		foreach (UILabel l_label in l_go.GetComponentsInChildren<UILabel>(true))
		{
			Console.WriteLine("  " + l_label.gameObject.name + (l_label.gameObject.activeInHierarchy ? "" : " (hidden)") + ": " + l_label.text);
		}
		foreach (UIPopupList l_popup in l_go.GetComponentsInChildren<UIPopupList>(true))
		{
			Console.WriteLine("  " + l_popup.gameObject.name + (l_popup.gameObject.activeInHierarchy ? "" : " (hidden)") + ": " + l_popup.value + " (of " + string.Join(", ", l_popup.items) + ")");
		}
	}

	private static void ClickTile(string p_index)
	{
		MahjongManager l_manager = MahjongManager.Instance;
		int l_tile;
		if (l_manager == null || l_manager.mahjongGrid == null)
		{
			Console.WriteLine("no board");
		}
		else if (p_index == "advice")
		{
			// the pair the board highlights after the advice button: first tile, a frame, then the second
			MahjongGrid l_grid = l_manager.mahjongGrid;
			// A negative index means no advice has been given. An associated tile counts as gone
			// from the board, as PrintTiles also treats it, so such advice is stale.
			int l_second = l_grid.resultLastAdviceTile2;
			if (l_grid.resultLastAdviceTile1 < 0 || l_second < 0 || l_grid.isTileAssociated(l_grid.resultLastAdviceTile1) || l_grid.isTileAssociated(l_second))
			{
				Console.WriteLine("no advice shown");
				return;
			}
			// The tile's world centre goes through the board camera to a screen point, and the
			// click lands there, as the player's would.
			Input.ClickAt(s_scene.boardCamera.WorldToScreenPoint(l_manager.GetTileWorldCenter(l_grid.resultLastAdviceTile1)));
			// One frame between the clicks lets the first selection register before the second
			// click.
			Frame();
			Input.ClickAt(s_scene.boardCamera.WorldToScreenPoint(l_manager.GetTileWorldCenter(l_second)));
		}
		else if (!int.TryParse(p_index, out l_tile) || l_tile < 0 || l_tile >= l_manager.mahjongGrid.getCountOfTiles())
		{
			// With 144 tiles this prints "0 to 143".
			Console.WriteLine("tile <index> (0 to " + (l_manager.mahjongGrid.getCountOfTiles() - 1) + ")");
		}
		else
		{
			Input.ClickAt(s_scene.boardCamera.WorldToScreenPoint(l_manager.GetTileWorldCenter(l_tile)));
		}
	}

	private static void PrintTiles()
	{
		MahjongManager l_manager = MahjongManager.Instance;
		if (l_manager == null || l_manager.mahjongGrid == null)
		{
			Console.WriteLine("no board");
			return;
		}
		MahjongGrid l_grid = l_manager.mahjongGrid;
		// The resting count comes from the grid. The loop below lists every index that is not
		// associated, with face type/value, x,y,z and whether it is free.
		Console.WriteLine("tiles left: " + l_grid.commandGetCountOfRestingTiles());
		for (int l_i = 0; l_i < l_grid.getCountOfTiles(); l_i++)
		{
			if (!l_grid.isTileAssociated(l_i))
			{
				Console.WriteLine("  " + l_i + " face " + l_grid.getTypeOfTileAt(l_i) + "/" + l_grid.getValueOfTileAt(l_i)
					+ " at " + l_grid.getXOfTileAt(l_i) + "," + l_grid.getYOfTileAt(l_i) + "," + l_grid.getZOfTileAt(l_i)
					+ (l_grid.isTileFree(l_i) ? " free" : " blocked"));
			}
		}
	}
}
