// Stands in for the engine's UnityEngine.Debug (log to standard output/error).
using System;

namespace UnityEngine
{
	/// <summary>Log lines: Log to stdout, LogWarning/LogError/LogException to stderr.</summary>
	public static class Debug
	{
		public static void Log(object p_message)
		{
			Console.Out.WriteLine(p_message);
		}

		public static void LogWarning(object p_message)
		{
			Console.Error.WriteLine("Warning: " + p_message);
		}

		public static void LogError(object p_message)
		{
			Console.Error.WriteLine("Error: " + p_message);
		}

		public static void LogException(Exception p_exception)
		{
			Console.Error.WriteLine("Exception: " + p_exception);
		}
	}
}
