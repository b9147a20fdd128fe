using System;
using System.Globalization;

/// <summary>
/// One theme's server answer: the player's best score, the player's world rank by it and the world
/// best score (-1 when missing).
/// </summary>
public class ServerResultBestAndScoreAndRankForTheme
{
	public string answerTheme;
	public int playerScore = -1;
	public int rankScore = -1;
	public int bestScore = -1;

	/// <summary>
	/// Reads an answer line "theme;playerScore;rankScore;bestScore"; throws when the line is not of
	/// that form.
	/// </summary>
	public static ServerResultBestAndScoreAndRankForTheme CreateFromString(string p_line)
	{
		string[] l_values = p_line.Split(WebServerStatsUsingPlayer.VALUE_SEPARATOR);
		if (l_values.Length != 4)
		{
			throw new FormatException("Bad theme answer: " + p_line);
		}
		ServerResultBestAndScoreAndRankForTheme l_result = new ServerResultBestAndScoreAndRankForTheme();
		l_result.answerTheme = l_values[0];
		l_result.playerScore = int.Parse(l_values[1], CultureInfo.InvariantCulture);
		l_result.rankScore = int.Parse(l_values[2], CultureInfo.InvariantCulture);
		l_result.bestScore = int.Parse(l_values[3], CultureInfo.InvariantCulture);
		return l_result;
	}
}
