// Stands in for the engine's UnityEngine.PlayerPrefs (stored in persistentDataPath/prefs.txt).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>Key/value preferences, loaded from prefs.txt of the current data folder and written by Save.</summary>
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();
		private static string s_loadedFrom;

		private static string FilePath
		{
			// Prefs live in a prefs.txt file under persistentDataPath in this stub, whereas Unity
			// keeps them in a platform store such as the registry on Windows or a plist on macOS.
			get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); }
		}

		/// <summary>Reloads when the data folder changed since the last load (one "key\tvalue" line each, escaped).</summary>
		private static Dictionary<string, string> Values()
		{
			string l_file = FilePath;
			if (l_file != s_loadedFrom)
			{
				s_loadedFrom = l_file;
				s_values.Clear();
				if (File.Exists(l_file))
				{
					foreach (string l_line in File.ReadAllLines(l_file, Encoding.UTF8))
					{
						int l_tab = l_line.IndexOf('\t');
						if (l_tab > 0)
						{
							s_values[Unescape(l_line.Substring(0, l_tab))] = Unescape(l_line.Substring(l_tab + 1));
						}
					}
				}
			}
			return s_values;
		}

		private static string Escape(string p_text)
		{
			return p_text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string p_text)
		{
			StringBuilder l_sb = new StringBuilder();
			for (int l_i = 0; l_i < p_text.Length; l_i++)
			{
				char l_c = p_text[l_i];
				if (l_c == '\\' && l_i + 1 < p_text.Length)
				{
					char l_n = p_text[++l_i];
					l_c = l_n == 't' ? '\t' : l_n == 'n' ? '\n' : l_n == 'r' ? '\r' : l_n;
				}
				l_sb.Append(l_c);
			}
			return l_sb.ToString();
		}

		/// <summary>Forgets unsaved values; the next access reads the file again.</summary>
		internal static void Reload()
		{
			s_loadedFrom = null;
		}

		/// <summary>
		/// Only this call writes the file in this stub, unlike Unity, which also writes prefs when
		/// the application quits.
		/// </summary>
		public static void Save()
		{
			StringBuilder l_sb = new StringBuilder();
			foreach (KeyValuePair<string, string> l_pair in Values())
			{
				l_sb.Append(Escape(l_pair.Key)).Append('\t').Append(Escape(l_pair.Value)).Append('\n');
			}
			File.WriteAllText(FilePath, l_sb.ToString(), Encoding.UTF8);
		}

		public static bool HasKey(string p_key)
		{
			return Values().ContainsKey(p_key);
		}

		public static void DeleteKey(string p_key)
		{
			Values().Remove(p_key);
		}

		public static string GetString(string p_key, string p_default = "")
		{
			string l_value;
			return Values().TryGetValue(p_key, out l_value) ? l_value : p_default;
		}

		public static void SetString(string p_key, string p_value)
		{
			Values()[p_key] = p_value;
		}

		public static int GetInt(string p_key, int p_default = 0)
		{
			int l_value;
			return int.TryParse(GetString(p_key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out l_value) ? l_value : p_default;
		}

		public static void SetInt(string p_key, int p_value)
		{
			SetString(p_key, p_value.ToString(CultureInfo.InvariantCulture));
		}
	}
}
