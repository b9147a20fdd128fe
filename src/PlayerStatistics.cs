using UnityEngine;
using System.Collections.Generic;

public class PlayerStatistics
{
	public PlayerStatistics()
	{
		statistics = new List<StatisticEntry>();
	}

	public List<StatisticEntry> statistics
	{
		get; private set;
	}

	public void AddEntry(StatisticEntry p_se)
	{
		statistics.Add(p_se);
	}

	/// <summary>
	/// Adds three fixed sample entries, one won, one lost and one drawn. The layout names end with
	/// p_index so repeated calls stay distinct.
	/// </summary>
	public void InitializeAsDummyForTests(int p_index)
	{
		{
			StatisticEntry se = new StatisticEntry();
			se.SetDate(20120103);
			se.SetDifficulty(StatisticEntry.Difficulty.DIFFICULTY_NOVICE);
			se.SetLayoutName("myasslevel"+p_index);
			se.SetMode(StatisticEntry.Mode.MODE_SINGLE_PLAYER);
			se.SetRandom(1234);
			se.SetScore(978349789);
			se.SetTime(103);
			se.SetState(StatisticEntry.State.STATE_WON);
			statistics.Add(se);
		}
		{
			StatisticEntry se = new StatisticEntry();
			se.SetDate(20111203);
			se.SetDifficulty(StatisticEntry.Difficulty.DIFFICULTY_NOVICE);
			se.SetLayoutName("test "+p_index);
			se.SetMode(StatisticEntry.Mode.MODE_SINGLE_PLAYER);
			se.SetRandom(134);
			se.SetScore(0);
			se.SetTime(0);
			se.SetState(StatisticEntry.State.STATE_LOST);
			statistics.Add(se);
		}
		{
			StatisticEntry se = new StatisticEntry();
			se.SetDate(20130109);
			se.SetDifficulty(StatisticEntry.Difficulty.DIFFICULTY_NOVICE);
			se.SetLayoutName("mymulty"+p_index);
			se.SetMode(StatisticEntry.Mode.MODE_MULTI_PLAYER);
			se.SetRandom(1234);
			se.SetScore(3215);
			se.SetTime(1);
			se.SetState(StatisticEntry.State.STATE_DRAW);
			statistics.Add(se);
		}
	}

	/// <summary>
	/// Takes as a input a string of the format 'LIFES 20111223,0,0,mygrid.txt,100,0123456789,0,1,1\r\nGREAT 20120610,6,1,4325.txt,100,2344,0,0,0\r\n'.
	/// Returns true if the given string is well structured, is compatible with the parser and if the parsing has been successful, false otherwise.
	/// Each line parsed before a failing one is kept in the player's statistics.
	/// </summary>
	public bool CreateFromFileContent(string p_fileContent)
	{
		bool returnValue = true;

		// Trailing line separators are dropped first, so they yield no empty last element.
		string[] splittedFileContent = p_fileContent.TrimEnd(GlobalUtils.LINE_SEPARATOR_ARRAY).Split(GlobalUtils.LINE_SEPARATOR_ARRAY);
		if(splittedFileContent != null)
		{
			for(int i=0, length=splittedFileContent.Length; i<length; i++)
			{
				string currentLine = splittedFileContent[i];
				// Parsing stops at the first rejected line. Lines accepted before it stay in
				// statistics, so the result can be partial.
				if(!AddAStringEntry(currentLine))
				{
					returnValue = false;
					break;
				}
			}
		}
		else
		{
			returnValue = false;
		}
		return returnValue;
	}	

	public bool AddAStringEntry(string p_entry)
	{
		bool returnValue = false;
		
		// A null entry returns false and adds nothing.
		if(p_entry != null)
		{
			StatisticEntry se = StatisticEntry.CreateFromString(p_entry);
			if(se != null)
			{
				statistics.Add(se);
				returnValue = true;
			}
		}
		return returnValue;
	}

	/// <summary>
	/// Keeps list order, one string per entry.
	/// </summary>
	public string[] ConvertToStrings()
	{
		string[] returnValue = new string[statistics.Count];
		for(int i=0, count=statistics.Count; i<count; i++)
		{
			returnValue[i] = statistics[i].ToString();
		}
		return returnValue;
	}
}
