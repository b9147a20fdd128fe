using System.Collections.Generic;

/// <summary>
/// Rows read from a score server answer (one per layout or per theme).
/// </summary>
public class WebServerStatsReadTask<T>
{
	public List<T> dataRead = new List<T>();
}
