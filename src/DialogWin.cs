/*
 * Drives the end-of-game dialog: it records the result of the finished game, fills the score and
 * time labels, and offers replay, navigation, rating and licence actions. OnGameIsWon and
 * OnGameIsLost both start with OnGameWonLost, which copies the current layout, theme, player and
 * difficulty from UserPreferences into the working fields and resets the labels, so everything
 * after it reads those snapshots. A win also builds a StatisticEntry, saves it locally and, unless
 * hack mode is on, posts it to the web server. A successful post then triggers a second request
 * for the player's best and rank figures. Separately, the UpdateStaticPlayerData coroutine fills
 * the player's own local bests once the statistics evaluator is ready.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

public class DialogWin : MonoBehaviour {

	public GameObject purchaser;
	public AdMobPluginDemoScript adMobPluginDemoScript;
	public GameObject                   mainToolBar;
	public GameObject                   dummyPositionForScoreAndTime;
	public GameObject                   goScoreAndTime;
	public GameObject                   websiteButton;
    public GameObject                   facebookButton;
    public GameObject                   facebookObject;
	public GameObject                   hearts;
	public GameObject                   buttonRateApplication;
	public GameObject                   buyLicenceButton;
	public GameObject					thanksSmiley;
	public GameObject					restoreLicenceButton;
	public GameObject					nodeRootOfControlButtons;

    public UISprite layout;

    public UILabel rankScore;
    public UILabel playerScore;
    public UILabel worldwideScore;
    
    public UILabel rankTime;
    public UILabel playerTime;
    public UILabel worldwideTime;

    public UILabel recapText;
    public GameObject                   playerStatisticsEvaluator;
    


    /// <summary>
    /// Components taken in Awake from the GameObjects assigned in the inspector; the handlers below
    /// use them without null checks.
    /// </summary>
    private PlayerStatisticsEvaluator   _statisticsEvaluator;
    private MainToolbarController       _mainToolBar;
    private Purchaser                   _purchaser;    
    
    
    /// <summary>
    /// Snapshot fields filled by OnGameWonLost from UserPreferences. The layout index stays at -1
    /// until the first game ends. Later callbacks, the coroutine and OnButtonPlayNextAuto all read
    /// these snapshots rather than the live preferences.
    /// </summary>
    private int                         workingLayoutIndex                      = -1;
    private string                      workingLayoutName;
    private StatisticEntry.Difficulty   workingDifficulty                       = StatisticEntry.Difficulty.DIFFICULTY_NORMAL;
    private string                      workingTheme;
    private string                      workingPlayerId;

    /// <summary>
    /// Kept as fields because the server callbacks read them after the request finishes: the
    /// failure path re-sends the add entry's data, and the success path reads the best-performance
    /// readTask.
    /// </summary>
    private WebServerStatsADD_A_GAME_STATISTICS                                         webServerStatsAddEntry;
    private WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT           webServerStatsBestPerformances;
    private string                                                                      rateApplicationURL;
    private LayoutDataManager                                                           layoutDataManager;

    /// <summary>
    /// Values passed on for social sharing. A win first sets them to the local score and time with
    /// 9999 as both ranks. A server answer in OnBestPerformancesForLayoutReady then replaces all
    /// four; a cached answer does not.
    /// </summary>
    private int _facebookScore;
    private int _facebookScoreRank;
    private int _facebookTime;
    private int _facebookTimeRank;

	public float timeForScoreAndTimeAnimation                                      = 0.2f;

    /// <summary>
    /// Groups the six result labels so they can be reset, cleared or filled together. Every value
    /// passed in follows one rule: a negative number means "no data" and shows
    /// GlobalUtils.STRING_NO_DATA_AVAILABLE instead of a formatted value.
    /// </summary>
    private class LayoutDataManager
    {
        public UILabel rankScore;
        public UILabel playerScore;
        public UILabel worldwideScore;
        public UILabel rankTime;
        public UILabel playerTime;
        public UILabel worldwideTime;

        /// <summary>
        /// Copies the label references from the parent, so it must be built after the inspector
        /// fields are assigned, as Awake does.
        /// </summary>
        public LayoutDataManager(DialogWin p_parent)
        {
            rankScore       = p_parent.rankScore;
            playerScore     = p_parent.playerScore;
            worldwideScore  = p_parent.worldwideScore;
            rankTime        = p_parent.rankTime;
            playerTime      = p_parent.playerTime;
            worldwideTime   = p_parent.worldwideTime;
        }

        /// <summary>
        /// Puts all six labels into the "waiting" state; OnGameWonLost calls this at every game end
        /// before any data arrives.
        /// </summary>
        public void ResetFields()
        {
            rankScore.text      = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
            rankTime.text       = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
            playerScore.text    = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
            playerTime.text     = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
            worldwideScore.text = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
            worldwideTime.text  = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;
        }

        /// <summary>
        /// Changes only the rank and worldwide labels, leaving the player's own score and time as
        /// the local coroutine set them.
        /// </summary>
        public void SetWebValuesToUnpossibleToRead()
        {
            rankScore.text       = GlobalUtils.STRING_NO_DATA_AVAILABLE;
            rankTime.text        = GlobalUtils.STRING_NO_DATA_AVAILABLE;
            worldwideScore.text  = GlobalUtils.STRING_NO_DATA_AVAILABLE;
            worldwideTime.text   = GlobalUtils.STRING_NO_DATA_AVAILABLE;
        }

        public void UpdatePlayerScoreAndTime(int p_score, int p_time)
        {
            playerScore.text     = p_score >= 0 ? GlobalUtils.ConvertScore(p_score)                  : GlobalUtils.STRING_NO_DATA_AVAILABLE;
            playerTime.text      = p_time  >= 0 ? GlobalUtils.ConvertToMinutesSeconds(p_time)        : GlobalUtils.STRING_NO_DATA_AVAILABLE;
        }

        /// <summary>
        /// The player labels change only for non-negative values, so a missing server value keeps
        /// the local best already shown. Rank and worldwide labels always change, to either a
        /// formatted value or the no-data string. For example, playerScore -1 with bestScore 5000
        /// keeps the player's local score and shows 5000 as the worldwide best.
        /// </summary>
        public void UpdateServerRelatedFields(int p_playerScore, int p_bestScore, int p_rankScore, int p_playerTime, int p_bestTime, int p_rankTime)
        {
            if (p_playerScore >= 0)
            {
                playerScore.text = GlobalUtils.ConvertScore(p_playerScore);
            }
            if (p_playerTime >= 0)
            {
                playerTime.text = GlobalUtils.ConvertToMinutesSeconds(p_playerTime);
            }
            rankScore.text       = p_rankScore   >= 0 ? GlobalUtils.ConvertScore(p_rankScore)  : GlobalUtils.STRING_NO_DATA_AVAILABLE;
            rankTime.text        = p_rankTime    >= 0 ? GlobalUtils.ConvertScore(p_rankTime)   : GlobalUtils.STRING_NO_DATA_AVAILABLE;
            worldwideScore.text  = p_bestScore   >= 0 ? GlobalUtils.ConvertScore(p_bestScore)  : GlobalUtils.STRING_NO_DATA_AVAILABLE;
            worldwideTime.text   = p_bestTime    >= 0 ? GlobalUtils.ConvertToMinutesSeconds(p_bestTime)  : GlobalUtils.STRING_NO_DATA_AVAILABLE;
        }
    }
    /// <summary>
    /// Awake runs before any game-end call, so the components and the label manager exist by the
    /// time OnGameIsWon or OnGameIsLost runs.
    /// </summary>
    public void Awake()
    {
        _statisticsEvaluator    =  playerStatisticsEvaluator.GetComponent<PlayerStatisticsEvaluator>();
        _mainToolBar            = mainToolBar.GetComponent<MainToolbarController>();
        _purchaser              = purchaser.GetComponent<Purchaser>();
        layoutDataManager       = new LayoutDataManager(this);

        if (layoutDataManager != null)
        {
            layoutDataManager.ResetFields();
        }
    }

    // Use this for initialization
    void Start()
    {       
        // Loads the heart texture from Resources and assigns it to the hearts UITexture.
        Texture heart = (Texture)Resources.Load ("common/textures/heart", typeof(Texture));
		         
        hearts.GetComponent<UITexture>().mainTexture = heart;
    }
    
    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// OnGameWonLost runs first so that workingLayoutIndex is current before the title uses it. A
    /// loss posts nothing to the server, so the rank and worldwide fields are marked as unavailable
    /// at once.
    /// </summary>
    public void OnGameIsLost()
    {
        OnGameWonLost(false, MahjongManager.Instance.GetCurrentScore());
        layoutDataManager.SetWebValuesToUnpossibleToRead();
        String l_messageTitle = Localization.Get("dialog.win.titleLost");
        recapText.text = l_messageTitle.Replace("{0}", ThemeManager.Instance.GetThemeLayoutName(workingLayoutIndex));

        // The coroutine is started by name so that stopping it by the same name cancels any wait
        // still pending from an earlier dialog.
        StopCoroutine("UpdateStaticPlayerData");
        StartCoroutine("UpdateStaticPlayerData");
    }

    public void OnGameIsWon()
    {
        // The time bonus is the base score times 3·(1000−time)/1000 when time is under 1000, and
        // zero otherwise. For example, base 500 with time 400 gives a factor of 1.8, a bonus of
        // 900 and a final score of 1400. Time 0 gives a bonus of three times the base.
        int l_baseScore = MahjongManager.Instance.GetCurrentScore();
        int l_time = (int)MahjongManager.Instance.GetCurrentTime();
        int l_timeScore = (int)(l_baseScore * (l_time < 1000 ? 3f * (1000f - l_time) / 1000f : 0f));
        int l_finalScore = l_baseScore + l_timeScore;

        _facebookScore       = l_baseScore;
        _facebookScoreRank   = 9999;
        _facebookTime        = l_time;
        _facebookTimeRank    = 9999;

        OnGameWonLost(true, l_finalScore);

        buttonRateApplication.SetActive(true);
        String l_messageTitle = Localization.Get("dialog.win.titleWin");
        // The localized title has placeholders {0} to {3} for the layout name, base score, time
        // bonus and final score.
        recapText.text       = l_messageTitle.Replace("{0}", ThemeManager.Instance.GetThemeLayoutName(workingLayoutIndex)).Replace("{1}", GlobalUtils.ConvertScore(l_baseScore)).Replace("{2}", GlobalUtils.ConvertScore(l_timeScore)).Replace("{3}", GlobalUtils.ConvertScore(l_finalScore));

        _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.gettingScoreInformationsFromServer", 6.0f);

        // Add entry to player
        StatisticsManager l_statisticsManager                                   = StatisticsManager.Instance;

        // The entry records the final score, bonus included, together with the grid seed and the
        // layout CRC from UserPreferences.
        StatisticEntry l_statisticEntry                                        = new StatisticEntry();
        l_statisticEntry.SetMode(StatisticEntry.Mode.MODE_SINGLE_PLAYER);
        l_statisticEntry.SetDifficulty(workingDifficulty);
        l_statisticEntry.SetThemeName(workingTheme);
        l_statisticEntry.SetLayoutName(workingLayoutName);
        l_statisticEntry.SetLayoutDescriptionCRC(UserPreferences.GetLastLayoutPlayedCRC());
        l_statisticEntry.SetDate(GlobalUtils.GetTodayAsYYYYMMDD());
        l_statisticEntry.SetState(StatisticEntry.State.STATE_WON);
        l_statisticEntry.SetTime((int)MahjongManager.Instance.GetCurrentTime());
        l_statisticEntry.SetScore(l_finalScore);
        l_statisticEntry.SetRandom(MahjongManager.Instance.mahjongGrid.getSeed());

        // The entry is added in memory and then written to disk asynchronously. ClearCaches makes
        // the evaluator recompute, so the coroutine started below can see this new win.
        l_statisticsManager.AddPlayerStatisticEntry(workingPlayerId, l_statisticEntry);
        l_statisticsManager.WritePlayerStatistics(workingPlayerId, OnPlayerStatisticsWrittenOnDisk);
        _statisticsEvaluator.ClearCaches();

        if (UserPreferences.IsHackMode() == false)
        {
            // Only write entries if the game didn't use hacks
            webServerStatsAddEntry  = new WebServerStatsADD_A_GAME_STATISTICS(l_statisticEntry, workingPlayerId, OnPlayerStatisticsPostedToWebsite);
			webServerStatsAddEntry.DoUpdate();
        }
        else
        {
            // Nothing is posted, so no server answer comes.
            _mainToolBar.HideBottomInformation(gameObject);
            layoutDataManager.SetWebValuesToUnpossibleToRead();
        }

        StopCoroutine("UpdateStaticPlayerData");
        StartCoroutine("UpdateStaticPlayerData");
    }

    /// <summary>
    /// Only logs the outcome; a failed write does not change the dialog.
    /// </summary>
    private void OnPlayerStatisticsWrittenOnDisk(bool p_isOk)
    {
        if (p_isOk)
        {
            Debug.Log("Player statistics written on disk");
        }
        else
        {
            Debug.LogError("Failed to write player statistics on disk");
        }
    }

    /// <summary>
    /// Sets the store URL and the licence button visibility for the running platform. The restore
    /// button is shown only on macOS and iOS players. On any other platform the URL keeps its
    /// earlier value, which is null if never set, and the licence buttons keep their state. The
    /// social buttons are hidden here and shown again only after a server answer.
    /// </summary>
    private void OnGameWonLost(bool p_isWin, int p_score)
    {    
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
            rateApplicationURL       = GlobalUtils.MAC_APP_STORE_URL;
            buyLicenceButton.SetActive     (!UserPreferences.IsRegistered());
            restoreLicenceButton.SetActive (!UserPreferences.IsRegistered());
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            rateApplicationURL      = GlobalUtils.IOS_APP_STORE_URL;
            buyLicenceButton.SetActive      (!UserPreferences.IsRegistered());
            restoreLicenceButton.SetActive  (!UserPreferences.IsRegistered());
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            rateApplicationURL      = GlobalUtils.GOOGLE_PLAY_URL;
            buyLicenceButton.SetActive      (!UserPreferences.IsRegistered());
            restoreLicenceButton.SetActive  (false);
        }
		else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            rateApplicationURL      = GlobalUtils.WINDOWS_STORE_URL;
            buyLicenceButton.SetActive      (!UserPreferences.IsRegistered());
            restoreLicenceButton.SetActive  (false);
        }
        else if (
               Application.platform == RuntimePlatform.WSAPlayerARM 
               || Application.platform == RuntimePlatform.WSAPlayerX86
               || Application.platform == RuntimePlatform.WSAPlayerX64
            )
        {
            rateApplicationURL      = GlobalUtils.WINDOWS_STORE_URL;
            buyLicenceButton.SetActive      (!UserPreferences.IsRegistered());
            restoreLicenceButton.SetActive  (false);
        }
        nodeRootOfControlButtons.SetActive(true);
		buttonRateApplication.SetActive    ( true);
		thanksSmiley         .SetActive    ( UserPreferences.IsRegistered());
		facebookButton       .SetActive    (false);
		websiteButton        .SetActive    (false);
        // These snapshots are taken on every game end and are then used by the statistic entry,
        // both server requests and the coroutine.
        workingLayoutIndex                          = UserPreferences.GetLastLayoutPlayedIndex();
        workingLayoutName                           = UserPreferences.GetLastLayoutPlayedName();
        workingTheme                                = UserPreferences.GetCurrentTheme();
        workingPlayerId                             = UserPreferences.GetCurrentPlayerID();
        workingDifficulty                           = UserPreferences.GetCurrentDifficulty();
        layoutDataManager.ResetFields();

        // The layout preview sprite is chosen from the layout index just read.
        layout.spriteName                            = GlobalUtils.GetLayoutAtlasIdentifier(workingLayoutIndex);
    }

    /**
    * Callback when webserver registered game stats
    */
    private void OnPlayerStatisticsPostedToWebsite(WebServerStatsUsingPlayer.State p_state)
    {        
        // Any state other than OK_FROM_SERVER is treated as no connection.
        if (p_state == WebServerStatsUsingPlayer.State.OK_FROM_SERVER)
        {
            webServerStatsBestPerformances = new WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(workingDifficulty, workingTheme, workingLayoutName, workingPlayerId, OnBestPerformancesForLayoutReady);
            webServerStatsBestPerformances.DoUpdate();
        }
        else
        {
            // Not connected : log for further transmission
            _mainToolBar.HideBottomInformation(gameObject);
            _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.noConnectionForStatsThatWillBeSentLatterOn", 6.0f);
            Debug.Log("Statistic data being saved for further sending");
            // The entry is appended asynchronously to a pending file as one line: the player id,
            // the separator and the entry text. The static flag marks that there is data for the
            // unposted-statistics upload to send later.
            MessageDispatcher.Instance.postMessage(MessageAsyncAction.Create(new AsyncTaskAppendLinesToFile(new string[] {workingPlayerId + GlobalUtils.INNER_STRING_SEPARATOR + webServerStatsAddEntry.entry.ToString() + "\n"}, 
             GlobalUtils.GetStatisticsToSendLatterOnPath(), null)));
            layoutDataManager.SetWebValuesToUnpossibleToRead();
            WebServerStatsUPLOAD_UNPOSTED_STATISTICS.hasUnpostedData = true;
        }
    }

    /// <summary>
    /// Polls every 0.015 s until the evaluator reports ready. The counter is checked after each
    /// wait and stops after 1002 waits, about 15 seconds, without touching the labels. When the
    /// evaluator is ready, it reads the player's best won score and time for this theme, layout and
    /// difficulty. Negative results show as no data.
    /// </summary>
    private IEnumerator UpdateStaticPlayerData()
    {
        // Wait until _statisticsEvaluator is instantiated
        int l_counter = 0;
        while (_statisticsEvaluator == null || !_statisticsEvaluator.IsReady())
        {            
            yield return new WaitForSeconds(0.015f);
            if (l_counter ++ > 1000)
            {
                yield break;
            }
        }

        // read the performance for THEME / LAYOUT / MODE_SINGLE_PLAYER for current playerId
        String l_layoutName                        = ThemeManager.Instance.GetThemeLayoutName(workingLayoutIndex);
        int l_score                                =	_statisticsEvaluator.GetLayoutBestScore(      workingTheme, l_layoutName, StatisticEntry.Mode.MODE_SINGLE_PLAYER, 
		                                                        StatisticEntry.State.STATE_WON, workingDifficulty);
        int l_time                                 =	_statisticsEvaluator.GetLayoutBestTime(       workingTheme, l_layoutName, StatisticEntry.Mode.MODE_SINGLE_PLAYER, 
		                                                        StatisticEntry.State.STATE_WON, workingDifficulty);
        layoutDataManager.UpdatePlayerScoreAndTime(l_score, l_time);
    }

    private void OnBestPerformancesForLayoutReady(WebServerStatsUsingPlayer.State p_state)
    {
		_mainToolBar.HideBottomInformation(gameObject);
		// CONSTRUCTED here means the request never got an answer, so it is reported as a
		// connection failure.
		if (p_state == WebServerStatsUsingPlayer.State.CONSTRUCTED)
		{
            _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.applicationFailedToConnectToServer", 4.0f);
        } else if (p_state == WebServerStatsUsingPlayer.State.NOK_PLAYER_NOT_CREATED)
        {
            Debug.LogError("DialogWin NOK_PLAYER_NOT_CREATED should never be...");
        } else if (p_state == WebServerStatsUsingPlayer.State.OK_FROM_SERVER)
        {
            _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.scoreInformationsHaveBeenReceivedFromServer", 4.0f);

            layoutDataManager.UpdateServerRelatedFields(webServerStatsBestPerformances.readTask.playerScore, webServerStatsBestPerformances.readTask.bestScore,
				webServerStatsBestPerformances.readTask.rankScore, 
                webServerStatsBestPerformances.readTask.playerTime, webServerStatsBestPerformances.readTask.bestTime, webServerStatsBestPerformances.readTask.rankTime);
			
			_facebookScore       = webServerStatsBestPerformances.readTask.playerScore;
			_facebookScoreRank   = webServerStatsBestPerformances.readTask.rankScore;
			_facebookTime        = webServerStatsBestPerformances.readTask.playerTime;
			_facebookTimeRank    = webServerStatsBestPerformances.readTask.rankTime;

            // Registered players always see the Facebook button. Other players get it on a random
            // draw and otherwise see the website button.
            if (UserPreferences.IsRegistered() || GlobalUtils.GetRandom(0, 10) < 5)
            {
				facebookButton.SetActive(true);
			} else
            {
				websiteButton.SetActive(true);
			}

        } else if (p_state == WebServerStatsUsingPlayer.State.OK_FROM_CACHE)
        {
            _mainToolBar.ShowBottomInformation(gameObject, "bottomLine.scoreInformationsHaveBeenReceivedFromCache", 4.0f);

            layoutDataManager.UpdateServerRelatedFields(webServerStatsBestPerformances.readTask.playerScore, webServerStatsBestPerformances.readTask.bestScore,
				webServerStatsBestPerformances.readTask.rankScore, 
                webServerStatsBestPerformances.readTask.playerTime, webServerStatsBestPerformances.readTask.bestTime, webServerStatsBestPerformances.readTask.rankTime);

        }
    }

	/**
    * Player wants to replay same layout
    */
	public void OnButtonPlaySame()
    {
        DoCloseDialog();
        // Replays the same layout with a fresh random seed, so the tiles are dealt differently.
        MessageDispatcher.Instance.postMessage(MessageCreateNewGameFromCurrentLayout.Create(new System.Random().Next()));
    }

    /**
    * Player wants to change for another layout
    */
	public void OnButtonSelectLayout()
    {
        DoCloseDialog();
        _mainToolBar.OpenChangeLayoutDialog();
    }

    /**
    * Player wants to change for another them's layout
    */
    public void OnButtonChangeTheme()
    {
        DoCloseDialog();
        _mainToolBar.OpenChangeThemeDialog();
    }

    public void OnButtonWebsite()
    {
        _mainToolBar.ShowWebsite();
    }

    public void OnButtonFacebook()
    {
        _mainToolBar.ShowFacebook();
    }

    /// <summary>
    /// rateApplicationURL is null on platforms that OnGameWonLost does not match. In that case the
    /// handler only logs, and the rated flag is not set.
    /// </summary>
    public void OnRateApplication()
    {
        if (rateApplicationURL != null)
        {
            Application.OpenURL(rateApplicationURL);
            UserPreferences.SetHasRateGame(true);
        }
        else
        {
            Debug.Log("No rate application URL set up");
        }
    }

    /// <summary>
    /// Scans the theme's layouts in index order and loads the first one that has no won entry
    /// (negative best score) for the snapshot theme and difficulty. If every layout is won, or the
    /// evaluator is missing, it replays the current layout instead.
    /// </summary>
    public void OnButtonPlayNextAuto()
    {
        bool l_launchAnotherLayout = false;

        // Iterate throught available layouts to have such one that is not winned yet
        if (_statisticsEvaluator != null)
        {
            ThemeManager l_themeManager = ThemeManager.Instance;

            for (int l_i = 0; l_i < GlobalUtils.LAYOUT_COUNT_PER_THEME; ++l_i)
            {
                String l_layoutName = l_themeManager.GetThemeLayoutName(l_i);

                int l_score =		_statisticsEvaluator.GetLayoutBestScore(      workingTheme, l_layoutName, StatisticEntry.Mode.MODE_SINGLE_PLAYER, 
                    StatisticEntry.State.STATE_WON, workingDifficulty);

                if (l_score < 0)
                {
                    l_launchAnotherLayout = true;

                    DoCloseDialog();
                    String l_layoutDescription = l_themeManager.GetThemeLayoutDescription(l_i);
                    MessageDispatcher.Instance.postMessage(MessageLoadNewGameLayout.Create(l_i, l_layoutName, l_layoutDescription));

                    break;
                }
            }
        }

        if (!l_launchAnotherLayout)
        {
            OnButtonPlaySame();            
        }

    }


    /// <summary>
    /// Buying a licence from this dialog opens the website through the toolbar rather than starting
    /// an in-app purchase.
    /// </summary>
    public void OnButtonBuyLicence()
    {
		OnButtonWebsite();
    }

    public void OnButtonRestoreLicence()
    {
		// The purchaser reports back through one of three callbacks: success, progress or failure.
		_purchaser.RestorePurchases(OnIAPLicenceBuySucceed, OnIAPLicenceBuyInProgress, OnIAPLicenceBuyFailed);

    }

   /// <summary>
   /// Marks the player as registered and switches the licence buttons off and the thanks smiley on,
   /// matching what OnGameWonLost shows for registered players.
   /// </summary>
   public void OnIAPLicenceBuySucceed()
    {
        Debug.Log("OnIAPLicenceBuySucceed Mahjong is registered");
        UserPreferences.SetIsRegistered();

	thanksSmiley.SetActive          (true);
	buyLicenceButton.SetActive      (false);
	restoreLicenceButton.SetActive  (false);
    }

   /// <summary>
   /// Progress and failure messages both appear in the toolbar's bottom line for 6 with the extra
   /// flag set; only the log level differs between them.
   /// </summary>
   public void OnIAPLicenceBuyInProgress(string p_error)
   {
       Debug.Log("OnIAPLicenceBuyInProgress:" + p_error);
       _mainToolBar.ShowBottomInformation(gameObject, p_error, 6, true);
   }

   public void OnIAPLicenceBuyFailed(string p_error)
   {
       Debug.LogError("OnIAPLicenceBuyFailed:" + p_error);
       _mainToolBar.ShowBottomInformation(gameObject, p_error, 6, true);
   }

    /// <summary>
    /// The navigation handlers call this first, so the dialog is closed through the toolbar before
    /// the next game or dialog is requested.
    /// </summary>
    public void DoCloseDialog()
    {
        StopCoroutine("TestRegistration");
        _mainToolBar.CloseTopDialog(true);
    }


}
