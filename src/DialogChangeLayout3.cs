/*
 * Drives a second layout-selection dialog that shows statistics for one selected layout object
 * rather than per-slot labels. The selection is stored in a static field by OnNewLayoutSelected,
 * and Update applies it later by toggling a highlight sprite and calling the per-layout statistics
 * update. Request handling follows DialogChangeLayout2, with a fire-once gate keyed on medal,
 * theme, difficulty, player and an invalidation flag, but UpdateStatistics always resets the medal
 * to 0. Game won, lost and new-game messages decide whether the close button shows and whether
 * stats are refetched.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogChangeLayout3 : MonoBehaviour, IMessageObserver
{
	public AdMobPluginDemoScript adMobPluginDemoScript;
	public GameObject mainToolBar;
	private MainToolbarController _mainToolBar;

	public GameObject playerStatisticsEvaluator;
	private PlayerStatisticsEvaluator _statisticsEvaluator;

	public GameObject[] layouts;

	public GameObject selectedLayoutTitle;
	public GameObject selectedObjectPointsLabel;
	public GameObject selectedObjectPointsSlider;
	public GameObject selectedObjectScoresLabel;
	public GameObject selectedObjectScoresSlider;

	/// <summary>
	/// Static copies of the inspector objects, written in Start. Every instance shares them and
	/// keeps the values of the last one started.
	/// </summary>
	private static GameObject _selectedLayoutTitle;
	private static GameObject _selectedObjectPointsLabel;
	private static GameObject _selectedObjectPointsSlider;
	private static GameObject _selectedObjectScoresLabel;
	private static GameObject _selectedObjectScoresSlider;

	/// <summary>
	/// Shared selection written by OnNewLayoutSelected. lastSelectedLayout is the per-instance
	/// value that Update last applied.
	/// </summary>
	private static GameObject _selectedLayout;
	private GameObject lastSelectedLayout;

	//########################## STATS ########################
	public GameObject closeButton;
	private string workingTheme;
	private string workingPlayerId;
	private int workingMedal;

	private bool _invalidateStats = true;

	private bool _isAllowClosingDialog = true;

	//dynamic fields = fields which are generated from web server
	private StatisticEntry.Difficulty workingDifficulty = StatisticEntry.Difficulty.DIFFICULTY_NORMAL;

	/// <summary>
	/// Starts at -1, which is never a medal index, so the first comparison against medal 0 differs.
	/// </summary>
	private int _lastMedalUsedForStats = -1;

	/// <summary>
	/// Same meaning as in the other dialog: at most one outstanding request, with later changes
	/// held in _isPendingRequest.
	/// </summary>
	private int _requestsCounter;
	private bool _isPendingRequest;
	private string _lastThemeUsedForStats;
	private string _lastPlayerUsedForStats;
	private StatisticEntry.Difficulty _lastDifficultyUsedForStats;
	
	private WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL webServerStartsBestPerformances;

	void OnEnable()
	{
		// Clearing the selection makes Update switch off the highlight left from the last opening
		// and treat the next selection as a change.
		_selectedLayout = null;

		this.workingTheme = UserPreferences.GetCurrentTheme();
		this.workingPlayerId = UserPreferences.GetCurrentPlayerID();
		this.workingDifficulty = UserPreferences.GetCurrentDifficulty();
		UpdateStatistics();

		// Close is allowed unless a won or lost game has happened since the last new game.
		closeButton.SetActive(_isAllowClosingDialog);

		// Passes null, so no layout is selected after opening.
		SelectNextLayoutToPlay();
		
		_isAllowLoadingANewLayout = true;
	}
	
	/// <summary>
	/// GetKey repeats while Escape is held, but CloseDialog hides the button, so only one close
	/// happens.
	/// </summary>
	public void FixedUpdate()
	{
		if(Input.GetKey(KeyCode.Escape))
		{
			if(closeButton.activeSelf)
				CloseDialog();
		}
	}

	//closes the dialog
	public void CloseDialog()
	{
		closeButton.SetActive(false);
		_mainToolBar.CloseTopDialog(true);
	}

	void Awake()
	{
		if(playerStatisticsEvaluator != null)
		{
			_statisticsEvaluator = playerStatisticsEvaluator.GetComponent<PlayerStatisticsEvaluator>();
		}
		
		if(mainToolBar != null)
		{
			_mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
		}

		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsWon));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsLost));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageCreateNewGameFromCurrentLayout));
	}
	
	/// <summary>
	/// Won marks stats stale and blocks closing, lost only blocks closing, and a new game from the
	/// current layout allows closing again.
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

	void Start()
	{
		_selectedLayoutTitle = selectedLayoutTitle;
		_selectedObjectPointsLabel = selectedObjectPointsLabel;
		_selectedObjectPointsSlider = selectedObjectPointsSlider;
		_selectedObjectScoresLabel = selectedObjectScoresLabel;
		_selectedObjectScoresSlider = selectedObjectScoresSlider;
	}

	/// <summary>
	/// Every call resets to medal 0, so after the first request an unchanged theme, player and
	/// difficulty fire nothing new.
	/// </summary>
	private void UpdateStatistics()
	{
		_isPendingRequest = true;

		this.workingMedal = 0; //pick the first medal to show
		
		UpdateRequests(false);
	}

	/// <summary>
	/// Decrements when called from the reply and returns true only if a new request fired, which
	/// tells the callback to drop the old reply.
	/// </summary>
	private bool UpdateRequests(bool p_isDecrement = true)
	{
		bool isAStatisticsCallFired = false;

		if(p_isDecrement)
		{
			_requestsCounter--;
		}

		if(_requestsCounter <= 0)
		{
			_requestsCounter = 0;

			if(_isPendingRequest)
			{
				// Any differing key or a stale flag fires a request and records the keys.
				// Otherwise the pending flag is simply cleared.
				if(_invalidateStats || _lastMedalUsedForStats != workingMedal || _lastThemeUsedForStats != workingTheme || _lastDifficultyUsedForStats != workingDifficulty || _lastPlayerUsedForStats != workingPlayerId)
				{
					_requestsCounter = 1;
					_lastMedalUsedForStats = workingMedal;
					_lastThemeUsedForStats = workingTheme;
					_lastPlayerUsedForStats = workingPlayerId;
					_lastDifficultyUsedForStats = workingDifficulty;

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

					StopCoroutine("UpdateStaticPlayerData");
					StopCoroutine("UpdateLayoutsAndMedals");

					if(gameObject.activeInHierarchy)
					{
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
	/// The invalidation flag is cleared before UpdateRequests runs, so only a real configuration
	/// change refires from here.
	/// </summary>
	private void OnBestPerformancesForLayoutReady(WebServerStatsUsingPlayer.State p_state)
	{
		_invalidateStats = false; //stats has just been retrieved

		if (!UpdateRequests()) 
		{
			// Only difficulty is checked, since workingMedal is set only to 0 in this class.
			if (webServerStartsBestPerformances.difficulty != this.workingDifficulty) 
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
					
					UpdateServerRelatedFields(webServerStartsBestPerformances.theme, webServerStartsBestPerformances.readTask.dataRead);
					
				} 
				else if (p_state == WebServerStatsUsingPlayer.State.OK_FROM_CACHE) 
				{
					_mainToolBar.ShowBottomInformation(this.gameObject, "bottomLine.scoreInformationsHaveBeenReceivedFromCache", 5.0f, false);
					
					UpdateServerRelatedFields(webServerStartsBestPerformances.theme, webServerStartsBestPerformances.readTask.dataRead);
				}
			}
		}
		else 
		{
			Debug.Log("Abort field updating because a new stats server call has been asked");
		}
	}
	
	private void UpdateServerRelatedFields(string p_theme, List<ServerResultBestAndRankForScoreAndTimeForLayout> p_data)
	{

	}

	private void SelectNextLayoutToPlay()
	{
		OnNewLayoutSelected (null);
	}

	/// <summary>
	/// Selection is written through the static OnNewLayoutSelected, and the change is applied here
	/// one frame later. Only the first UISprite found under the layout object, shown or hidden, is
	/// toggled as the highlight.
	/// </summary>
	private void Update()
	{
		// Both lookups include inactive children, so a hidden highlight is found. A layout object
		// with no UISprite below it makes the .gameObject access throw.
		if(lastSelectedLayout != _selectedLayout)
		{
			if(lastSelectedLayout != null)
			{
				lastSelectedLayout.GetComponentInChildren<UISprite>(true).gameObject.SetActive(false);
			}
			
			if(_selectedLayout != null)
			{
				_selectedLayout.GetComponentInChildren<UISprite>(true).gameObject.SetActive(true);
			}

			// Runs on every change, including a change to null.
			UpdateStatisticsForLayout(_selectedLayout);

			lastSelectedLayout = _selectedLayout;
		}
	}
	
	private void UpdateStatisticsForLayout(GameObject p_go)
	{
	}

	private int GetMedalForLastLayoutPlayed()
	{
		return 0;
	}

	/// <summary>
	/// Static, so callers need no reference to the dialog. The change shows only at the next Update
	/// of an active instance.
	/// </summary>
	internal static void OnNewLayoutSelected(GameObject p_layout)
	{
		_selectedLayout = p_layout;
	}

	private bool _isAllowLoadingANewLayout = true;
	
	private void StartLayout()
	{
	}
	
	/// <summary>
	/// Reads the parent object's name after its first character and drops one leading zero. For
	/// example, "x07" gives "07", then "7", then 7. A name that does not parse leaves 0, and an
	/// empty name makes Substring throw.
	/// </summary>
	private int GetLayoutIndex(GameObject p_layout)
	{
		int returnIndex = 0;

		string stringWithIndex = p_layout.transform.parent.gameObject.name.Substring(1);
		if(stringWithIndex.StartsWith("0"))
		{
			stringWithIndex = stringWithIndex.Substring(1);
		}

		int.TryParse(stringWithIndex, out returnIndex);

		return returnIndex;
	}
}
