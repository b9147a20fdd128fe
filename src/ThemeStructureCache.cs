/*
 * Loading starts in the constructor, which posts a download request for the theme's asset bundle
 * along with the structure's file list; the dispatcher then calls OnBundleLoaded or
 * OnBundleFailed. OnBundleLoaded sorts each file by extension into a texture, sound or object map
 * under the structure's identifier, builds the ordered layout list, asks for the bundle data to be
 * unloaded and posts MessageThemeLoaded. The getters read those maps and return null for unknown
 * identifiers. Int and float values come straight from the structure.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads every file of a theme from the theme's bundle (asked to GlobalFilesBehaviour) and keeps
/// them for ThemeManager; tells the game with MessageThemeLoaded.
/// </summary>
public class ThemeStructureCache
{
	public string themeIdentifier { get; private set; }
	public bool isLoaded { get; private set; }

	private ThemeStructure structure;
	private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
	private Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
	private Dictionary<string, Object> objects = new Dictionary<string, Object>();
	private List<Pair<string, string>> layouts = new List<Pair<string, string>>();

	public ThemeStructureCache(ThemeStructure p_structure, string p_themeIdentifier)
	{
		themeIdentifier = p_themeIdentifier;
		structure = p_structure;
		// With no structure or no bundle path, failure is reported at once, isLoaded stays false
		// and no download is posted.
		if (structure == null || structure.GetAssetBundle() == null)
		{
			Debug.LogError("ThemeStructureCache: no valid structure for theme " + p_themeIdentifier);
			MessageDispatcher.Instance.postMessage(MessageThemeLoaded.Create(false));
			return;
		}
		List<string> l_files = new List<string>(structure.GetFilesDictionary().Values);
		WWWIP l_www = new WWWIP(WWWIP.Type.TypeThemeAssetBundle, structure.GetAssetBundle(), p_themeIdentifier);
		MessageDispatcher.Instance.postMessage(MessageDownloadAssetBundle.Create(l_www, OnBundleLoaded, OnBundleFailed, l_files));
	}

	// reads every file of the structure from the bundle
	private void OnBundleLoaded(WWWIP p_www)
	{
		// The bundle may sit on the WWWIP itself or only on its WWW; with neither, the loop breaks
		// before loading anything and the theme counts as failed.
		AssetBundle l_bundle = p_www.assetBundle != null ? p_www.assetBundle : (p_www.www != null ? p_www.www.assetBundle : null);
		bool l_isOk = l_bundle != null;
		foreach (KeyValuePair<string, string> l_file in structure.GetFilesDictionary())
		{
			if (!l_isOk)
			{
				break;
			}
			string l_path = l_file.Value;
			string l_ext = System.IO.Path.GetExtension(l_path).ToLowerInvariant();
			Object l_asset;
			if (l_ext == ".png" || l_ext == ".jpg")
			{
				l_asset = l_bundle.LoadAsset(l_path, typeof(Texture2D));
				textures[l_file.Key] = l_asset as Texture;
			}
			else if (GlobalUtils.isAudioFile(l_path))
			{
				l_asset = l_bundle.LoadAsset(l_path, typeof(AudioClip));
				sounds[l_file.Key] = l_asset as AudioClip;
			}
			else
			{
				// Only ".txt" files are asked for as TextAsset, which is how the layout pass below
				// reads them; other files load with no type given.
				l_asset = l_ext == ".txt" ? l_bundle.LoadAsset(l_path, typeof(TextAsset)) : l_bundle.LoadAsset(l_path);
				objects[l_file.Key] = l_asset;
			}
			// A missing asset is still stored as null, ends the loop at the next file and skips
			// the layout pass, so the maps may hold only part of the theme.
			l_isOk = l_asset != null;
			if (!l_isOk)
			{
				Debug.LogError("ThemeStructureCache: " + l_path + " is missing from the bundle of " + themeIdentifier);
			}
		}

		// layouts in order, named after their file
		for (int l_index = 1; l_isOk && structure.GetFilesDictionary().ContainsKey(ThemeStructure.LAYOUT_IDENTIFIER_PREFIX + l_index); l_index++)
		{
			// Keys run from prefix+1 upward and stop at the first gap: with layout keys 1, 2 and
			// 4, only two layouts are read.
			string l_key = ThemeStructure.LAYOUT_IDENTIFIER_PREFIX + l_index;
			string l_name = System.IO.Path.GetFileNameWithoutExtension(structure.GetFilesDictionary()[l_key]);
			// A file "layout_dragon.txt" gives the name "dragon"; other files keep their whole
			// base name.
			if (l_name.StartsWith("layout_"))
			{
				l_name = l_name.Substring("layout_".Length);
			}
			layouts.Add(new Pair<string, string>(l_name, ((TextAsset)objects[l_key]).text));
		}

		// the assets are out, the bundle data can go
		MessageDispatcher.Instance.postMessage(MessageUnloadAssetBundles.Create());
		isLoaded = l_isOk;
		MessageDispatcher.Instance.postMessage(MessageThemeLoaded.Create(l_isOk));
		if (l_isOk)
		{
			MessageDispatcher.Instance.postMessage(MessageUpdateObjectsUsingTheme.Create());
		}
	}

	private void OnBundleFailed(WWWIP p_www)
	{
		// The maps stay empty and isLoaded stays false.
		Debug.LogError("ThemeStructureCache: failed to load the bundle of theme " + themeIdentifier);
		MessageDispatcher.Instance.postMessage(MessageThemeLoaded.Create(false));
	}

	public Texture GetTexture(string p_identifier)
	{
		Texture l_result = null;
		textures.TryGetValue(p_identifier, out l_result);
		return l_result;
	}

	public Object GetObject(string p_identifier)
	{
		Object l_result = null;
		objects.TryGetValue(p_identifier, out l_result);
		return l_result;
	}

	public AudioClip GetMusic(string p_identifier)
	{
		AudioClip l_result = null;
		sounds.TryGetValue(p_identifier, out l_result);
		return l_result;
	}

	public AudioClip GetFx(string p_identifier)
	{
		// Effects and music share one map, so both getters find any audio file.
		return GetMusic(p_identifier);
	}

	/// <summary>
	/// (name, description text) of LAYOUT_1, LAYOUT_2, ... in order; empty until loaded.
	/// </summary>
	public List<Pair<string, string>> GetLayouts()
	{
		return layouts;
	}

	public bool GetIntValue(string p_identifier, out int p_value)
	{
		p_value = 0;
		// p_value stays 0 when there is no structure or the identifier is absent.
		return structure != null && structure.GetIntValuesDictionary().TryGetValue(p_identifier, out p_value);
	}

	public bool GetFloatValue(string p_identifier, out float p_value)
	{
		p_value = 0f;
		return structure != null && structure.GetFloatValuesDictionary().TryGetValue(p_identifier, out p_value);
	}

	public void FreeMemory()
	{
		// The structure is kept, so the int and float values still answer, and isLoaded keeps its
		// value.
		textures.Clear();
		sounds.Clear();
		objects.Clear();
		layouts.Clear();
	}
}
