// Stand-in for the UI kit's (NGUI) Localization: texts per language from Resources/Localization.txt.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads the CSV Resources/Localization.txt (header "KEY,Language1,Language2..."; values may be
/// quoted with "" and hold commas) and answers texts in the current language.
/// </summary>
public static class Localization
{
	private static string[] s_languages;
	private static Dictionary<string, string[]> s_texts;
	private static string s_language;

	public static string[] knownLanguages
	{
		get { Load(); return s_languages; }
	}

	/// <summary>Current language; setting a known one re-localizes every enabled UILocalize.</summary>
	public static string language
	{
		get { Load(); return s_language; }
		set
		{
			Load();
			if (value != s_language && System.Array.IndexOf(s_languages, value) >= 0)
			{
				s_language = value;
				PlayerPrefs.SetString("Language", value);
				foreach (UILocalize l_localize in UILocalize.s_enabled.ToArray())
				{
					if (l_localize != null)
					{
						l_localize.gameObject.SendMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}

	/// <summary>Text of p_key in the current language (else the first language); the key itself when missing.</summary>
	public static string Get(string p_key, bool p_warnIfMissing = true)
	{
		Load();
		string[] l_values;
		if (p_key != null && s_texts.TryGetValue(p_key, out l_values))
		{
			int l_index = System.Array.IndexOf(s_languages, s_language);
			if (l_index >= 0 && l_index < l_values.Length && l_values[l_index].Length > 0)
			{
				return l_values[l_index];
			}
			if (l_values.Length > 0 && l_values[0].Length > 0)
			{
				return l_values[0];
			}
		}
		if (p_warnIfMissing)
		{
			Debug.LogWarning("Localization key not found: '" + p_key + "'");
		}
		return p_key;
	}

	private static void Load()
	{
		if (s_texts != null)
		{
			return;
		}
		s_texts = new Dictionary<string, string[]>();
		s_languages = new string[0];
		TextAsset l_asset = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
		List<List<string>> l_rows = ParseCsv(l_asset != null ? l_asset.text.TrimStart('\uFEFF') : string.Empty);
		if (l_rows.Count > 0)
		{
			s_languages = l_rows[0].GetRange(1, l_rows[0].Count - 1).ToArray();
		}
		for (int l_i = 1; l_i < l_rows.Count; l_i++)
		{
			List<string> l_row = l_rows[l_i];
			if (l_row[0].Length > 0)
			{
				s_texts[l_row[0]] = l_row.GetRange(1, l_row.Count - 1).ToArray();
			}
		}
		string l_saved = PlayerPrefs.GetString("Language", "English");
		s_language = System.Array.IndexOf(s_languages, l_saved) >= 0 ? l_saved : (s_languages.Length > 0 ? s_languages[0] : l_saved);
	}

	/// <summary>Splits CSV text into rows of fields; quoted fields may hold commas, "" and line breaks.</summary>
	private static List<List<string>> ParseCsv(string p_text)
	{
		List<List<string>> l_rows = new List<List<string>>();
		List<string> l_row = new List<string>();
		StringBuilder l_field = new StringBuilder();
		bool l_quoted = false;
		for (int l_i = 0; l_i < p_text.Length; l_i++)
		{
			char l_c = p_text[l_i];
			if (l_quoted)
			{
				if (l_c != '"')
				{
					l_field.Append(l_c);
				}
				else if (l_i + 1 < p_text.Length && p_text[l_i + 1] == '"')
				{
					l_field.Append('"');
					l_i++;
				}
				else
				{
					l_quoted = false;
				}
			}
			else if (l_c == '"')
			{
				l_quoted = true;
			}
			else if (l_c == ',')
			{
				l_row.Add(l_field.ToString());
				l_field.Clear();
			}
			else if (l_c == '\n' || l_c == '\r')
			{
				if (l_row.Count > 0 || l_field.Length > 0)
				{
					l_row.Add(l_field.ToString());
					l_rows.Add(l_row);
				}
				l_row = new List<string>();
				l_field.Clear();
			}
			else
			{
				l_field.Append(l_c);
			}
		}
		if (l_row.Count > 0 || l_field.Length > 0)
		{
			l_row.Add(l_field.ToString());
			l_rows.Add(l_row);
		}
		return l_rows;
	}
}
