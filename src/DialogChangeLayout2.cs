/*
 * Drives a layout-selection dialog. For the current medal page it shows each layout's best local
 * score or time, plus a server rank with a slider, and it fills five medal progress sprites. Each
 * opening reads theme, player and difficulty from preferences. UpdateStatistics and UpdateRequests
 * then fire one web stats request and restart two coroutines, but only when that configuration
 * differs from the last one used or the stats were invalidated. The nested LayoutDataManager
 * caches per-slot values from both sources, and its RefreshAll rewrites labels and slider tweens
 * from that cache. Game won, lost and new-game messages control closing and refetching, and
 * starting a layout locks the layout buttons for two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DialogChangeLayout2 : MonoBehaviour, IMessageObserver
{
	public AdMobPluginDemoScript adMobPluginDemoScript;
	public GameObject mainToolBar;
	private MainToolbarController _mainToolBar;
	//########################## STATS ########################
	public GameObject closeButton;

	/// <summary>
	/// Indexed per medal from 0 to 4 by the medal coroutine and ScaleBackgroundMedals, so the medal
	/// arrays need five entries.
	/// </summary>
	public GameObject[] medalsGameObjects;
	public UISprite[] medals;
	public UISprite[] medalsBackgrounds;
	public UISprite[] layouts;
	/// <summary>
	/// title, performanceValue and slider are indexed per slot from 0 to LAYOUTS_PER_PAGE-1 by the
	/// LayoutDataManager constructor, so each must be at least that long.
	/// </summary>
	public UILabel[] title;
	public UILabel[] performanceValue;
	public UISlider[] slider;

	//score/estimated/point/bar graphic
	public GameObject playerStatisticsEvaluator;
	private PlayerStatisticsEvaluator _statisticsEvaluator;

	/// <summary>
	/// Starts true so the first request after Awake always fires. A won game and a not-connected
	/// reply set it back to true, and every reply clears it first.
	/// </summary>
	private bool _invalidateStats = true;

	/// <summary>
	/// Applied to the close button on each OnEnable. A won or lost game hides the button until a
	/// new game is created from the current layout.
	/// </summary>
	private bool _isAllowClosingDialog = true;

	//dynamic fields = fields which are generated from web server
	private StatisticEntry.Difficulty workingDifficulty = StatisticEntry.Difficulty.DIFFICULTY_NORMAL;
	private string workingTheme;
	private string workingPlayerId;

	/// <summary>
	/// Keeps the last fired request; the reply callback reads its layoutsPage, difficulty, theme
	/// and readTask from here.
	/// </summary>
	private WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL webServerStartsBestPerformances;

	/// <summary>
	/// Medal page index from 0 to 4. The page's first theme layout index is workingMedal *
	/// LAYOUTS_PER_PAGE.
	/// </summary>
	private int workingMedal;

	/// <summary>
	/// Per-slot cache keyed from 0 to LAYOUTS_PER_PAGE-1. It fills from local best results and from
	/// server replies, then writes both label kinds and the slider.
	/// </summary>
	private class LayoutDataManager
	{
		private class LayoutData
		{
			/// <summary>
			/// Set when a server reply filled the slot and cleared by a local update. When no local
			/// best exists, it lets RefreshAllLocalValues keep the label text already shown.
			/// </summary>
			public bool isFromWeb;

			public UILabel title;
			public UILabel performanceValue;

			public GameObject slider;

			/// <summary>
			/// -1 means no value is known. Every field below starts at -1, and the refresh methods
			/// test for &gt;= 0.
			/// </summary>
			public int lastPlayerScore;
			public int lastPlayerTime;

			public int lastWorldwideScore;
			public int lastWorldwideTime;

			public int lastPlayerRankScore;
			public int lastPlayerRankTime;

			public LayoutData(UILabel p_title, UILabel p_performanceValue, UISlider p_slider)
			{
				this.isFromWeb = false;
				
				this.title = p_title;
				this.performanceValue = p_performanceValue;
				this.slider = p_slider.gameObject;

				this.lastPlayerScore = -1;
				this.lastPlayerTime = -1;

				this.lastWorldwideScore = -1;
				this.lastWorldwideTime = -1;

				this.lastPlayerRankScore = -1;
				this.lastPlayerRankTime = -1;

			}
		}
		
		private Dictionary<int, LayoutData> layoutData = new Dictionary<int, LayoutData> ();
		/// <summary>
		/// Shared by every time conversion and cleared before each one.
		/// </summary>
		private StringBuilder _builder = new StringBuilder (16);

		public LayoutDataManager(DialogChangeLayout2 p_parent)
		{
			this.isScoreMode = UserPreferences.GetDialogChangeLayoutShowsScore();

			for(int i = 0; i < GlobalUtils.LAYOUTS_PER_PAGE; i++)
			{
				// Slot i is bound to element i of the parent's UI arrays.
				layoutData.Add(i, new LayoutData(p_parent.title[i], p_parent.performanceValue[i], p_parent.slider[i]));
			}
		}

		public bool isScoreMode
		{
			get;
			private set;
		}

		public void SetIsScoreMode(bool p_isScoreMode)
		{
			this.isScoreMode = p_isScoreMode;

			// Persisted, so the next constructed manager starts in the same mode.
			UserPreferences.SetDialogChangeLayoutShowsScore(this.isScoreMode);

			RefreshAll();
		}

		public void ResetFields()
		{
			// Both title keys take the rank in {0}; here the waiting placeholder fills it until
			// data arrives.
			string title = Localization.Get(isScoreMode?"dialog.selectlayout2.label.titleScore":"dialog.selectlayout2.label.titleTime"
			                                , true);

			string data = GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE;

			title = title.Replace("{0}", GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE);

			foreach(var kvP in layoutData) 
			{
				kvP.Value.title.text = title;
				kvP.Value.performanceValue.text = data;

				// Slider tweens to empty over half a second while data is awaited.
				TweenSliderValue.Begin(kvP.Value.slider, 0.5f, 0.0f);
			}
			
		}

		public void RefreshAll()
		{
			// The two passes write different labels (value and title), so their order does not
			// change the result.
			RefreshAllLocalValues();
			RefreshAllDynamicValues();
		}

		public void RefreshAllLocalValues()
		{
			string labelFormat = Localization.Get(this.isScoreMode?"dialog.selectlayout2.label.performanceScore":"dialog.selectlayout2.label.performanceTime"
			                                , true);

			foreach(var kvP in layoutData) 
			{
				// Picks the best score or best time according to the mode; a negative value means
				// this slot has no local best.
				int data = this.isScoreMode?kvP.Value.lastPlayerScore:kvP.Value.lastPlayerTime;

				string text = null;

				if(data >= 0)
				{
					if(this.isScoreMode)
					{
						text = labelFormat.Replace("{0}", GlobalUtils.ConvertScore (data));
					}
					else
					{
						_builder.Clear();
						text = labelFormat.Replace("{0}", GlobalUtils.ConvertToMinutesSeconds (data, _builder));
					}
				}
				else if(kvP.Value.isFromWeb)
				{
					text = kvP.Value.performanceValue.text;
				}

				kvP.Value.performanceValue.text = text;
			}
		}

		public void RefreshAllDynamicValues()
		{
			string labelFormat = Localization.Get(this.isScoreMode?"dialog.selectlayout2.label.titleScore":"dialog.selectlayout2.label.titleTime"
			                                      , true);

			foreach(var kvP in layoutData) 
			{
				// Ranks are only written by UpdateServerRelatedFields, so this branch depends on a
				// server or cache reply.
				int rank = this.isScoreMode?kvP.Value.lastPlayerRankScore:kvP.Value.lastPlayerRankTime;

				string text = null;

				if(rank >= 0)
				{
					text = labelFormat.Replace("{0}", GlobalUtils.ConvertScore (rank));

					float percentF = 0.0f;
					
					if(this.isScoreMode)
					{
						// The score slider is the player's best over the worldwide best. For
						// example, 4500 against 9000 gives 0.5, and 1000 against 9000 gives 0.11,
						// which is raised to 0.3 because the score is positive.
						percentF = (float)kvP.Value.lastPlayerScore / Mathf.Max(1, kvP.Value.lastWorldwideScore);

						if(kvP.Value.lastPlayerScore > 0 && percentF < 0.3f)
							percentF = 0.3f;
					}
					else
					{
						// The time slider uses 3 × player time as a ceiling, giving 2p / (3p −
						// best). For example, player 120 and best 60 give 240 / 300 = 0.8, and a
						// player time equal to the best gives 1.0.
						int highestScore = kvP.Value.lastPlayerTime * 3;

						percentF = (float)Mathf.Max(1, (highestScore - kvP.Value.lastPlayerTime)) / Mathf.Max(1, (highestScore - kvP.Value.lastWorldwideTime));

						if(kvP.Value.lastPlayerTime > 0 && percentF < 0.3f)
							percentF = 0.3f;
					}

					TweenSliderValue.Begin(kvP.Value.slider, 0.5f, percentF);
				}
				else
				{
					// No rank is known, so the title shows the no-data placeholder and the slider
					// empties.
					text = labelFormat.Replace("{0}", GlobalUtils.STRING_NO_DATA_AVAILABLE);
					TweenSliderValue.Begin(kvP.Value.slider, 0.5f, 0.0f);
				}

				kvP.Value.title.text = text;
			}
		}
		
		/// <summary>
		/// Local results replace the score and time but not the ranks or worldwide values, and the
		/// slot stops counting as server-filled.
		/// </summary>
		public void UpdatePlayerScoreAndTime(int p_index, int p_score, int p_time)
		{
			layoutData[p_index].lastPlayerScore = p_score;
			layoutData[p_index].lastPlayerTime = p_time;

			layoutData[p_index].isFromWeb = false;
		}
		
		public void UpdateServerRelatedFields(string p_theme, List<ServerResultBestAndRankForScoreAndTimeForLayout> p_data)
		{
			for(int i = 0, n = p_data.Count; i < n; i++)
			{
				ServerResultBestAndRankForScoreAndTimeForLayout res = p_data[i];

				// Replies carry layout names. Each name is mapped to its theme-wide index; names
				// that are not found (index < 0) are skipped.
				int index = ThemeManager.Instance.GetThemeLayoutIndex(res.answerLayout);

				if(index >= 0)
				{
					// The theme index is page * LAYOUTS_PER_PAGE + slot, so the remainder recovers
					// the slot; with 10 per page, index 23 lands in slot 3.
					LayoutData data = layoutData[index % GlobalUtils.LAYOUTS_PER_PAGE];

					data.lastPlayerScore = res.playerScore;
					data.lastPlayerTime = res.playerTime;

					data.lastPlayerRankScore = res.rankScore;
					data.lastPlayerRankTime = res.rankTime;
					
					data.lastWorldwideScore = res.bestScore;
					data.lastWorldwideTime = res.bestTime;

					data.isFromWeb = true;
				}


			}
		}

	}

	private LayoutDataManager layoutDataManager;

	private void Awake()
	{
		if(playerStatisticsEvaluator != null)
		{
			_statisticsEvaluator = playerStatisticsEvaluator.GetComponent<PlayerStatisticsEvaluator>();
		}
		
		if(mainToolBar != null)
		{
			_mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
		}

		// Built here, before OnEnable, because UpdateRequests only works once the manager exists.
		// The constructor reads the UI arrays, so they must be assigned by now.
		layoutDataManager = new LayoutDataManager(this);
		layoutDataManager.ResetFields();

		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsWon));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsLost));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageCreateNewGameFromCurrentLayout));
	}
	
	/// <summary>
	/// The flags set here take effect at the next OnEnable, when the close button and the request
	/// check read them.
	/// </summary>
	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		System.Type type = p_msg.GetType();

		if(type == typeof(MessageMahjongGameIsWon))
		{
			_invalidateStats = true;
			_isAllowClosingDialog = false;
		}
		else if(type == typeof(MessageMahjongGameIsLost))
		{
			_isAllowClosingDialog = false;
		}
		else if(type == typeof(MessageCreateNewGameFromCurrentLayout))
		{
			_isAllowClosingDialog = true;
		}
	}

	/// <summary>
	/// Count of outstanding requests, 0 or 1. It is set to 1 when a request fires and decremented
	/// by the reply callback.
	/// </summary>
	private int _requestsCounter;
	/// <summary>
	/// Set by every UpdateStatistics call and consumed only when no request is outstanding. A
	/// change made while a request runs is therefore fired when that reply arrives.
	/// </summary>
	private bool _isPendingRequest;
	// true while the refresh coroutines run; hiding the dialog stops them
	private bool _isRefreshRunning;
	/// <summary>
	/// These four fields are the configuration of the last fired request; UpdateRequests compares
	/// them with the working values.
	/// </summary>
	private string _lastThemeUsedForStats;
	private string _lastPlayerUsedForStats;
	private int _lastMedalUsedForStats;
	private StatisticEntry.Difficulty _lastDifficultyUsedForStats;

	/// <summary>
	/// Preferences are reread on each opening, so a changed theme, player or difficulty triggers a
	/// refetch. workingMedal keeps its value between openings.
	/// </summary>
	public void OnEnable()
	{
		this.workingTheme = UserPreferences.GetCurrentTheme();
		this.workingPlayerId = UserPreferences.GetCurrentPlayerID();
		this.workingDifficulty = UserPreferences.GetCurrentDifficulty();
		UpdateStatistics();

		closeButton.SetActive(_isAllowClosingDialog);

		// Re-enabled on each opening, because the unlock coroutine stops if the object was
		// deactivated before its delay ended.
		_isAllowLoadingANewLayout = true;
	}

	public void OnDisable()
	{
		// A refresh cut by the hiding (as at the scene's start, when the toolbar hides the
		// dialog) is asked again at the next opening.
		if(_isRefreshRunning)
		{
			_isRefreshRunning = false;
			_lastPlayerUsedForStats = null;
		}
	}

	/// <summary>
	/// GetKey stays true while Escape is held, but CloseDialog hides the close button, so the
	/// dialog closes only once.
	/// </summary>
	public void FixedUpdate()
	{
		if(Input.GetKey(KeyCode.Escape))
		{
			if(closeButton.activeSelf)
				CloseDialog();
		}
	}

	private void UpdateStatistics()
	{
		_isPendingRequest = true;
		
		UpdateRequests(false);
	}

	/// <summary>
	/// The opening path calls this with no decrement, and the reply callback calls it with a
	/// decrement. It returns true only when a new request fired. For example, if the medal changes
	/// while a request runs, the counter stays at 1 and nothing fires; when the reply arrives the
	/// counter reaches 0, the pending change fires a new request, and the callback discards the old
	/// reply.
	/// </summary>
	private bool UpdateRequests(bool p_isDecrement = true)
	{
		bool isAStatisticsCallFired = false;

		if(p_isDecrement)
		{
			_requestsCounter--;
		}

		if(_requestsCounter <= 0 && layoutDataManager != null) //layoutDataManager != null is just a patch... pretty nasty...
		{
			// Clamped so that extra decrements cannot build up a negative count.
			_requestsCounter = 0;
			
			if(_isPendingRequest)
			{
				// If the configuration is unchanged and not invalidated, the pending flag is
				// cleared and the displayed fields stay as they are.
				if(_invalidateStats || _lastMedalUsedForStats != workingMedal || _lastThemeUsedForStats != workingTheme || _lastDifficultyUsedForStats != workingDifficulty || _lastPlayerUsedForStats != workingPlayerId)
				{
					_requestsCounter = 1;
					_lastMedalUsedForStats = workingMedal;

					_lastThemeUsedForStats = workingTheme;
					_lastPlayerUsedForStats = workingPlayerId;
					_lastDifficultyUsedForStats = workingDifficulty;

					//reset text
					layoutDataManager.ResetFields();

					//bottom inf
					_mainToolBar.ShowBottomInformation(this.gameObject, "bottomLine.gettingScoreInformationsFromServer", 4.0f, false);

					//database call
					webServerStartsBestPerformances =
						new WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(workingDifficulty,
                        workingTheme,
						workingMedal,
                        workingPlayerId,
                        OnBestPerformancesForLayoutReady);
					
					webServerStartsBestPerformances.DoUpdate();

					// Stopped by name before restarting, so an older run cannot write another
					// page's values after this one.
					StopCoroutine("UpdateStaticPlayerData");
					StopCoroutine("UpdateLayoutsAndMedals");

					// Coroutines need an active object. When the object is inactive, none start
					// and _isRefreshRunning is left unchanged.
					if(gameObject.activeInHierarchy)
					{
						_isRefreshRunning = true;
						StartCoroutine("UpdateStaticPlayerData");
						StartCoroutine("UpdateLayoutsAndMedals");
					}

					isAStatisticsCallFired = true;
				}
				else
				{
					//nothing to do because config identical to previous call
				}

				_isPendingRequest = false;
			}
		}

		return isAStatisticsCallFired;
	}

	/// <summary>
	/// Waits about 1000 frames for the evaluator, then gives up. On giving up, _isRefreshRunning
	/// stays true, so the next hiding clears the player key and the next opening refetches.
	/// </summary>
	private IEnumerator UpdateStaticPlayerData()
	{
		int counter = 0;

		while(_statisticsEvaluator == null || !_statisticsEvaluator.IsReady())
		{
			yield return 0;

			if(counter++ > 1000)
				yield break;
		}

		int startLayout = this.workingMedal * GlobalUtils.LAYOUTS_PER_PAGE;

		for(int i = 0; i < GlobalUtils.LAYOUTS_PER_PAGE; i++)
		{
			string layout = ThemeManager.Instance.GetThemeLayoutName(startLayout + i);

			// Best won, single-player results for the working theme and difficulty. The slot
			// labels treat a negative result as no local best.
			int bestScore = _statisticsEvaluator.GetLayoutBestScore (this.workingTheme,
				                                             layout,
				                                             StatisticEntry.Mode.MODE_SINGLE_PLAYER,
				                                             StatisticEntry.State.STATE_WON, this.workingDifficulty);
			
			int bestTime = _statisticsEvaluator.GetLayoutBestTime (this.workingTheme,
				                                             layout,
				                                             StatisticEntry.Mode.MODE_SINGLE_PLAYER,
				                                             StatisticEntry.State.STATE_WON, this.workingDifficulty);

			layoutDataManager.UpdatePlayerScoreAndTime(i, bestScore, bestTime);
		}


		// The whole page is redrawn once every slot is updated, which also reapplies any server
		// values already cached.
		layoutDataManager.RefreshAll();
		_isRefreshRunning = false;
	}
	

	/// <summary>
	/// Layout sprites are set at once. The medal part then waits, with no limit, for the evaluator
	/// in 0.015 s steps.
	/// </summary>
	private IEnumerator UpdateLayoutsAndMedals()
	{
		//update layouts
		int startlayoutIndex = this.workingMedal * GlobalUtils.LAYOUTS_PER_PAGE;

		for(int i = 0; i < GlobalUtils.LAYOUTS_PER_PAGE; i++)
		{
			string atlasName = GlobalUtils.GetLayoutAtlasIdentifier(startlayoutIndex + i);
			layouts[i].spriteName = atlasName;
		}

		while(_statisticsEvaluator == null || !_statisticsEvaluator.IsReady())
		{
			yield return new WaitForSeconds(0.015f);
		}

		int count = _statisticsEvaluator.GetCountOfLayoutsDoneForMedals(this.workingTheme, this.workingDifficulty);

		bool allowNextMedalAccess = false;

		// Medal i requires 10 + 10·i completed layouts. With 10 per page and a count of 15, medal
		// 0 has −5 remaining and is full, medal 1 has 5 remaining and is half full, and medal 2
		// has 15 remaining and is empty.
		for(int i = 0; i < 5; i++)
		{
			int medaledLayouts = 10 + i*10;
			
			int remainingLayouts = medaledLayouts - count;

			float percent = 0.0f;

			if(remainingLayouts < 0)
			{
				percent = 1.0f;
			}
			else if(remainingLayouts < GlobalUtils.LAYOUTS_PER_PAGE)
			{
				percent = (float)(GlobalUtils.LAYOUTS_PER_PAGE - remainingLayouts) / GlobalUtils.LAYOUTS_PER_PAGE;
			}

			if(allowNextMedalAccess)
			{
				//at least display a very tiny portion so the user can click on that medal to see layouts to play
				//so the player can see what to do to unlock next medal on next layouts
				percent = Mathf.Max(0.06f, percent);
			}

			medals[i].fillAmount = percent;
			// A medal is clickable when it is full or when the previous one is full, so medal 0 is
			// clickable only once it is itself full.
			medalsGameObjects[i].GetComponent<BoxCollider>().enabled = percent >= 1.0f || allowNextMedalAccess;
			allowNextMedalAccess = percent >= 1.0f;
		}

		ScaleBackgroundMedals();
	}

	/// <summary>
	/// The working medal's background tweens to 115 and the others to 100, over 0.3 s.
	/// </summary>
	private void ScaleBackgroundMedals()
	{
		for(int i = 0; i < 5; i++)
		{
			TweenWidth.Begin(medalsBackgrounds[i], 0.3f, i == this.workingMedal ? 115 : 100);
			TweenHeight.Begin(medalsBackgrounds[i], 0.3f, i == this.workingMedal ? 115 : 100);
		}
	}

	/// <summary>
	/// Cleared before UpdateRequests, so a request fired from this callback only happens for a
	/// changed configuration or a pending request.
	/// </summary>
	private void OnBestPerformancesForLayoutReady(WebServerStatsUsingPlayer.State p_state)
	{
		_invalidateStats = false; //stats has just been retrieved

		if (!UpdateRequests()) 
		{
			// Page or difficulty changed since the request, so its data is not stored. The redraw
			// below still runs.
			if (webServerStartsBestPerformances.layoutsPage != this.workingMedal || webServerStartsBestPerformances.difficulty != this.workingDifficulty) 
			{
				Debug.Log("Configuration has changed since last server stats call. Fields won't be updated.");
			} 
			else 
			{
				if (p_state == WebServerStatsUsingPlayer.State.NOK_APPLICATION_NOT_CONNECTED) 
				{
					_mainToolBar.ShowBottomInformation(this.gameObject, "bottomLine.applicationFailedToConnectToServer", 5.0f, false);
					// asked again at the next opening
					_invalidateStats = true;
				} 
				else if (p_state == WebServerStatsUsingPlayer.State.NOK_PLAYER_NOT_CREATED) 
				{
					_mainToolBar.ShowBottomInformation(this.gameObject, "bottomLine.needAScoreToGetStatistics", 10.0f, false);
				} 
				else if (p_state == WebServerStatsUsingPlayer.State.OK_FROM_SERVER) 
				{
					_mainToolBar.ShowBottomInformation(this.gameObject, "bottomLine.scoreInformationsHaveBeenReceivedFromServer", 5.0f, false);
	
					// Server and cache replies both fill the slot cache. The theme argument is
					// passed along with the rows.
					layoutDataManager.UpdateServerRelatedFields(webServerStartsBestPerformances.theme, webServerStartsBestPerformances.readTask.dataRead);
					
				} 
				else if (p_state == WebServerStatsUsingPlayer.State.OK_FROM_CACHE) 
				{
					_mainToolBar.ShowBottomInformation(this.gameObject, "bottomLine.scoreInformationsHaveBeenReceivedFromCache", 5.0f, false);

					layoutDataManager.UpdateServerRelatedFields(webServerStartsBestPerformances.theme, webServerStartsBestPerformances.readTask.dataRead);
				}
			}

			// Runs for every reply that was not superseded, including failures, so the labels show
			// whatever the cache holds.
			layoutDataManager.RefreshAll();
		}
		else 
		{
			Debug.Log("Abort field updating because a new stats server call has been asked");
		}
	}

    /// <summary>
    /// ChangeMedal1 to ChangeMedal5 map buttons to medal indexes 0 to 4.
    /// </summary>
    public void ChangeMedal1()
    {
        OnChangeMedal(0);
    }

    public void ChangeMedal2()
    {
        OnChangeMedal(1);
    }

    public void ChangeMedal3()
    {
        OnChangeMedal(2);
    }

    public void ChangeMedal4()
    {
        OnChangeMedal(3);
    }

    public void ChangeMedal5()
    {
        OnChangeMedal(4);
    }

	/// <summary>
	/// An out-of-range index or the current medal is ignored. Otherwise the backgrounds rescale and
	/// a request for the new page is queued.
	/// </summary>
	private void OnChangeMedal(int p_medalIndex)
	{
		if(p_medalIndex >= 0 && p_medalIndex < 5)
		{
			if(p_medalIndex != this.workingMedal) 
			{
				this.workingMedal = p_medalIndex;
				
				ScaleBackgroundMedals();

				UpdateStatistics();
			}
		}
	}

	public void SwitchScoreTime()
	{
		layoutDataManager.SetIsScoreMode(!layoutDataManager.isScoreMode);
	}
	
	/// <summary>
	/// Gate for starting layouts. It is closed for two seconds after each start and reopened on
	/// every OnEnable.
	/// </summary>
	private bool _isAllowLoadingANewLayout = true;

	/// <summary>
	/// StartLayout1 to StartLayout10 map buttons to slots 0 to 9 on the current page.
	/// </summary>
	public void StartLayout1()
	{
		OnStartLayout(0);
	}

	public void StartLayout2()
	{
		OnStartLayout(1);
	}

	public void StartLayout3()
	{
		OnStartLayout(2);
	}

	public void StartLayout4()
	{
		OnStartLayout(3);
	}

	public void StartLayout5()
	{
		OnStartLayout(4);
	}

	public void StartLayout6()
	{
		OnStartLayout(5);
	}

	public void StartLayout7()
	{
		OnStartLayout(6);
	}

	public void StartLayout8()
	{
		OnStartLayout(7);
	}

	public void StartLayout9()
	{
		OnStartLayout(8);
	}

	public void StartLayout10()
	{
		OnStartLayout(9);
	}

	private void OnStartLayout(int p_layoutIndex)
	{
		if(_isAllowLoadingANewLayout)
		{
			CloseAds();

			disallowLayoutSwitchForSeconds(2);

			// The theme-wide index is page * LAYOUTS_PER_PAGE + slot; for example, medal 2 and
			// slot 4 with 10 per page give 24.
			int index = this.workingMedal * GlobalUtils.LAYOUTS_PER_PAGE + p_layoutIndex;
			
			string layoutName = ThemeManager.Instance.GetThemeLayoutName(index);
			
			string layoutDescription = ThemeManager.Instance.GetThemeLayoutDescription(index);
			
			MessageDispatcher.Instance.postMessage(MessageLoadNewGameLayout.Create(index, layoutName, layoutDescription));
			
			_mainToolBar.CloseAllDialogs();
		}
	}

	private void CloseAds()
	{
	}

	
	/// <summary>
	/// The close button is hidden first, so a held Escape key cannot close again.
	/// </summary>
	public void CloseDialog()
	{
		CloseAds();

		closeButton.SetActive(false);
		_mainToolBar.CloseTopDialog(true);
	}

	private void disallowLayoutSwitchForSeconds(int p_delay)
	{
		_isAllowLoadingANewLayout = false;
		
		// Restarts the timer on each call. If the object is inactive no timer starts, and the gate
		// stays closed until OnEnable reopens it.
		StopCoroutine("delayBeforeNextLoadingCoroutine");
		
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine("delayBeforeNextLoadingCoroutine", p_delay);
		}
	}
	
	/// <summary>
	/// Started by name so the name-based StopCoroutine above can cancel it.
	/// </summary>
	IEnumerator delayBeforeNextLoadingCoroutine(int p_delay)
	{
		yield return new WaitForSeconds(p_delay);
		
		_isAllowLoadingANewLayout = true;
	}
}
