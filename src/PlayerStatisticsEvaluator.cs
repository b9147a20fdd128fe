/*
 * Answers best-score, best-time and layout-count queries over a player's statistic entries,
 * caching each answer under a packed integer key. Initialize stores the statistics and calls
 * ClearCaches, which numbers every theme and layout name seen so far. Each query packs mode,
 * state, difficulty and those numbers into a key, checks its cache, and on a miss filters the
 * entries with LINQ and stores the result. Initialize must run before the score and time queries,
 * which read the statistics without a null check. Cached values and ids are not refreshed when
 * entries are added later, so ClearCaches has to be called again after that.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Used strongly by the class GlobalDB.
/// </summary>
public class PlayerStatisticsEvaluator : MonoBehaviour
{
    /// <summary>
	/// PARAMETERS
    /// </summary>
    private PlayerStatistics						playerStatistics;

    /// <summary>
	/// CACHE
    /// </summary>
    private static int								hashCounterThemes=1;
    /// <summary>
    /// The counters are static; ClearCaches restarts them, so ids stay within their bits of the
    /// cache key.
    /// </summary>
    private static int								hashCounterLayouts=1;
	/// <summary>
	/// Name-to-id maps filled by ClearCaches; ids start at 1 so that 0 can mean a name not seen at
	/// the last clear.
	/// </summary>
	private Dictionary<string, int>					layoutsHashIdentifiers = new Dictionary<string, int>();
    private Dictionary<string, int>					themeHashIdentifiers = new Dictionary<string, int>();
	/// <summary>
	/// Result caches keyed by ComputeEvaluatorHash; each query method owns its own dictionary, so
	/// equal keys in two caches never clash.
	/// </summary>
	private Dictionary<int, int>					cacheLayoutBestScore = new Dictionary<int, int>();
	private Dictionary<int, int>					cacheLayoutBestTime = new Dictionary<int, int>();
    private Dictionary<int, int>                    cacheThemeBestScore = new Dictionary<int, int>();
    private Dictionary<int, int>                    cacheThemeMedals = new Dictionary<int, int>();

	#region Unity
    private void Awake()
    {
		// Keeps this component, and so its caches, alive across scene loads.
		DontDestroyOnLoad(this);
    }
    
    private void Start()
    {
    }
	#endregion

    #region Functions
    public bool IsReady()
    {
        // True once Initialize has received a non-null statistics object.
        return (playerStatistics != null);
    }

    public void Initialize(PlayerStatistics p_ps)
    {
        playerStatistics = p_ps;
        // Resets ids and caches for the new entries before any query runs.
        ClearCaches();
    }

    public void ClearCaches()
    {
        layoutsHashIdentifiers.Clear();
        themeHashIdentifiers.Clear();
        cacheLayoutBestScore.Clear();
        cacheLayoutBestTime.Clear();
        cacheThemeBestScore.Clear();
        cacheThemeMedals.Clear();
        PlayerStatisticsEvaluator.hashCounterThemes = 1;
        PlayerStatisticsEvaluator.hashCounterLayouts = 1;

        // Initialize
        if (playerStatistics != null && playerStatistics.statistics != null) {
            // Ids follow first appearance: themes x, y, x in that order get x=1 and y=2, and null
            // names get none.
            foreach (StatisticEntry olderEntry in playerStatistics.statistics) {
                if (olderEntry.GetThemeName() != null && !themeHashIdentifiers.ContainsKey(olderEntry.GetThemeName())) {
                    themeHashIdentifiers.Add(olderEntry.GetThemeName(), PlayerStatisticsEvaluator.hashCounterThemes++);
                }
                if (olderEntry.GetLayoutName() != null && !layoutsHashIdentifiers.ContainsKey(olderEntry.GetLayoutName())) {
                    layoutsHashIdentifiers.Add(olderEntry.GetLayoutName(), PlayerStatisticsEvaluator.hashCounterLayouts++);
                }
            }
        }
    }

	private int GetLayoutHashIdentifier(string p_layoutName)
	{
	    int returnValue=0;
        // On a miss TryGetValue leaves 0, the id shared by every layout name not seen at the last
        // ClearCaches.
        layoutsHashIdentifiers.TryGetValue(p_layoutName, out returnValue);
	    return returnValue;
	}

    private int GetThemeHashIdentifier(string p_themeName)
    {
	    int returnValue=0;
        // Unknown theme names get 0; a null name makes the dictionary throw, so callers must pass
        // a theme.
        themeHashIdentifiers.TryGetValue(p_themeName, out returnValue);
	    return returnValue;
	}

    /// <summary>
    /// Packs the query into one int: mode in bits 0-1, state from bit 3, difficulty from bit 6,
    /// theme id from bit 9 and layout id from bit 19. For example mode 1, state 2, difficulty 0,
    /// theme id 3 and layout id 5 give 1 + 16 + 0 + 1536 + 2621440 = 2622993.
    /// </summary>
    private int ComputeEvaluatorHash(string p_themeName, string p_layoutName, StatisticEntry.Mode p_mode, StatisticEntry.State p_state, StatisticEntry.Difficulty p_difficulty)
    {
        int returnValue = 0;
        returnValue |= (int)p_mode;                                 // 2 bits; 2**2
        returnValue |= ((int)p_state) << 3;                         // 3 bits; 2**3
        returnValue |= ((int)p_difficulty) << 6;                    // 3 bits; 2**3
	    returnValue |= this.GetThemeHashIdentifier(p_themeName) << 9;				// 10 bits; 1023
        // A null layout leaves the upper bits 0, which is how the theme-wide queries build their
        // keys.
        if(p_layoutName != null)
	    {
	        returnValue |= this.GetLayoutHashIdentifier(p_layoutName) << 19;		    // 13 bits; 8191
	    }
	    return returnValue;
	}

	/// <summary>
	/// Returns -1 if no value exist for the given theme.
	/// </summary>
	public int GetThemeBestScore(string p_themeName, StatisticEntry.Mode p_mode, StatisticEntry.State p_state, StatisticEntry.Difficulty p_difficulty)
	{
	    // The cache lookup resets this to 0 on a miss, so the scan starts from 0 and scores not
	    // above 0 leave it there.
	    int returnValue=0;

        int themeEvaluator = ComputeEvaluatorHash(p_themeName, null, p_mode, p_state, p_difficulty);
	    if(!this.cacheThemeBestScore.TryGetValue(themeEvaluator, out returnValue))
	    {
            // Matches on exact theme, difficulty, state and mode; layout is ignored, so all
            // layouts of the theme compete. Example: matching scores 120 and 340 give 340.
            var sortedWin = from entry in playerStatistics.statistics
                            where entry.GetThemeName() == p_themeName && entry.GetDifficulty() == p_difficulty && entry.GetState() == p_state && entry.GetMode() == p_mode
                            select entry;

            if(sortedWin.Count() > 0)
            {
                foreach(StatisticEntry entryWin in sortedWin)
                {
                    if(entryWin.GetScore() > returnValue)
                    {
                        returnValue = entryWin.GetScore();
                    }
                }
            }
            else
            {
                // No match is cached as -1 too, so later calls skip the scan until ClearCaches.
                returnValue = -1;
            }

	        this.cacheThemeBestScore.Add(themeEvaluator, returnValue);
	    }
	    return returnValue;
	}

	/// <summary>
	/// Returns -1 if no value exist for the given layout.
	/// </summary>
	public int GetLayoutBestScore(string p_themeName, string p_layoutName, StatisticEntry.Mode p_mode, StatisticEntry.State p_state, StatisticEntry.Difficulty p_difficulty)
	{
	    int returnValue=0;

	    int layoutEvaluator = ComputeEvaluatorHash(p_themeName, p_layoutName, p_mode, p_state, p_difficulty);
	    // Same key scheme as the theme query but including the layout id; the result goes in its
	    // own cache.
	    if(!this.cacheLayoutBestScore.TryGetValue(layoutEvaluator, out returnValue))
	    {
            var sortedWin = from entry in playerStatistics.statistics
                            where entry.GetThemeName() == p_themeName && entry.GetLayoutName() == p_layoutName && entry.GetDifficulty() == p_difficulty && entry.GetState() == p_state && entry.GetMode() == p_mode
                            select entry;
            
            if(sortedWin.Count() > 0)
            {
                foreach(StatisticEntry entryWin in sortedWin)
                {
                    if(entryWin.GetScore() > returnValue)
                    {
                        returnValue = entryWin.GetScore();
                    }
                }
            }
            else
            {
                returnValue = -1;
            }
            
            this.cacheLayoutBestScore.Add(layoutEvaluator, returnValue);
	    }
	    return returnValue;
	}	

	/// <summary>
	/// Returns -1 if no value exist for the given layout.
	/// </summary>
	public int GetLayoutBestTime(string p_themeName, string p_layoutName, StatisticEntry.Mode p_mode, StatisticEntry.State p_state, StatisticEntry.Difficulty p_difficulty)
	{
	    int returnValue=0;

		int layoutEvaluator = ComputeEvaluatorHash(p_themeName, p_layoutName, p_mode, p_state, p_difficulty);
		if(!this.cacheLayoutBestTime.TryGetValue(layoutEvaluator, out returnValue))
		{
            var sortedWin = from entry in playerStatistics.statistics
                            where entry.GetThemeName() == p_themeName && entry.GetLayoutName() == p_layoutName && entry.GetDifficulty() == p_difficulty && entry.GetState() == p_state && entry.GetMode() == p_mode
                            select entry;
            
            if(sortedWin.Count() > 0)
            {
                // Starts from a ceiling instead of 0 so any matching time can lower it; matching
                // times 210 and 95 give 95, and times of 99999 or more leave 99999.
                returnValue = 99999;
                foreach(StatisticEntry entryWin in sortedWin)
                {
                    if(entryWin.GetTime() < returnValue)
                    {
                        returnValue = entryWin.GetTime();
                    }
                }
            }
            else
            {
                returnValue = -1;
            }

	        this.cacheLayoutBestTime.Add(layoutEvaluator, returnValue);
	    }
	    return returnValue;
	}	

    /// <summary>
    /// Builds the theme name followed, for each layout with matching entries, by layout name,
    /// layout description CRC, best score and best time, every field ended by
    /// INNER_STRING_SEPARATOR. Layouts come in first-appearance order of their names.
    /// </summary>
    private string SynthetizeTheResultsForTheme(string p_themeName, StatisticEntry.Mode p_mode, StatisticEntry.State p_state, StatisticEntry.Difficulty p_difficulty)
    {
	    StringBuilder buffer = new StringBuilder();
        buffer.Append(p_themeName);
        buffer.Append(GlobalUtils.INNER_STRING_SEPARATOR);

        // 1) Sort the good play
        var sortedWin = from entry in playerStatistics.statistics
                        where entry.GetThemeName() == p_themeName && entry.GetDifficulty() == p_difficulty && entry.GetState() == p_state && entry.GetMode() == p_mode
                        select entry;

        // 2) Group by the layout name
        var groupsOfWin = from entry in sortedWin group entry by entry.GetLayoutName();

        // 3) For each layout, keep the best score and the best time, written only when both come from the same layout description
        foreach(var groupOfWin in groupsOfWin)
        {
            int bestScore = 0;
            int bestTime = 9999999;
            foreach(StatisticEntry entryWin in groupOfWin)
            {
                if(entryWin.GetScore() > bestScore)
                {
                    bestScore = entryWin.GetScore();
                }
                if(entryWin.GetTime() < bestTime)
                {
                    bestTime = entryWin.GetTime();
                }
            }

            // On ties First takes the earliest entry in list order. Example: entries (score 500,
            // time 80, CRC A) and (score 300, time 60, CRC B) give CRCs A and B, so that layout is
            // left out of the output.
            int bestScoreCRC = groupOfWin.Where(x => x.GetScore()==bestScore).First().GetLayoutDescriptionCRC();
            int bestTimeCRC = groupOfWin.Where(x => x.GetTime()==bestTime).First().GetLayoutDescriptionCRC();
            if (bestScoreCRC == bestTimeCRC)
            {
                buffer.Append(groupOfWin.Key);
                buffer.Append(GlobalUtils.INNER_STRING_SEPARATOR);
                buffer.Append(bestScoreCRC);
                buffer.Append(GlobalUtils.INNER_STRING_SEPARATOR);
                buffer.Append(bestScore);
                buffer.Append(GlobalUtils.INNER_STRING_SEPARATOR);
                buffer.Append(bestTime);
                buffer.Append(GlobalUtils.INNER_STRING_SEPARATOR);
            }
        }
        return buffer.ToString();
    }

    /// <summary>
    /// Can be used to determine medals banners.
    /// Returns 0 if the given p_themeName can't be found.
    /// </summary>
    public int GetCountOfLayoutsDoneForMedals(string p_themeName, StatisticEntry.Difficulty p_difficulty)
    {
        int returnValue = 0;
        
        // The key uses single-player, won and no layout, the same key GetThemeBestScore builds for
        // those values; the separate cacheThemeMedals keeps them apart.
        int layoutEvaluator = ComputeEvaluatorHash(p_themeName, null, StatisticEntry.Mode.MODE_SINGLE_PLAYER, StatisticEntry.State.STATE_WON, p_difficulty);
        // Without statistics nothing is cached and 0 is returned, so the count is computed once
        // statistics exist.
        if (!this.cacheThemeMedals.TryGetValue(layoutEvaluator, out returnValue) && playerStatistics != null && playerStatistics.statistics != null)
        {
            var sortedWin = from entry in playerStatistics.statistics
                            where entry.GetThemeName() == p_themeName && entry.GetDifficulty() == p_difficulty && entry.GetState() == StatisticEntry.State.STATE_WON && entry.GetMode() == StatisticEntry.Mode.MODE_SINGLE_PLAYER
                            select entry;
            
            // Counts distinct layout names: wins on a, a and b give 2.
            var groupsOfWin = from entry in sortedWin group entry by entry.GetLayoutName();
            returnValue = groupsOfWin.Count();

            this.cacheThemeMedals.Add(layoutEvaluator, returnValue);
        }
        return returnValue;
    }

	/// <summary>
	/// Sums time over every entry whatever its theme, mode or state, recomputed on each call
	/// without caching.
	/// </summary>
	public int GetTotalPlayingTime()
	{
		int returnValue = 0;
        if (playerStatistics != null && playerStatistics.statistics != null) {
            foreach (StatisticEntry olderEntry in playerStatistics.statistics) {
                returnValue += olderEntry.GetTime();
            }
		}
		return returnValue;
	}
	#endregion
}
