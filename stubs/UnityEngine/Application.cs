// Stands in for the engine's UnityEngine.Application.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>Platform, data folder (PERSISTENT_DATA_PATH or ~/.local/share/tilegame), OpenURL, Quit.</summary>
	public static class Application
	{
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		/// <summary>Read at each access, so tests may change the variable; the folder is created.</summary>
		public static string persistentDataPath
		{
			get
			{
				string l_path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(l_path))
				{
					l_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "tilegame");
				}
				Directory.CreateDirectory(l_path);
				return l_path;
			}
		}

		public static void OpenURL(string p_url)
		{
			Console.Out.WriteLine("OpenURL: " + p_url);
		}
	}
}
