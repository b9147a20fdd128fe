using System;
using System.Globalization;

/// <summary>
/// One layout's server answer: the player's best score and time, the world best of each and the
/// player's rank by each (-1 when missing).
/// </summary>
public class ServerResultBestAndRankForScoreAndTimeForLayout
{
	public string answerLayout;
	public int playerScore = -1;
	public int bestScore = -1;
	public int rankScore = -1;
	public int playerTime = -1;
	public int bestTime = -1;
	public int rankTime = -1;

	/// <summary>
	/// Reads an answer line "layout;playerScore;bestScore;rankScore;playerTime;bestTime;rankTime";
	/// throws when the line is not of that form.
	/// </summary>
	public static ServerResultBestAndRankForScoreAndTimeForLayout CreateFromString(string p_line)
	{
		string[] l_values = p_line.Split(WebServerStatsUsingPlayer.VALUE_SEPARATOR);
		if (l_values.Length != 7)
		{
			throw new FormatException("Bad layout answer: " + p_line);
		}
		ServerResultBestAndRankForScoreAndTimeForLayout l_result = new ServerResultBestAndRankForScoreAndTimeForLayout();
		l_result.answerLayout = l_values[0];
		l_result.playerScore = int.Parse(l_values[1], CultureInfo.InvariantCulture);
		l_result.bestScore = int.Parse(l_values[2], CultureInfo.InvariantCulture);
		l_result.rankScore = int.Parse(l_values[3], CultureInfo.InvariantCulture);
		l_result.playerTime = int.Parse(l_values[4], CultureInfo.InvariantCulture);
		l_result.bestTime = int.Parse(l_values[5], CultureInfo.InvariantCulture);
		l_result.rankTime = int.Parse(l_values[6], CultureInfo.InvariantCulture);
		return l_result;
	}
}
