/// <summary>
/// Theme-selection dialog: it lists the themes with per-player medals, scores and worldwide ranks,
/// and loads, or first downloads, the theme the user picks. Language, player and difficulty combos
/// feed the working player and difficulty into UpdateStatistics, which starts a player-statistics
/// read and a web best-score read and tracks them with a request counter. A theme choice goes
/// through ChangeThemeThenShowLayoutDialog, which downloads the asset bundle and writes it to disk
/// if needed. Completion comes back as MessageThemeLoaded, and OnThemeLoaded stores the theme and
/// calls the matching layout-dialog method on the toolbar by name. The nested ThemeDataManager owns
/// the per-theme score labels.
/// </summary>
public class DialogChangeTheme : UnityEngine.MonoBehaviour, IMessageObserver {
	public UnityEngine.GameObject mainToolBar;
	private MainToolbarController _mainToolBar;
	public UnityEngine.GameObject dialogCreatePlayer;

	public UnityEngine.GameObject closeButton;

	public UnityEngine.GameObject popupListLanguage;
	public UnityEngine.GameObject popupListPlayer;
	public UnityEngine.GameObject popupListDifficulty;

    public UnityEngine.GameObject playerStatisticsEvaluator;
    public UnityEngine.GameObject labelTotalTime;

	/// <summary>
	/// Indexed like GlobalUtils.THEME_IDENTIFIERS; it needs at least THEME_COUNT entries, as do
	/// playerScores, worldwideRanks and worldwideScores, which ThemeDataManager reads by the same
	/// index.
	/// </summary>
	public UnityEngine.GameObject[] themesSprites;
	/// <summary>
	/// Five medals per theme, laid out theme after theme: medal j of theme i is at i * 5 + j.
	/// </summary>
	public UISprite[] medals;
	public UILabel[] playerScores;
	public UILabel[] worldwideRanks;
	public UILabel[] worldwideScores;

	private PlayerStatisticsEvaluator _statisticsEvaluator;

	private WebServerStats_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME webServerStartsBestScores;

	/// <summary>
	/// Player and difficulty used for the next statistics request; the combos update these, and
	/// UpdateRequests compares them with the last values it requested.
	/// </summary>
	private string workingPlayerId;
	private StatisticEntry.Difficulty workingDifficulty = StatisticEntry.Difficulty.DIFFICULTY_NORMAL;

	public float alphaForNotDownloadedThemes = 0.9f;

	private UIPopupList _popupListLanguage;
	private UIPopupList _popupListPlayer;
	private UIPopupList _popupListDifficulty;
	
	private WebServerStats_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME webServerStartsBestPerformances;

    /// <summary>
    /// Theme that was current when a load started; reloaded by OnCorruptThemeFileDialogClosed if
    /// the new theme turns out broken.
    /// </summary>
    private string _themeToLoadIfFailureOfCurrentLoading;
    private ThemeDataManager themeDataManager;

	/// <summary>
	/// Toolbar method name sent through CallFunc once the theme has loaded; null means a load that
	/// should leave this dialog open.
	/// </summary>
	private string _functionToCallWhenThemeLoaded;
	private string _themeToPutInRegistryWhenThemeLoaded;

	/// <summary>
	/// True while OnEnable fills the combos, so that the change callbacks raised by setting their
	/// values are ignored.
	/// </summary>
	private bool _isInitializationInProgress = true;

	private WebServerStatsUPLOAD_UNPOSTED_STATISTICS statisticsToUpload;
	private string _curLanguage;

	/// <summary>
	/// Number of the two statistics callbacks still outstanding from the last batch; 0 when none is
	/// in flight.
	/// </summary>
	private int _requestsCounter =0;
	/// <summary>
	/// Set by UpdateStatistics; a request waits here until the counter reaches 0.
	/// </summary>
	private bool _isPendingRequest;
	/// <summary>
	/// Guards against starting a second theme load or download while one is running; cleared on
	/// start and set back by each end or failure path.
	/// </summary>
	private bool _isAllowLoadingANewTheme = true;
	/// <summary>
	/// Forces a new statistics request even when player and difficulty have not changed, as after a
	/// won game.
	/// </summary>
	private bool _invalidateStats = true;
	private bool _isMedalsDrawn;

	private string _lastPlayerUsedForStats;
	private StatisticEntry.Difficulty _lastDifficultyUsedForStats;
    /// <summary>
    /// Starts true, so the close button stays hidden until a game layout has been loaded; picking a
    /// theme sets it back to true.
    /// </summary>
    private bool _isThemeHasChangedDuringGame = true;

	public UnityEngine.GameObject facebookObject;
    
	private string _themeBeingDownloaded;
	/// <summary>
	/// Kept so that OnCancelThemeDownload can set its abort flag.
	/// </summary>
	private WWWIP _currentWebLoadingObject;
	private string _assetBundleName;
    
    private void Awake() {
        
		if(popupListLanguage != null)
		{
			_popupListLanguage = popupListLanguage.GetComponent<UIPopupList>();
		}
		if(popupListPlayer != null)
		{
			_popupListPlayer = popupListPlayer.GetComponent<UIPopupList>();
		}
		if(popupListDifficulty != null)
		{
			_popupListDifficulty = popupListDifficulty.GetComponent<UIPopupList>();
		}
        if (this.playerStatisticsEvaluator != null)
        {
            _statisticsEvaluator = playerStatisticsEvaluator.GetComponent<PlayerStatisticsEvaluator>();
        }
		if(mainToolBar != null) {
			_mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
		}

        // Built after the label arrays are assigned in the inspector, because its constructor
        // reads them.
        this.themeDataManager = new ThemeDataManager(this);

		// These registrations are how theme-load results and game events reach OnMessage.
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageThemeLoaded));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageLoadNewGameLayout));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsWon));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageListOfAvailableThemesUpdated));

	}

	#region IMessageObserver implementation

	void IMessageObserver.OnMessage (IMessage p_msg)
	{
		System.Type l_type = p_msg.GetType();
		// Exact type comparison, so a subclass of one of these message types would match no
		// branch.
		if(l_type == typeof(MessageThemeLoaded))
		{
			MessageThemeLoaded ml = (MessageThemeLoaded) p_msg;
			OnThemeLoaded(ml.isSuccess);
		}
		else if (l_type == typeof(MessageMahjongGameIsWon)) {
			this._invalidateStats = true;
		}
		else if (l_type == typeof(MessageLoadNewGameLayout)) {
			// A new layout was loaded, so the next OnEnable shows the close button again.
			this._isThemeHasChangedDuringGame = false;
		}
		else if (l_type == typeof(MessageListOfAvailableThemesUpdated)) {
			this.UpdateThemesSpritesAlpha ();
		}
	}

	#endregion


	/// <summary>
	/// Completion of any theme load, whether started here or by the retry after a failure. On
	/// failure the broken theme is removed from disk and the previous theme is reloaded once the
	/// alert is closed; that reload leaves this dialog open, with no layout dialog.
	/// </summary>
	private void OnThemeLoaded(bool p_isSuccess)
	{
		if(p_isSuccess)
		{
			// Only a load started by a theme button closes this dialog; the retry after a failure
			// leaves it open.
			if(this._functionToCallWhenThemeLoaded != null) {
				this.CloseDialogButKeepOnStack();
			}

			if(this._themeToPutInRegistryWhenThemeLoaded != null) {
				UserPreferences.SetCurrentTheme(this._themeToPutInRegistryWhenThemeLoaded);
			}

			this.CallFunc(this._functionToCallWhenThemeLoaded);
            // The load succeeded, so there is no longer a fallback theme to restore.
            this._themeToLoadIfFailureOfCurrentLoading = null;
			ThemeManager.Instance.loadAvailableThemes();
		}
		else {

			this._isAllowLoadingANewTheme = true;

			// The load failed with the theme still recorded as pending; it is deleted before the
			// name is cleared below.
			ThemeManager.Instance.DeleteThemeFromDisk (this._themeToPutInRegistryWhenThemeLoaded);

		    UnityEngine.Debug.LogWarning("Theme: " + this._themeToPutInRegistryWhenThemeLoaded
		        + " was removed from device.");

            // Clearing both lets the retry in OnCorruptThemeFileDialogClosed complete without
            // changing the stored theme or opening a layout dialog.
            this._themeToPutInRegistryWhenThemeLoaded = null;
            this._functionToCallWhenThemeLoaded = null;
            this._mainToolBar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_ALERT, 
				"dialog.selecttheme.dialog.corruptedThemeFile",
				this.OnCorruptThemeFileDialogClosed);
		}
	}

	private void OnCorruptThemeFileDialogClosed(bool p_value)
	{
        ThemeManager.Instance.LoadTheme(this._themeToLoadIfFailureOfCurrentLoading);
	}
    #region Functions

	public void OnEnable()
	{
		// Raised for the whole setup below; setting popup values fires OnPlayerChange and
		// OnDifficultyChange, which check this flag.
		_isInitializationInProgress = true;

		this.workingPlayerId = UserPreferences.GetCurrentPlayerID();
		this.workingDifficulty = UserPreferences.GetCurrentDifficulty();
		// Language comes first, because UpdateDifficultyList applies the selected language before
		// building the localized difficulty labels.
		UpdateLanguageList();
		InitializePlayerCombo();
		UpdateDifficultyList();

		// Escape in FixedUpdate honours the same state, since it only closes the dialog while this
		// button is active.
		this.closeButton.SetActive (! this._isThemeHasChangedDuringGame);
		// UpdateMedals runs only while the dialog is shown, so the scene's start, which hides it,
		// stops it; medals not drawn yet are asked for again.
		if(! this._isMedalsDrawn) {
			this._invalidateStats = true;
		}
		// A null field means no upload is in progress, so a new one is created and its callback
		// refreshes the statistics; if an earlier upload object is still held, the refresh is
		// started here.
		if(statisticsToUpload == null) {
			statisticsToUpload = new WebServerStatsUPLOAD_UNPOSTED_STATISTICS(this.OnStatisticsUnpostedSent);
		}
		else {
			this.UpdateStatistics();
		}

		this.UpdateThemesSpritesAlpha ();
		this._isInitializationInProgress = false;

		this._isAllowLoadingANewTheme = true;

    }

	public void Update()
	{
		// Redraws the total-time label once each time the language changes, but only after setup
		// and once the evaluator is ready.
		if(! this._isInitializationInProgress && this._statisticsEvaluator != null && this._statisticsEvaluator.IsReady() && Localization.language != this._curLanguage) {
			this.UpdateTotalPlayingTime();
			this._curLanguage = Localization.language;
        }
	}

	public void FixedUpdate() {
		// GetKey is true on every physics step while Escape is held, so CloseDialog can be called
		// more than once.
		if(UnityEngine.Input.GetKey(UnityEngine.KeyCode.Escape)) {
			if(this.closeButton.activeSelf) {
				this.CloseDialog();
			}
		}
	}

	private void UpdateThemesSpritesAlpha() 
	{
		float l_fadeDuration = 0.3f;
		// Themes present on the device fade to full opacity; the others fade to
		// alphaForNotDownloadedThemes.
		for (int i = 0; i < GlobalUtils.THEME_COUNT; i++)
		{
			TweenAlpha.Begin(themesSprites[i],l_fadeDuration,
				ThemeManager.Instance.IsThemeListedInListOfExisting(GlobalUtils.THEME_IDENTIFIERS[i])? 1f : this.alphaForNotDownloadedThemes,0);
		}
	}

	private void OnStatisticsUnpostedSent(WebServerStatsUsingPlayer.State p_state)
	{
		// Nulled first, so that the next OnEnable creates a new upload instead of only refreshing.
		this.statisticsToUpload = null;
		_mainToolBar.HideBottomInformation(this.gameObject);
		if(p_state == WebServerStatsUsingPlayer.State.NOK_FROM_EXCEPTION || p_state == WebServerStatsUsingPlayer.State.NOK_PLAYER_NOT_CREATED) {
			this._mainToolBar.ShowBottomInformation(this.gameObject,
					"bottomLine.applicationFailedToConnectToServer",
					4.0f,false);
		}

		// The statistics are refreshed whether or not the upload succeeded.
		UpdateStatistics();
	}

	public void UpdateLanguageList()
	{
		// If no languages are known, the previous items and selection are left as they are.
		if(Localization.knownLanguages != null) { 
			this._popupListLanguage.items.Clear();
            for (int l_count = 0, l_lenght = Localization.knownLanguages.Length; l_count < l_lenght; l_count++) {
                this._popupListLanguage.items.Add(Localization.knownLanguages[l_count]);
			}
			this._popupListLanguage.value = Localization.language;
		}
	}


	public void UpdateDifficultyList()
	{
		// Applies the chosen language first, so the three labels below are fetched in that
		// language.
		if(this._popupListLanguage.value != null) {
			Localization.language = this._popupListLanguage.value;
		}

		this._popupListDifficulty.items.Clear();
		this._popupListDifficulty.AddItem(Localization.Get("dialog.combo.selectDifficutly.label.novice"));
		this._popupListDifficulty.AddItem(Localization.Get("dialog.combo.selectDifficutly.label.normal"));
		this._popupListDifficulty.AddItem(Localization.Get("dialog.combo.selectDifficutly.label.expert"));
		
		string l_currentDifficulty = "dialog.combo.selectDifficutly.label.normal";
		// Any stored difficulty other than novice or expert shows as normal.
		switch(UserPreferences.GetCurrentDifficulty()) {
		case StatisticEntry.Difficulty.DIFFICULTY_NOVICE:
			l_currentDifficulty = "dialog.combo.selectDifficutly.label.novice";
			break;
		case StatisticEntry.Difficulty.DIFFICULTY_EXPERT:
			l_currentDifficulty = "dialog.combo.selectDifficutly.label.expert";
			break;
		}
		this._popupListDifficulty.value = Localization.Get(l_currentDifficulty);
	}

	public void OnDifficultyChange()
	{
		if(! this._isInitializationInProgress) {
			string l_value = this._popupListDifficulty.value;
			// Maps the label back by comparing it with the labels in the current language; this
			// only works if the list was built in that same language.
			if(l_value == Localization.Get("dialog.combo.selectDifficutly.label.novice")) {
				this.workingDifficulty = StatisticEntry.Difficulty.DIFFICULTY_NOVICE;
			}
			else if(l_value == Localization.Get("dialog.combo.selectDifficutly.label.normal")) {
				this.workingDifficulty = StatisticEntry.Difficulty.DIFFICULTY_NORMAL;
			}
			else if(l_value == Localization.Get("dialog.combo.selectDifficutly.label.expert")) {
				this.workingDifficulty = StatisticEntry.Difficulty.DIFFICULTY_EXPERT;
			}
			else {
				// With no match, workingDifficulty keeps its previous value, and that value is
				// still saved and refreshed below.
				UnityEngine.Debug.LogError("Can't find a correspondance between difficulty from list and existing difficulties");
			}
			UserPreferences.SetCurrentDifficulty(this.workingDifficulty);
			UpdateStatistics();
		}
	}

	public void InitializePlayerCombo()
	{
		if(this._popupListPlayer !=	null) {
			this._popupListPlayer.items.Clear();

			// A slot shows its player's name when that name is not empty, otherwise the raw
			// identifier.
			System.Action<string> addToList = (x) => {
				string l_displayname = x;
				PlayerDefinition l_pd = UserPreferences.GetPlayerDefinition(l_displayname);
				if(l_pd != null) {
					l_displayname =
						l_pd.GetName().Length > 0 ? 
							l_pd.GetName() : x;
				}
				this._popupListPlayer.items.Add(l_displayname); 
			};

            // This order must match GetPlayerIndex, which maps identifier 0 to 3 onto these item
            // positions.
            addToList(UserPreferences.IDENTIFIER_PLAYER_0);
            addToList(UserPreferences.IDENTIFIER_PLAYER_1);
            addToList(UserPreferences.IDENTIFIER_PLAYER_2);
            addToList(UserPreferences.IDENTIFIER_PLAYER_3);

            int l_pi = GetPlayerIndex(this.workingPlayerId);
            this._popupListPlayer.value = this._popupListPlayer.items[l_pi];
		}
	}

	public void OnPlayerChange()
	{
		if(! this._isInitializationInProgress) {
			string l_working = this._popupListPlayer.value;
			string l_identity = UserPreferences.IDENTIFIER_PLAYER_0;

			// The combo holds display names, so the identifier is recovered from the name; on
			// failure the working player is left unchanged.
			if(GetPlayerIdWithName(l_working, out l_identity)) {
				this.workingPlayerId = l_identity;
				UserPreferences.SetCurrentPlayerID(l_identity);	
				UpdateStatistics();
			}
			else {
				UnityEngine.Debug.LogError("Can't find a correspondance between player name from list and existing players");
			}
		}
	}

	private void UpdateStatistics()
	{
		// The request is only queued; UpdateRequests sends it at once if no batch is in flight,
		// otherwise the last callback of the current batch sends it.
		this._isPendingRequest = true;
		this.UpdateRequests(false);
	}

	private void OnBestScoresForAllThemeReady(WebServerStatsUsingPlayer.State p_state)
	{
		// The decrement counts this callback; a true result means a new batch has just started, so
		// these results are out of date and are dropped.
		if(! this.UpdateRequests()) {
			if(p_state == WebServerStatsUsingPlayer.State.NOK_FROM_EXCEPTION) {
				this._mainToolBar.ShowBottomInformation(this.gameObject,
				   "bottomLine.applicationFailedToConnectToServer",
				   5.0f,false);
			}
			else if(p_state == WebServerStatsUsingPlayer.State.NOK_PLAYER_NOT_CREATED) {
				this._mainToolBar.ShowBottomInformation(this.gameObject,
				   "bottomLine.needAScoreToGetStatistics",
				   10.0f,false);
			}
			else if(p_state == WebServerStatsUsingPlayer.State.OK_FROM_SERVER) {
				this._mainToolBar.ShowBottomInformation(this.gameObject,
														"bottomLine.scoreInformationsHaveBeenReceivedFromServer",
														5.0f,false);

				// Server data always overwrites the labels and is shown at full opacity.
				this.themeDataManager.UpdateServerRelatedFields(webServerStartsBestScores.readTask.dataRead, true);
                this.themeDataManager.FadeServerData(false);
			}
			else if(p_state == WebServerStatsUsingPlayer.State.OK_FROM_CACHE) {
                this._mainToolBar.ShowBottomInformation(this.gameObject,
				                                        "bottomLine.scoreInformationsHaveBeenReceivedFromCache",
				                                        5.0f, false);
				// Cached data never lowers a higher displayed score, and the server columns are
				// dimmed.
				this.themeDataManager.UpdateServerRelatedFields(webServerStartsBestScores.readTask.dataRead, false);
				this.themeDataManager.FadeServerData(true);
			}
			else if(p_state == WebServerStatsUsingPlayer.State.NOK_APPLICATION_NOT_CONNECTED) {
				// asked again at the next opening
				this._invalidateStats = true;
			}
		}
		else {
			UnityEngine.Debug.Log("Abort field updating because a new stats server call has been asked");
		} 
	}

	/// <summary>
	/// Returns true only when it starts a new batch. For example, the counter is 2 and the player
	/// changes: UpdateStatistics queues a request. The first callback brings the counter to 1 and
	/// its data is shown. The second brings it to 0, finds the new player, starts a new batch and
	/// returns true, so its data is dropped.
	/// </summary>
	private bool UpdateRequests(bool p_isDecrement = true)
	{
		bool l_haveStats = false;

		if(p_isDecrement) {
			--this._requestsCounter;
		}

		if(this._requestsCounter <= 0) {
			this._requestsCounter = 0;
			if(this._isPendingRequest) {

				// A queued request with no change and no invalidation is dropped without a call,
				// and the labels keep their values.
				if(this._invalidateStats ||
				   this._lastDifficultyUsedForStats != this.workingDifficulty ||
                   this._lastPlayerUsedForStats != this.workingPlayerId
				  ) {

					// Two callbacks will follow: OnPlayerStatisticsReady and
					// OnBestScoresForAllThemeReady.
					this._requestsCounter = 2;
					this._invalidateStats = false;

					this._lastPlayerUsedForStats = this.workingPlayerId;
					this._lastDifficultyUsedForStats = this.workingDifficulty;

					// Labels show the waiting text until the new results arrive.
					this.themeDataManager.ResetFields();
				
				    this._mainToolBar.ShowBottomInformation(this.gameObject,
				                                            "bottomLine.gettingScoreInformationsFromServer",
				                                            4.0f, false);
				
                    StatisticsManager l_sm = StatisticsManager.Instance;
                    l_sm.GetPlayerStatistics(this._lastPlayerUsedForStats, OnPlayerStatisticsReady);
				
					this.webServerStartsBestScores = new WebServerStats_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(
						this._lastDifficultyUsedForStats, 
						this.workingPlayerId,
						OnBestScoresForAllThemeReady);
					this.webServerStartsBestScores.DoUpdate();
					l_haveStats = true;
				}
					
				this._isPendingRequest = false;
			}
		}
		return l_haveStats;
	}

	/// <summary>
	/// Waits two seconds, then queues a statistics refresh through UpdateStatistics.
	/// </summary>
	private System.Collections.IEnumerator delayUpdateRequests()
	{
		yield return new UnityEngine.WaitForSeconds(2.0f);
        UpdateStatistics();
	}

	private void OnPlayerStatisticsReady(PlayerStatistics p_ps)
	{
		// Medals are drawn only if this callback did not start a new batch, statistics were
		// returned, and the object is active, since Unity cannot start a coroutine on an inactive
		// GameObject.
		if(! UpdateRequests() &&
		   p_ps != null && this.gameObject.activeInHierarchy)
		{
			// Started and stopped by name, so a redraw already in progress is replaced and not run
			// twice at once.
			StopCoroutine("UpdateMedals");
			StartCoroutine("UpdateMedals", p_ps);
		}
	}

	private System.Collections.IEnumerator UpdateMedals(PlayerStatistics p_ps)
    {
        // Yields a frame between steps to spread the work over several frames.
        yield return 0;

        if (_statisticsEvaluator != null)
        {
            _statisticsEvaluator.Initialize(p_ps);
            yield return 0;
            for (int i = 0; i < GlobalUtils.THEME_COUNT; i++)
            {
                int l_count = _statisticsEvaluator.GetCountOfLayoutsDoneForMedals(GlobalUtils.THEME_IDENTIFIERS[i], this.workingDifficulty);

                // Thresholds are 10, 20, 30, 40 and 50 layouts. For example, theme index 2 with 25
                // layouts done shows medals 10 and 11 fully and dims medals 12 to 14 to 0.2.
                int l_currentMedalIndex = i * 5;
                for (int j = 0; j < 5; j++)
                {
                    int l_requiredCount = 10 + j * 10;
                    this.medals[l_currentMedalIndex++].alpha = l_count >= l_requiredCount ? 1 : 0.2f;
                }
                yield return 0;
            }
        }
        this.UpdateTotalPlayingTime();
        // Once set, OnEnable no longer forces a statistics request just to draw the medals.
        this._isMedalsDrawn = true;
    }

    private void UpdateTotalPlayingTime()
    {
        int l_total = _statisticsEvaluator.GetTotalPlayingTime();
        if (l_total > 0)
        {
            int h = 0, m = 0, s = 0;
            // Seconds are computed but not shown; the text uses only hours as {0} and minutes as
            // {1}.
            GlobalUtils.ConvertToHoursMinutesSeconds(l_total, out h, out m, out s);
            // Text is set when there are hours or more than 1 minute. For a total of 0, the label
            // is left untouched.
            if (h > 0 || m > 1)
            {
                this.labelTotalTime.GetComponent<UILabel>().text =
                    Localization.Get("dialog.selecttheme.label.totalPlayingTime").
                    Replace("{0}", h.ToString()).
                    Replace("{1}", m.ToString());
            }
            else
            {
                this.labelTotalTime.GetComponent<UILabel>().text = string.Empty;
            }
        }
    }
    #endregion

    #region Buttons Callbacks
    /// <summary>
    /// Each theme button passes the theme identifier and the toolbar method that opens that theme's
    /// layout dialog.
    /// </summary>
    public void OnAsian()
    {
        this.ChangeThemeThenShowLayoutDialog("asian", "OpenChangeLayoutAsianDialog");
    }

    public void OnHalloween()
    {
        this.ChangeThemeThenShowLayoutDialog("halloween", "OpenChangeLayoutHalloweenDialog");
    }

	public void OnEaster()
	{
		this.ChangeThemeThenShowLayoutDialog("easter", "OpenChangeLayoutEasterDialog");
	}

	public void OnNeutral()
    {
		// The neutral button loads the theme identified as "future".
		this.ChangeThemeThenShowLayoutDialog("future", "OpenChangeLayoutNeutralDialog");
    }

    public void OnWonderland()
    {
        this.ChangeThemeThenShowLayoutDialog("wonderland", "OpenChangeLayoutWonderlandDialog");
    }

	public void OnChristmas()
	{
		this.ChangeThemeThenShowLayoutDialog("christmas", "OpenChangeLayoutChristmasDialog");
	}
    #endregion

    private void ChangeThemeThenShowLayoutDialog(string p_themeToLoad, string p_parentFunctionToCall)
    {
		// Clicks are ignored while another load or download is in progress.
		if(this._isAllowLoadingANewTheme) 
		{ 
			this._themeBeingDownloaded = null;
			this._isAllowLoadingANewTheme = false;
	        this._themeToPutInRegistryWhenThemeLoaded = p_themeToLoad;
	        this._functionToCallWhenThemeLoaded = p_parentFunctionToCall;
	        // Read before anything changes, so a failed load can restore it.
	        this._themeToLoadIfFailureOfCurrentLoading = UserPreferences.GetCurrentTheme();
	        
			// Three cases: a theme not on the device is downloaded first; an installed theme that
			// is not current is loaded; the current theme completes at once.
			if(! ThemeManager.Instance.IsThemeListedInListOfExisting(p_themeToLoad)) {
				this._themeBeingDownloaded = p_themeToLoad;
				this.StartCoroutine(LoadThemeStructureFile(p_themeToLoad));
			}
			else if(p_themeToLoad != UserPreferences.GetCurrentTheme()) {
				this.StartCoroutine(LoadTheme(p_themeToLoad));
            }
            else
            {
                this.OnThemeLoaded(true);
            }
			// Hides the close button at the next OnEnable until a new layout is loaded.
			_isThemeHasChangedDuringGame = true;

	    }
    }

	private System.Collections.IEnumerator LoadTheme(string p_themeToLoad)
	{
		_mainToolBar.ShowThemeLoadingPanel();
		// Waits 0.3 s after showing the loading panel before the load starts; the result comes
		// back only as MessageThemeLoaded.
		yield return new UnityEngine.WaitForSeconds(0.3f);
		ThemeManager.Instance.LoadTheme(p_themeToLoad);

	}

	private System.Collections.IEnumerator LoadThemeStructureFile(string p_themeToLoad)
	{
		_mainToolBar.ShowThemeLoadingPanel();
		yield return new UnityEngine.WaitForSeconds(0.3f);
		ThemeStructure l_structure = ThemeManager.Instance.BuildThemeStructureDirectly(p_themeToLoad);
		
		if(l_structure != null) {
			// Inserts UNITY_VERSION_FOR_BUNDLES after the themes folder: a root of
			// ".../mahjong2/themes/x/" becomes ".../mahjong2/themes/<version>/x/", and the
			// platform subfolder and bundle name are then appended.
			string l_remoteThemeFilesRoot = l_structure.GetHttpFilesRoot().Replace("/mahjong2/themes/","/mahjong2/themes/"+GlobalUtils.UNITY_VERSION_FOR_BUNDLES+"/");
			// Kept for OnAssetBundleDownloadingSucceed, which writes the file under the same name
			// on disk.
			this._assetBundleName = l_structure.GetAssetBundle();
			
			string l_platformSub = GlobalUtils.GetPlatformSubPathForThemes();
			string l_remoteFile = l_remoteThemeFilesRoot + l_platformSub + "/" + this._assetBundleName;

			// The in-progress box's close callback cancels the download.
			this._mainToolBar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_IN_PROGRESS,
				"dialog.selecttheme.dialog.themeLoadingInProgress",
				 this.OnCancelThemeDownload);
				
			UnityEngine.Debug.Log("Downloading theme at: " + l_remoteFile);
			StartCoroutine("SendMessageToDownloadThemeFile", l_remoteFile);
		}
		else {
			_mainToolBar.HideThemeLoadingPanel();
			// No message box is shown for this failure; loading is only allowed again.
			this.OnThemeStructureFileLoadingFailed(null);
		}
	}

	private System.Collections.IEnumerator SendMessageToDownloadThemeFile(string p_url)
	{
		yield return new UnityEngine.WaitForSeconds(0.3f);

		// The same URL is passed as both of these arguments.
		this._currentWebLoadingObject = new WWWIP(WWWIP.Type.TypeWebFile, p_url, p_url);
		MessageDispatcher.Instance.postMessage(
			MessageDownloadFile.Create(
				this._currentWebLoadingObject,
				this.OnAssetBundleDownloadingSucceed,
				this.OnAssetBundleDownloadingFailed));
	}

	private void OnCancelThemeDownload(bool p_dummy)
	{
		if(this._currentWebLoadingObject != null) {
			// The transfer is only flagged to abort; the new-load guard is released at once.
			this._currentWebLoadingObject.abortFileTransfert = true;
		}
		this._isAllowLoadingANewTheme = true;
	}

	private void OnAssetBundleDownloadingSucceed(WWWIP p_www)
	{
		if(this._themeBeingDownloaded != null) {
			string l_platformSub = GlobalUtils.GetPlatformSubPathForThemes();

			// Saved under the theme's persistent folder with the same platform subfolder and
			// bundle name as the remote file.
			string l_assetBundleFileToWrite = 
				GlobalUtils.GetPersistentFullPathForTheme(
					this._themeBeingDownloaded) + "/" + l_platformSub + "/" + this._assetBundleName;
			
			// The write runs as an async task, and its result comes back through
			// OnAssetBundleWriteOnDiskDone.
			MessageDispatcher.Instance.postMessage( 
			                                       MessageAsyncAction.Create (
			                                                                  new AsyncTaskWriteBytesToFile(
			                                                                                                p_www.www.bytes,
			                                                                                                l_assetBundleFileToWrite,
			                                                                                                OnAssetBundleWriteOnDiskDone)));
		}
		else {
			UnityEngine.Debug.LogError("_themeBeingDownloaded is null which is a critical error!");
			this.OnThemeStructureFileLoadingFailed(p_www);
		}
	}

	private void OnAssetBundleWriteOnDiskDone(bool p_isOk)
	{
		if(p_isOk) {
			this._currentWebLoadingObject = null;
			this._mainToolBar.HideMessageBox();

			// Loads from the bundle just written; success or failure then goes through
			// OnThemeLoaded.
			ThemeManager.Instance.LoadTheme(this._themeBeingDownloaded);
		}
		else {
			string l_themePath = GlobalUtils.GetPersistentFullPathForTheme(this._themeBeingDownloaded);
			// The whole theme folder is deleted, not only the bundle file.
			FilesUtils.DeleteFolder(l_themePath);

			this._mainToolBar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_ALERT,
			                     "dialog.selecttheme.dialog.failedToWriteFileOnDisk",
			       this.OnAlertDialogClosed);
		}
	}

	/// <summary>
	/// Shared by the download-failure and write-failure alerts; it clears the transfer and allows a
	/// new theme load.
	/// </summary>
	private void OnAlertDialogClosed(bool p_dummy)
	{
		this._currentWebLoadingObject = null;
		this._isAllowLoadingANewTheme = true;
		this._mainToolBar.HideMessageBox();
	}

	private void OnAssetBundleDownloadingFailed(WWWIP p_www)
	{
		this._mainToolBar.HideMessageBox();
		this._mainToolBar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_ALERT,
		                                 "dialog.selecttheme.dialog.failedLoadingThemeFromServer",
		                                 this.OnAlertDialogClosed);
	}

	private void OnThemeStructureFileLoadingFailed(WWWIP p_www)
	{
		UnityEngine.Debug.LogError("theme structure loading failed");
		this._isAllowLoadingANewTheme = true;
	}

    public void CloseDialogButKeepOnStack()
    {
        this._mainToolBar.CloseTopDialog(false);
    }

	public void CloseDialog()
    {
		this._mainToolBar.CloseTopDialog();
    }

    /// <summary>
    /// Call a function on the main toolbar gameobject
    /// </summary>
    /// <param name="p_funcName">Function name</param>
    private void CallFunc(string p_funcName)
    {
        if (this.mainToolBar != null)
        {
            // Passes this dialog as the argument, and DontRequireReceiver stops a missing method
            // from raising an error.
            this.mainToolBar.SendMessage(p_funcName, this, UnityEngine.SendMessageOptions.DontRequireReceiver);
        }
    }

	/// <summary>
	/// An identifier that matches none of the four slots maps to index 0.
	/// </summary>
	private static int GetPlayerIndex(string p_playerId)
	{
		int l_pn = 0;
		if(p_playerId == UserPreferences.IDENTIFIER_PLAYER_0) {
			l_pn = 0;
		}
		else if(p_playerId == UserPreferences.IDENTIFIER_PLAYER_1) {
			l_pn = 1;
		}
		else if(p_playerId == UserPreferences.IDENTIFIER_PLAYER_2) {
			l_pn = 2;
		}
		else if(p_playerId == UserPreferences.IDENTIFIER_PLAYER_3) {
			l_pn = 3;
		} 
		return l_pn;
	}

	public static bool GetPlayerIdWithName(string p_name, out string p_result) 
	{
        bool l_res = false;
		
		// p_result defaults to player 0, so it is set even when false is returned.
		string l_id = p_result = UserPreferences.IDENTIFIER_PLAYER_0;
		
		// A string that is already a known identifier is returned as it is.
		if(UserPreferences.IsPlayerRecognized(p_name)) {
			p_result = p_name;
			l_res = true;
		}
		else {
			// Matches a slot by player name or by raw identifier; the lambda writes the match into
			// l_id.
			System.Func<string,bool> l_isMatchingPlayer = (l_workingPlayerId) => {
				PlayerDefinition l_pd = UserPreferences.GetPlayerDefinition(l_workingPlayerId);
				if(l_pd != null) {
					if(l_pd.GetName() == p_name || l_workingPlayerId == p_name) {
						l_id = l_workingPlayerId;
						return true;
					}
				}
				return false;
			};

			// Short-circuit evaluation tries the slots in order, so with duplicate names the
			// lowest slot wins, and a slot with no definition never matches.
			if(l_isMatchingPlayer(UserPreferences.IDENTIFIER_PLAYER_0) || l_isMatchingPlayer(UserPreferences.IDENTIFIER_PLAYER_1) ||
			   l_isMatchingPlayer(UserPreferences.IDENTIFIER_PLAYER_2) || l_isMatchingPlayer(UserPreferences.IDENTIFIER_PLAYER_3)
			   ) {
				p_result = l_id; 
				l_res = true;
			}
		}

		return l_res;
	}

	private class ThemeDataManager
	{
		/// <summary>
		/// Keyed by theme identifier; only keys built in the constructor are ever updated.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, ThemeData> themeData = new System.Collections.Generic.Dictionary<string, ThemeData>();

		public ThemeDataManager(DialogChangeTheme p_parent) {
			for(int l_count = 0; l_count < GlobalUtils.THEME_COUNT; l_count++) {
				this.themeData.Add(GlobalUtils.THEME_IDENTIFIERS[l_count],
					new ThemeData(p_parent.playerScores[l_count],p_parent.worldwideRanks[l_count],p_parent.worldwideScores[l_count]));
			}
			this.ResetFields();
		}

		public void ResetFields()
		{
			foreach(System.Collections.Generic.KeyValuePair<string, ThemeData> l_kvp in this.themeData) {
				// One chained assignment sets all three labels to the waiting text.
				l_kvp.Value.worldwideRank.text = 
					l_kvp.Value.worldwideScore.text = 
						l_kvp.Value.playerScore.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
			}
		}

		public void UpdatePlayerScore(string p_theme, int p_score)
		{
			ThemeData l_result = null;
			if(this.themeData.TryGetValue(p_theme, out l_result)) {
				// A negative score shows the no-data text.
				l_result.playerScore.text = p_score >= 0 ? GlobalUtils.ConvertScore(p_score) : GlobalUtils.STRING_NO_DATA_AVAILABLE;
			}
		}

		public void UpdateServerRelatedFields(System.Collections.Generic.List<ServerResultBestAndScoreAndRankForTheme> p_data, bool p_isFromServer)
		{
			ServerResultBestAndScoreAndRankForTheme l_entry = null;
			ThemeData l_result = null;
			for(int l_count = 0, l_nb = p_data.Count; l_count < l_nb; l_count++) {
				l_entry = p_data[l_count];

				// Entries for unknown themes are skipped.
				if(this.themeData.TryGetValue(l_entry.answerTheme, out l_result)) {
					if(l_entry.playerScore >= 0) {

						bool l_mustUpdate = true;

						if(! p_isFromServer) {
							if(l_result.playerScore.text != GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE &&
								l_result.playerScore.text != GlobalUtils.STRING_NO_DATA_AVAILABLE) {

								int l_score = 0;
								// Dots are removed before parsing, so displayed text such as
								// "12.500" reads as 12500; a cached 12000 then leaves it
								// unchanged, while text that fails to parse lets the cache value
								// through.
								if(int.TryParse(l_result.playerScore.text.Replace(".",string.Empty), out l_score)) {
									if(l_score > l_entry.playerScore) {
										l_mustUpdate = false;
									}
								}
							}
						}
						
						if(l_mustUpdate) {
							l_result.playerScore.text = GlobalUtils.ConvertScore(l_entry.playerScore);
						}
					}
					else if(l_result.playerScore.text == GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE) {
						l_result.playerScore.text = GlobalUtils.STRING_NO_DATA_AVAILABLE;
					}
					// Rank and best score are always overwritten, with the no-data text for
					// negative values.
					l_result.worldwideRank.text = l_entry.rankScore >= 0 ? GlobalUtils.ConvertScore(l_entry.rankScore) : GlobalUtils.STRING_NO_DATA_AVAILABLE;
					l_result.worldwideScore.text = l_entry.bestScore >= 0 ? GlobalUtils.ConvertScore(l_entry.bestScore) : GlobalUtils.STRING_NO_DATA_AVAILABLE;
				}
			}
		}

		/// <summary>
		/// Only the two worldwide columns are dimmed to 0.4 or restored to 1; the player-score
		/// label is left as it is.
		/// </summary>
		public void FadeServerData(bool p_isFade)
		{
			foreach(System.Collections.Generic.KeyValuePair<string, ThemeData> l_kvp in this.themeData) {
				TweenAlpha.Begin(l_kvp.Value.worldwideRank.gameObject,0.3f,p_isFade ? 0.4f : 1, 0f);
				TweenAlpha.Begin(l_kvp.Value.worldwideScore.gameObject,0.3f,p_isFade ? 0.4f : 1, 0f);
			}
		}

		/// <summary>
		/// The three score labels of one theme.
		/// </summary>
		private class ThemeData
		{
			public UILabel playerScore;
			public UILabel worldwideRank;
			public UILabel worldwideScore;
			public ThemeData(UILabel p_playerScore, UILabel p_rank, UILabel p_bestScore) {
				this.playerScore = p_playerScore;
				this.worldwideRank = p_rank;
				this.worldwideScore = p_bestScore;
			}
		}
	}
}
