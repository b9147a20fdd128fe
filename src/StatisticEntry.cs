using System;
using System.Globalization;

/// <summary>
/// One game played: theme, layout (name and description CRC), date, difficulty, mode, state, time
/// in seconds, score and deal seed. Text form, one line:
/// 'THEME date,difficulty,mode,layout,score,random,time,state,crc' (enums as numbers).
/// </summary>
public class StatisticEntry
{
	public enum Mode
	{
		MODE_SINGLE_PLAYER = 0,
		MODE_MULTI_PLAYER = 1
	}

	public enum State
	{
		STATE_WON = 0,
		STATE_LOST = 1,
		STATE_DRAW = 2
	}

	public enum Difficulty
	{
		DIFFICULTY_NOVICE = 0,
		DIFFICULTY_NORMAL = 1,
		DIFFICULTY_EXPERT = 2
	}

	private Mode mode = Mode.MODE_SINGLE_PLAYER;
	private Difficulty difficulty = Difficulty.DIFFICULTY_NORMAL;
	private State state = State.STATE_WON;
	private string themeName;
	private string layoutName;
	private int layoutDescriptionCRC;
	private int date;
	private int time;
	private int score;
	private int random;

	public Mode GetMode() { return mode; }
	public void SetMode(Mode p_mode) { mode = p_mode; }

	public Difficulty GetDifficulty() { return difficulty; }
	public void SetDifficulty(Difficulty p_difficulty) { difficulty = p_difficulty; }

	public State GetState() { return state; }
	public void SetState(State p_state) { state = p_state; }

	public string GetThemeName() { return themeName; }
	public void SetThemeName(string p_themeName) { themeName = p_themeName; }

	public string GetLayoutName() { return layoutName; }
	public void SetLayoutName(string p_layoutName) { layoutName = p_layoutName; }

	public int GetLayoutDescriptionCRC() { return layoutDescriptionCRC; }
	public void SetLayoutDescriptionCRC(int p_crc) { layoutDescriptionCRC = p_crc; }

	/// <summary>
	/// yyyyMMdd as a number, e.g. 20120103.
	/// </summary>
	public int GetDate() { return date; }
	public void SetDate(int p_date) { date = p_date; }

	/// <summary>
	/// Seconds played.
	/// </summary>
	public int GetTime() { return time; }
	public void SetTime(int p_time) { time = p_time; }

	public int GetScore() { return score; }
	public void SetScore(int p_score) { score = p_score; }

	/// <summary>
	/// Seed of the deal.
	/// </summary>
	public int GetRandom() { return random; }
	public void SetRandom(int p_random) { random = p_random; }

	/// <summary>
	/// 'THEME date,difficulty,mode,layout,score,random,time,state,crc'; a missing theme is written
	/// empty.
	/// </summary>
	public override string ToString()
	{
		return string.Format(CultureInfo.InvariantCulture, "{0} {1},{2},{3},{4},{5},{6},{7},{8},{9}",
			themeName ?? string.Empty, date, (int)difficulty, (int)mode, layoutName ?? string.Empty,
			score, random, time, (int)state, layoutDescriptionCRC);
	}

	/// <summary>
	/// Reads the form ToString writes (a trailing '\r' is ignored; the layout name may hold spaces).
	/// Returns null when the line does not have that form. An empty theme gives a null theme.
	/// </summary>
	public static StatisticEntry CreateFromString(string p_line)
	{
		if (p_line == null)
		{
			return null;
		}
		string l_line = p_line.TrimEnd('\r', '\n');
		int l_space = l_line.IndexOf(' ');
		if (l_space < 0)
		{
			return null;
		}
		string[] l_fields = l_line.Substring(l_space + 1).Split(',');
		if (l_fields.Length != 9)
		{
			return null;
		}
		int[] l_numbers = new int[9];
		for (int l_i = 0; l_i < 9; l_i++)
		{
			// field 3 is the layout name
			if (l_i != 3 && !int.TryParse(l_fields[l_i], NumberStyles.Integer, CultureInfo.InvariantCulture, out l_numbers[l_i]))
			{
				return null;
			}
		}
		StatisticEntry l_entry = new StatisticEntry();
		l_entry.SetThemeName(l_space > 0 ? l_line.Substring(0, l_space) : null);
		l_entry.SetDate(l_numbers[0]);
		l_entry.SetDifficulty((Difficulty)l_numbers[1]);
		l_entry.SetMode((Mode)l_numbers[2]);
		l_entry.SetLayoutName(l_fields[3]);
		l_entry.SetScore(l_numbers[4]);
		l_entry.SetRandom(l_numbers[5]);
		l_entry.SetTime(l_numbers[6]);
		l_entry.SetState((State)l_numbers[7]);
		l_entry.SetLayoutDescriptionCRC(l_numbers[8]);
		return l_entry;
	}
}
