using System;
using System.Collections.Generic;

/// <summary>
/// Rows read from a score server answer (one per layout or per theme).
/// </summary>
public class WebServerStatsReadTask<T>
{
	public List<T> dataRead = new List<T>();

	/// <summary>
	/// One result per answer row; throws when a row is unreadable.
	/// </summary>
	public static WebServerStatsReadTask<T> CreateFromRows(string[] p_rows, Func<string, T> p_createFromString)
	{
		WebServerStatsReadTask<T> l_task = new WebServerStatsReadTask<T>();
		foreach (string l_row in p_rows)
		{
			l_task.dataRead.Add(p_createFromString(l_row));
		}
		return l_task;
	}
}
