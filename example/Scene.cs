/*
 * Builds the game's object hierarchy in code under one root, which stays inactive until every
 * object and reference is in place. Build calls BuildGlobals, BuildBoard and BuildUI to create the
 * named objects and their components. Wire then copies references between them, so it needs the
 * fields those methods set, and Build activates the root last. Small helpers create named
 * children: Button also records in buttons which object and method a click reaches, and Program's
 * click command reads that map. Find does the name lookups that Program relies on.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene the engine would load, built in code: global objects, the board camera and renderers,
/// the UI with every panel, and each public field the scripts read. Build() activates it last.
/// </summary>
public class Scene
{
	/// <summary>
	/// Parent of every object built here; Find starts its search at this object.
	/// </summary>
	public GameObject root;

	// global objects
	public GlobalFilesBehaviour filesBehaviour;
	/// <summary>
	/// Global components: set in BuildGlobals, read in Wire.
	/// </summary>
	public PlayerStatisticsEvaluator statisticsEvaluator;
	public Purchaser purchaser;
	public AdMobPluginDemoScript adMob;
	public MahjongManager mahjongManager;

	// board
	public Camera boardCamera;
	/// <summary>
	/// Board behaviours: Wire gives tiles and symbols the board camera; restCounts and shadows are
	/// only held.
	/// </summary>
	public TilesBehaviour tiles;
	public SymbolsBehaviour symbols;
	public RestCountBehaviour restCounts;
	public ShadowBehaviour shadows;

	// UI
	public MainToolbarController toolbar;
	/// <summary>
	/// Panels: each is created with a UIPanel component and handed to the toolbar in Wire.
	/// </summary>
	public GameObject winPanel;
	public GameObject tutorialPanel;
	public GameObject messageBoxPanel;
	public GameObject soundPanel;
	public GameObject quitGamePanel;
	public GameObject selectPlayerPanel;
	public GameObject changeLayoutPanel;
	public GameObject changeThemePanel;
	public GameObject changeThemePanelCombos;
	public GameObject creditsPanel;
	public GameObject pausePanel;
	public GameObject scorePanel;
	public GameObject themeLoadingPanel;
	public GameObject viewPanel;
	public GameObject bottomInformationLine;
	public GameObject barOffsetNode;
	public GameObject faderCollider;
	public GameObject layout3Panel;
	public GameObject scoreAndTimePanel;
	/// <summary>
	/// Dialog components added to their panels. Their own fields are filled as each panel is built,
	/// and their cross references in Wire.
	/// </summary>
	public DialogWin dialogWin;
	public MessageBoxController messageBox;
	public DialogChangeLayout2 dialogLayout2;
	public DialogChangeLayout3 dialogLayout3;
	public DialogChangeTheme dialogTheme;
	public ScoreAndTime scoreAndTime;
	public UIPopupList popupLanguage;
	public UIPopupList popupPlayer;
	public UIPopupList popupDifficulty;

	/// <summary>Button object name -> (object receiving the click, method sent), as a button message would.</summary>
	public Dictionary<string, KeyValuePair<GameObject, string>> buttons = new Dictionary<string, KeyValuePair<GameObject, string>>();

	/// <summary>Builds the whole scene under an inactive root, sets the fields, then activates it.</summary>
	public static Scene Build()
	{
		// a new scene starts with no observer left from an earlier one
		MessageDispatcher.Instance.Destroy();

		// Steps run in a fixed order: builders, then Wire, then activation.
		Scene l_scene = new Scene();
		l_scene.root = new GameObject("Scene");
		// A component added under an inactive root does not wake until activation, so no Awake
		// runs before Wire has set its fields.
		l_scene.root.SetActive(false);
		l_scene.BuildGlobals();
		l_scene.BuildBoard();
		l_scene.BuildUI();
		// Wire reads fields set by all three builders, for example toolbar.winPanel, so it must
		// follow them.
		l_scene.Wire();
		// Activation wakes every component under the root, except those under objects that were
		// deactivated themselves, such as the layout 3 panel.
		l_scene.root.SetActive(true);
		return l_scene;
	}

	private void BuildGlobals()
	{
		// Globals is the root's first child. Its children are created with GlobalFirstScript first
		// and GlobalLastScriptForExit last. Components not kept in fields, such as ThemeManager,
		// are reached elsewhere through their static Instance, as Program does.
		GameObject l_globals = Child(root, "Globals");
		Child(l_globals, "GlobalFirstScript").AddComponent<GlobalFirstScript>();
		filesBehaviour = Child(l_globals, "GlobalFilesBehaviour").AddComponent<GlobalFilesBehaviour>();
		Child(l_globals, "GlobalWebServerBehaviour").AddComponent<GlobalWebServerBehaviour>();
		Child(l_globals, "GlobalAsyncTaskBehaviour").AddComponent<GlobalAsyncTaskBehaviour>();
		Child(l_globals, "ThemeManager").AddComponent<ThemeManager>();
		statisticsEvaluator = Child(l_globals, "PlayerStatisticsEvaluator").AddComponent<PlayerStatisticsEvaluator>();
		purchaser = Child(l_globals, "Purchaser").AddComponent<Purchaser>();
		adMob = Child(l_globals, "AdMobPluginDemoScript").AddComponent<AdMobPluginDemoScript>();
		mahjongManager = Child(l_globals, "MahjongManager").AddComponent<MahjongManager>();
		Child(l_globals, "GlobalLastScriptForExit").AddComponent<GlobalLastScriptForExit>();
	}

	private void BuildBoard()
	{
		// orthographic, one world unit a pixel, looking at the board from in front
		GameObject l_cameraObject = Child(root, "BoardCamera");
		// The camera is used for the board and is given to the manager, the tiles, the symbols and
		// the toolbar in Wire.
		boardCamera = l_cameraObject.AddComponent<Camera>();
		boardCamera.orthographic = true;
		// An orthographic size is half the view height in world units, so half the pixel height
		// gives one world unit per pixel.
		boardCamera.orthographicSize = boardCamera.pixelHeight / 2f;
		// Centred on half the screen size, the camera puts world (0,0) at the bottom-left screen
		// corner. On an 800x600 view it sits at (400,300,-1000), so world x,y equal screen pixels,
		// which Program's tile clicks rely on.
		l_cameraObject.transform.position = new Vector3(boardCamera.pixelWidth / 2f, boardCamera.pixelHeight / 2f, -1000f);
		l_cameraObject.AddComponent<BackgroundImageBehaviour>();

		// Holds the four renderer behaviours. None of them is a button, so only press can reach
		// them.
		GameObject l_board = Child(root, "Board");
		tiles = Child(l_board, "Tiles").AddComponent<TilesBehaviour>();
		symbols = Child(l_board, "Symbols").AddComponent<SymbolsBehaviour>();
		restCounts = Child(l_board, "RestCounts").AddComponent<RestCountBehaviour>();
		shadows = Child(l_board, "Shadows").AddComponent<ShadowBehaviour>();
	}

	private void BuildUI()
	{
		GameObject l_ui = Child(root, "UI");

		// the panels come before the toolbar: they wake with the scene, then the toolbar's Awake
		// hides them
		GameObject l_panels = Child(l_ui, "Panels");
		// The toolbar panel is created after Panels, so it is a later sibling.
		GameObject l_bar = Panel(l_ui, "MainToolbar");
		// MainToolbarController is the receiver of most button routes below, and Wire hands it
		// every panel.
		toolbar = l_bar.AddComponent<MainToolbarController>();
		barOffsetNode = Child(l_bar, "BarOffset");
		// Each toolbar button maps to a method sent to the toolbar object; Program.Click sends it
		// to every behaviour there that has a method of that name.
		Button(barOffsetNode, "ButtonNewGame", l_bar, "OnButtonStartNewGame");
		Button(barOffsetNode, "ButtonReplay", l_bar, "OnButtonReplay");
		Button(barOffsetNode, "ButtonUndo", l_bar, "OnButtonUndo");
		Button(barOffsetNode, "ButtonAdvice", l_bar, "OnButtonAdvice");
		Button(barOffsetNode, "ButtonPause", l_bar, "OnButtonPause");
		Button(barOffsetNode, "Button2D3D", l_bar, "OnButton2D3D");
		Button(barOffsetNode, "ButtonSound", l_bar, "OpenSoundDialog");
		Button(barOffsetNode, "ButtonStats", l_bar, "OnButtonShowStats");
		Button(barOffsetNode, "ButtonTutorial", l_bar, "OpenTutorialDialog");
		Button(barOffsetNode, "ButtonQuit", l_bar, "OpenQuitGameDialog");
		Button(barOffsetNode, "ButtonLayout", l_bar, "OpenChangeLayoutDialog");
		Button(barOffsetNode, "ButtonTheme", l_bar, "OpenChangeThemeDialog");
		Button(barOffsetNode, "ButtonPlayer", l_bar, "OpenChangePlayerDialog");
		Button(barOffsetNode, "ButtonCredits", l_bar, "ShowCreditsDialog");
		Button(barOffsetNode, "ButtonWebsite", l_bar, "ShowWebsite");
		Button(barOffsetNode, "ButtonFacebook", l_bar, "ShowFacebook");
		Button(barOffsetNode, "ButtonTwitter", l_bar, "ShowTwitter");
		Button(barOffsetNode, "ButtonShowToolbar", l_bar, "OnShowMainToolbar");
		Button(barOffsetNode, "ButtonHideToolbar", l_bar, "OnHideMainToolBar");
		// The fader gets a collider but no route, so clicking it sends OnClick to the fader
		// itself.
		faderCollider = Child(l_bar, "Fader");
		faderCollider.AddComponent<BoxCollider>();

		// These builders set the dialog fields that Wire reads later.
		BuildWin(l_panels, l_bar);
		BuildMessageBox(l_panels, l_bar);
		BuildLayout2(l_panels, l_bar);
		BuildTheme(l_panels, l_bar);

		tutorialPanel = Panel(l_panels, "TutorialPanel");
		Label(tutorialPanel, "TutorialText");
		// Close buttons of the simple panels all route CloseTopDialog to the toolbar.
		Button(tutorialPanel, "TutorialClose", l_bar, "CloseTopDialog");

		soundPanel = Panel(l_panels, "SoundPanel");
		GameObject l_soundSliderObject = Child(soundPanel, "SoundSlider");
		l_soundSliderObject.AddComponent<UISlider>();
		// The slider's SliderLogic is given the SoundValue label created under the slider.
		l_soundSliderObject.AddComponent<SliderLogic>().label = Label(l_soundSliderObject, "SoundValue");
		Button(soundPanel, "SoundClose", l_bar, "CloseTopDialog");

		quitGamePanel = Panel(l_panels, "QuitGamePanel");
		Label(quitGamePanel, "QuitText");
		Button(quitGamePanel, "QuitClose", l_bar, "CloseTopDialog");

		selectPlayerPanel = Panel(l_panels, "SelectPlayerPanel");
		Button(selectPlayerPanel, "PlayerClose", l_bar, "CloseTopDialog");

		creditsPanel = Panel(l_panels, "CreditsPanel");
		Label(creditsPanel, "CreditsText");
		Button(creditsPanel, "CreditsClose", l_bar, "CloseTopDialog");

		pausePanel = Panel(l_panels, "PausePanel");
		Button(pausePanel, "PauseResume", l_bar, "OnDisablePause");

		scorePanel = Panel(l_panels, "ScorePanel");
		Button(scorePanel, "ScoreClose", l_bar, "CloseTopDialog");

		viewPanel = Panel(l_panels, "ViewPanel");
		Button(viewPanel, "ViewClose", l_bar, "CloseTopDialog");

		// the toolbar reads the first slider and the first label under it
		themeLoadingPanel = Panel(l_panels, "ThemeLoadingPanel");
		Child(themeLoadingPanel, "LoadingSlider").AddComponent<UISlider>();
		Label(themeLoadingPanel, "LoadingLabel");

		bottomInformationLine = Panel(l_panels, "BottomLine");
		// The bottom label also gets a UILocalize component.
		Label(bottomInformationLine, "BottomLabel").gameObject.AddComponent<UILocalize>();

		// The layout 3 dialog and the score panel are built last, after the panels the toolbar
		// receives.
		BuildLayout3(l_panels, l_bar);
		BuildScoreAndTime(l_panels);
	}

	private void BuildWin(GameObject p_panels, GameObject p_bar)
	{
		// Every DialogWin field is a named child of the win panel. Its buttons route to the win
		// panel itself, so DialogWin receives their methods.
		winPanel = Panel(p_panels, "WinPanel");
		dialogWin = winPanel.AddComponent<DialogWin>();
		dialogWin.recapText = Label(winPanel, "WinRecap");
		dialogWin.layout = Sprite(winPanel, "WinLayout");
		dialogWin.rankScore = Label(winPanel, "WinRankScore");
		dialogWin.playerScore = Label(winPanel, "WinPlayerScore");
		dialogWin.worldwideScore = Label(winPanel, "WinWorldwideScore");
		dialogWin.rankTime = Label(winPanel, "WinRankTime");
		dialogWin.playerTime = Label(winPanel, "WinPlayerTime");
		dialogWin.worldwideTime = Label(winPanel, "WinWorldwideTime");
		dialogWin.dummyPositionForScoreAndTime = Child(winPanel, "WinScoreAndTimePosition");
		dialogWin.hearts = Child(winPanel, "WinHearts");
		dialogWin.hearts.AddComponent<UITexture>();
		dialogWin.thanksSmiley = Sprite(winPanel, "WinThanks").gameObject;
		dialogWin.facebookObject = Child(winPanel, "WinFacebookObject");
		dialogWin.websiteButton = Button(winPanel, "WinWebsite", winPanel, "OnButtonWebsite");
		dialogWin.facebookButton = Button(winPanel, "WinFacebook", winPanel, "OnButtonFacebook");
		dialogWin.buttonRateApplication = Button(winPanel, "WinRate", winPanel, "OnRateApplication");
		dialogWin.buyLicenceButton = Button(winPanel, "WinBuyLicence", winPanel, "OnButtonBuyLicence");
		dialogWin.restoreLicenceButton = Button(winPanel, "WinRestoreLicence", winPanel, "OnButtonRestoreLicence");
		GameObject l_controls = Child(winPanel, "WinControls");
		// The four play and change buttons sit under WinControls, which the dialog holds as the
		// root of its control buttons.
		dialogWin.nodeRootOfControlButtons = l_controls;
		Button(l_controls, "WinPlaySame", winPanel, "OnButtonPlaySame");
		Button(l_controls, "WinPlayNext", winPanel, "OnButtonPlayNextAuto");
		Button(l_controls, "WinSelectLayout", winPanel, "OnButtonSelectLayout");
		Button(l_controls, "WinChangeTheme", winPanel, "OnButtonChangeTheme");
		// This is the toolbar object, not its controller.
		dialogWin.mainToolBar = p_bar;
	}

	private void BuildMessageBox(GameObject p_panels, GameObject p_bar)
	{
		messageBoxPanel = Panel(p_panels, "MessageBoxPanel");
		messageBox = messageBoxPanel.AddComponent<MessageBoxController>();
		// Its four buttons get no route, so Program.Click falls back to sending OnClick to each of
		// them.
		messageBox.mainToolBar = p_bar;
		messageBox.title = Label(messageBoxPanel, "MessageBoxTitle");
		messageBox.body = Label(messageBoxPanel, "MessageBoxBody");
		// these answer through UIEventListener, set up by the box itself
		messageBox.okButton = Button(messageBoxPanel, "MessageBoxYes", null, null);
		messageBox.noButton = Button(messageBoxPanel, "MessageBoxNo", null, null);
		messageBox.okButtonMiddle = Button(messageBoxPanel, "MessageBoxOk", null, null);
		messageBox.cancelButtonMiddle = Button(messageBoxPanel, "MessageBoxCancel", null, null);
	}

	private void BuildLayout2(GameObject p_panels, GameObject p_bar)
	{
		changeLayoutPanel = Panel(p_panels, "ChangeLayoutPanel");
		dialogLayout2 = changeLayoutPanel.AddComponent<DialogChangeLayout2>();
		dialogLayout2.mainToolBar = p_bar;
		// Layout dialog buttons route to the dialog's own panel.
		dialogLayout2.closeButton = Button(changeLayoutPanel, "LayoutClose", changeLayoutPanel, "CloseDialog");
		Button(changeLayoutPanel, "LayoutScoreTime", changeLayoutPanel, "SwitchScoreTime");
		// Five medals: the arrays are filled by the same index, and medal i is named and routed
		// with number i+1, e.g. LayoutMedal3 sends ChangeMedal3.
		dialogLayout2.medalsGameObjects = new GameObject[5];
		dialogLayout2.medals = new UISprite[5];
		dialogLayout2.medalsBackgrounds = new UISprite[5];
		for (int l_i = 0; l_i < 5; l_i++)
		{
			GameObject l_medal = Button(changeLayoutPanel, "LayoutMedal" + (l_i + 1), changeLayoutPanel, "ChangeMedal" + (l_i + 1));
			dialogLayout2.medalsGameObjects[l_i] = l_medal;
			dialogLayout2.medalsBackgrounds[l_i] = Sprite(l_medal, "LayoutMedalBackground" + (l_i + 1));
			dialogLayout2.medals[l_i] = Sprite(l_medal, "LayoutMedalFill" + (l_i + 1));
		}
		// One slot per page entry. Object names use two digits and method names do not: i = 6
		// gives LayoutSlot07 and StartLayout7.
		int l_count = GlobalUtils.LAYOUTS_PER_PAGE;
		dialogLayout2.layouts = new UISprite[l_count];
		dialogLayout2.title = new UILabel[l_count];
		dialogLayout2.performanceValue = new UILabel[l_count];
		dialogLayout2.slider = new UISlider[l_count];
		for (int l_i = 0; l_i < l_count; l_i++)
		{
			string l_number = (l_i + 1).ToString("00");
			GameObject l_slot = Button(changeLayoutPanel, "LayoutSlot" + l_number, changeLayoutPanel, "StartLayout" + (l_i + 1));
			// The slot itself carries the layout sprite, with title, performance label and slider
			// as its children.
			dialogLayout2.layouts[l_i] = l_slot.AddComponent<UISprite>();
			dialogLayout2.title[l_i] = Label(l_slot, "LayoutTitle" + l_number);
			dialogLayout2.performanceValue[l_i] = Label(l_slot, "LayoutPerformance" + l_number);
			dialogLayout2.slider[l_i] = Child(l_slot, "LayoutSlider" + l_number).AddComponent<UISlider>();
		}
	}

	private void BuildTheme(GameObject p_panels, GameObject p_bar)
	{
		changeThemePanel = Panel(p_panels, "ChangeThemePanel");
		dialogTheme = changeThemePanel.AddComponent<DialogChangeTheme>();
		dialogTheme.mainToolBar = p_bar;
		dialogTheme.closeButton = Button(changeThemePanel, "ThemeClose", changeThemePanel, "CloseDialog");
		dialogTheme.dialogCreatePlayer = Child(changeThemePanel, "ThemeCreatePlayer");
		dialogTheme.facebookObject = Child(changeThemePanel, "ThemeFacebookObject");
		dialogTheme.labelTotalTime = Label(changeThemePanel, "ThemeTotalTime").gameObject;
		// Button i gets l_methods[i], so the two lists are paired by position. THEME_COUNT must
		// not exceed six, and THEME_IDENTIFIERS needs that many non-empty entries, or the loop
		// throws.
		string[] l_methods = { "OnAsian", "OnHalloween", "OnEaster", "OnNeutral", "OnWonderland", "OnChristmas" };
		int l_themes = GlobalUtils.THEME_COUNT;
		dialogTheme.themesSprites = new GameObject[l_themes];
		// Medals are kept in one flat array of five per theme: theme i, medal j sits at i * 5 + j,
		// so theme 2, medal index 2 is entry 12.
		dialogTheme.medals = new UISprite[l_themes * 5];
		dialogTheme.playerScores = new UILabel[l_themes];
		dialogTheme.worldwideRanks = new UILabel[l_themes];
		dialogTheme.worldwideScores = new UILabel[l_themes];
		for (int l_i = 0; l_i < l_themes; l_i++)
		{
			// one button a theme, in GlobalUtils.THEME_IDENTIFIERS order, with its 5 medals and 3 labels
			string l_name = "Theme" + char.ToUpper(GlobalUtils.THEME_IDENTIFIERS[l_i][0]) + GlobalUtils.THEME_IDENTIFIERS[l_i].Substring(1);
			GameObject l_theme = Button(changeThemePanel, l_name, changeThemePanel, l_methods[l_i]);
			l_theme.AddComponent<UISprite>();
			dialogTheme.themesSprites[l_i] = l_theme;
			dialogTheme.playerScores[l_i] = Label(l_theme, l_name + "PlayerScore");
			dialogTheme.worldwideRanks[l_i] = Label(l_theme, l_name + "WorldwideRank");
			dialogTheme.worldwideScores[l_i] = Label(l_theme, l_name + "WorldwideScore");
			for (int l_j = 0; l_j < 5; l_j++)
			{
				dialogTheme.medals[l_i * 5 + l_j] = Sprite(l_theme, l_name + "Medal" + (l_j + 1));
			}
		}

		// the combos panel holds the three lists; each sends its change method to the dialog
		changeThemePanelCombos = Panel(p_panels, "ChangeThemeCombosPanel");
		// A popup change calls the named method on the theme panel, where DialogChangeTheme sits,
		// although the lists live on the combos panel.
		popupLanguage = Popup(changeThemePanelCombos, "PopupLanguage", changeThemePanel, "UpdateDifficultyList");
		popupPlayer = Popup(changeThemePanelCombos, "PopupPlayer", changeThemePanel, "OnPlayerChange");
		popupDifficulty = Popup(changeThemePanelCombos, "PopupDifficulty", changeThemePanel, "OnDifficultyChange");
		dialogTheme.popupListLanguage = popupLanguage.gameObject;
		dialogTheme.popupListPlayer = popupPlayer.gameObject;
		dialogTheme.popupListDifficulty = popupDifficulty.gameObject;
	}

	private void BuildLayout3(GameObject p_panels, GameObject p_bar)
	{
		// the alternate layout dialog: not on the toolbar, so it starts hidden
		layout3Panel = Panel(p_panels, "ChangeLayout3Panel");
		// Deactivated before its component is added, so the panel stays inactive after the root is
		// activated, and its component does not wake then.
		layout3Panel.SetActive(false);
		dialogLayout3 = layout3Panel.AddComponent<DialogChangeLayout3>();
		dialogLayout3.mainToolBar = p_bar;
		dialogLayout3.closeButton = Button(layout3Panel, "Layout3Close", layout3Panel, "CloseDialog");
		dialogLayout3.selectedLayoutTitle = Label(layout3Panel, "Layout3SelectedTitle").gameObject;
		dialogLayout3.selectedObjectPointsLabel = Label(layout3Panel, "Layout3PointsLabel").gameObject;
		dialogLayout3.selectedObjectPointsSlider = Child(layout3Panel, "Layout3PointsSlider");
		dialogLayout3.selectedObjectPointsSlider.AddComponent<UISlider>();
		dialogLayout3.selectedObjectScoresLabel = Label(layout3Panel, "Layout3ScoresLabel").gameObject;
		dialogLayout3.selectedObjectScoresSlider = Child(layout3Panel, "Layout3ScoresSlider");
		dialogLayout3.selectedObjectScoresSlider.AddComponent<UISlider>();
		// a layout's index is read from its parent's name ("L07" -> 7); its first sprite is the highlight
		int l_count = GlobalUtils.LAYOUTS_PER_PAGE;
		dialogLayout3.layouts = new GameObject[l_count];
		for (int l_i = 0; l_i < l_count; l_i++)
		{
			// The L01, L02 holders exist for the index read from the parent's name. Two-digit
			// formatting widens to three digits past 99.
			GameObject l_holder = Child(layout3Panel, "L" + (l_i + 1).ToString("00"));
			GameObject l_layout = Child(l_holder, "Layout3Layout" + (l_i + 1).ToString("00"));
			Sprite(l_layout, "Layout3Highlight" + (l_i + 1).ToString("00"));
			dialogLayout3.layouts[l_i] = l_layout;
		}
	}

	private void BuildScoreAndTime(GameObject p_panels)
	{
		scoreAndTimePanel = Panel(p_panels, "ScoreAndTimePanel");
		// The score panel is also handed to DialogWin in Wire.
		scoreAndTime = scoreAndTimePanel.AddComponent<ScoreAndTime>();
		scoreAndTime.scoreLabel = Label(scoreAndTimePanel, "ScoreLabel");
		scoreAndTime.timeLabel = Label(scoreAndTimePanel, "TimeLabel");
		scoreAndTime.comboLabel = Label(scoreAndTimePanel, "ComboLabel");
		// The avatar is a UITexture on its own child object.
		scoreAndTime.avatarTexture = Child(scoreAndTimePanel, "Avatar").AddComponent<UITexture>();
	}

	/// <summary>The references between objects, as the scene file holds them.</summary>
	private void Wire()
	{
		// Reads fields from all the builders, so it must run after them and before activation.
		GameObject l_bar = toolbar.gameObject;
		GameObject l_evaluator = statisticsEvaluator.gameObject;

		filesBehaviour.mainToolBar = l_bar;
		mahjongManager.boardCamera = boardCamera;
		mahjongManager.mainToolBar = l_bar;
		mahjongManager.playerStatisticsEvaluator = l_evaluator;
		tiles.boardCamera = boardCamera;
		symbols.boardCamera = boardCamera;

		toolbar.gameCamera = boardCamera;
		toolbar.winPanel = winPanel;
		toolbar.tutorialPanel = tutorialPanel;
		toolbar.messageBoxPanel = messageBoxPanel;
		toolbar.soundPanel = soundPanel;
		toolbar.quitGamePanel = quitGamePanel;
		toolbar.selectPlayerPanel = selectPlayerPanel;
		toolbar.changeLayoutPanel = changeLayoutPanel;
		toolbar.changeThemePanel = changeThemePanel;
		toolbar.changeThemePanelCombos = changeThemePanelCombos;
		toolbar.creditsPanel = creditsPanel;
		toolbar.pausePanel = pausePanel;
		toolbar.scorePanel = scorePanel;
		toolbar.themeLoadingPanel = themeLoadingPanel;
		toolbar.viewPanel = viewPanel;
		toolbar.bottomInformationLine = bottomInformationLine;
		toolbar.barOffsetNode = barOffsetNode;
		toolbar.faderCollider = faderCollider;
		// FacebookObject is created here under the toolbar object, not in BuildUI.
		toolbar.facebookObject = Child(l_bar, "FacebookObject");

		// The purchaser is passed as its GameObject, while the ad script is passed as the
		// component.
		dialogWin.purchaser = purchaser.gameObject;
		dialogWin.adMobPluginDemoScript = adMob;
		dialogWin.goScoreAndTime = scoreAndTimePanel;
		dialogWin.playerStatisticsEvaluator = l_evaluator;

		dialogLayout2.adMobPluginDemoScript = adMob;
		dialogLayout2.playerStatisticsEvaluator = l_evaluator;
		dialogLayout3.adMobPluginDemoScript = adMob;
		dialogLayout3.playerStatisticsEvaluator = l_evaluator;
		dialogTheme.playerStatisticsEvaluator = l_evaluator;
		scoreAndTime.playerStatisticsEvaluator = l_evaluator;
	}

	/// <summary>The first object named p_name under the root, hidden ones included; null when none.</summary>
	public GameObject Find(string p_name)
	{
		// Searches depth-first from the root, the root included, and children in creation order.
		// Of two objects with the same name, the one met first in that order is returned.
		return Find(root.transform, p_name);
	}

	private static GameObject Find(Transform p_parent, string p_name)
	{
		if (p_parent.gameObject.name == p_name)
		{
			return p_parent.gameObject;
		}
		for (int l_i = 0; l_i < p_parent.childCount; l_i++)
		{
			// Returns as soon as a branch finds a match, so later siblings are not searched.
			GameObject l_found = Find(p_parent.GetChild(l_i), p_name);
			if (l_found != null)
			{
				return l_found;
			}
		}
		return null;
	}

	private static GameObject Child(GameObject p_parent, string p_name)
	{
		GameObject l_go = new GameObject(p_name);
		// Passing false keeps the default local transform, so each child sits at its parent's
		// position.
		l_go.transform.SetParent(p_parent.transform, false);
		return l_go;
	}

	private static GameObject Panel(GameObject p_parent, string p_name)
	{
		GameObject l_go = Child(p_parent, p_name);
		// Every panel, the toolbar included, gets a UIPanel component.
		l_go.AddComponent<UIPanel>();
		return l_go;
	}

	private static UILabel Label(GameObject p_parent, string p_name)
	{
		return Child(p_parent, p_name).AddComponent<UILabel>();
	}

	private static UISprite Sprite(GameObject p_parent, string p_name)
	{
		return Child(p_parent, p_name).AddComponent<UISprite>();
	}

	private static UIPopupList Popup(GameObject p_parent, string p_name, GameObject p_receiver, string p_function)
	{
		UIPopupList l_popup = Child(p_parent, p_name).AddComponent<UIPopupList>();
		// The list sends functionName to eventReceiver when its value changes. The receiver may
		// sit on another panel.
		l_popup.eventReceiver = p_receiver;
		l_popup.functionName = p_function;
		return l_popup;
	}

	/// <summary>A clickable object; a click sends p_method to p_target (or OnClick to itself when no target).</summary>
	private GameObject Button(GameObject p_parent, string p_name, GameObject p_target, string p_method)
	{
		GameObject l_go = Child(p_parent, p_name);
		// The collider is what Program.Click checks for an enabled button.
		l_go.AddComponent<BoxCollider>();
		if (p_target != null)
		{
			// Only buttons with a target are recorded; a second button of the same name would
			// replace the first entry.
			buttons[p_name] = new KeyValuePair<GameObject, string>(p_target, p_method);
		}
		return l_go;
	}
}
