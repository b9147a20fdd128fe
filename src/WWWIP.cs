using UnityEngine;

/// <summary>
/// One file to load ("WWW in progress"): what it is, where it may be found, and the WWW loading it
/// from the place being tried.
/// </summary>
public class WWWIP
{
	public enum Type
	{
		TypeDummy,
		TypeWebFile,
		TypeLocalMachineAbsolutePath,
		TypeThemeDescriptionFile,
		TypeThemeAssetBundle
	}

	/// <summary>
	/// Places where a file may be found.
	/// </summary>
	public enum Location
	{
		SomewhereInThemeFolder,				// theme folder, platform folder
		SomewhereInThemeFolderBis,			// theme folder, no platform folder
		First,								// the path as given (url or file)
		DownloadedFromWebInThemeFolder,		// the theme's web address, from its ThemeStructure
		SomewhereOnHardDrive				// the path as given, a file on this machine
	}

	public Type type { get; private set; }
	public string InitialResourcePath { get; private set; }
	public string AjustedResourcePath { get; private set; }
	private string themeName;
	/// <summary>
	/// Url of the last WWW made by createWWWToLocalFile.
	/// </summary>
	public string finalResourcePath { get; private set; }
	public WWW www { get; private set; }
	public AssetBundle assetBundle { get; set; }
	public bool abortFileTransfert = false;

	public WWWIP(Type p_type, string p_resourcePath, string p_themeName)
	{
		type = p_type;
		InitialResourcePath = p_resourcePath;
		AjustedResourcePath = (p_type == Type.TypeWebFile) ? p_resourcePath : ReplaceSlashsWithBackslashsIfNeeded(p_resourcePath);
		themeName = p_themeName;
	}

	/// <summary>
	/// Starts the WWW loading the file from p_location and keeps it in www; null (and www null)
	/// when the file is not at that place.
	/// </summary>
	public WWW createWWWToLocalFile(Location p_location)
	{
		freeWWWMemory();
		string l_url = null;
		switch (p_location)
		{
			case Location.SomewhereInThemeFolder:
				l_url = GetLocalUrl(GetThemeFolder(true));
				break;
			case Location.SomewhereInThemeFolderBis:
				l_url = GetLocalUrl(GetThemeFolder(false));
				break;
			case Location.First:
				l_url = IsWebUrl(AjustedResourcePath) ? AjustedResourcePath : GetLocalUrl(AjustedResourcePath);
				break;
			case Location.DownloadedFromWebInThemeFolder:
				l_url = GetThemeWebUrl();
				break;
			case Location.SomewhereOnHardDrive:
				l_url = GetLocalUrl(AjustedResourcePath);
				break;
		}
		if (l_url != null)
		{
			finalResourcePath = l_url;
			www = new WWW(l_url);
		}
		return www;
	}

	public void ForceNullWWW()
	{
		www = null;
	}

	/// <summary>
	/// Drops the WWW and the bundle reference (the bundle itself stays with GlobalFilesBehaviour).
	/// </summary>
	public void freeWWWMemory()
	{
		if (www != null)
		{
			www.Dispose();
			www = null;
		}
		assetBundle = null;
	}

	/// <summary>
	/// On a platform whose folder separator is a backslash, turns the slashes after any "file://"
	/// into backslashes; elsewhere returns the path unchanged.
	/// </summary>
	public static string ReplaceSlashsWithBackslashsIfNeeded(string p_path)
	{
		if (p_path == null || System.IO.Path.DirectorySeparatorChar != '\\')
		{
			return p_path;
		}
		int l_start = p_path.StartsWith("file://") ? "file://".Length : 0;
		return p_path.Substring(0, l_start) + p_path.Substring(l_start).Replace('/', '\\');
	}

	// file path of the resource in the theme folder, with or without the platform folder
	private string GetThemeFolder(bool p_withPlatform)
	{
		if (string.IsNullOrEmpty(themeName) || IsWebUrl(AjustedResourcePath))
		{
			return null;
		}
		string l_folder = GlobalUtils.GetPersistentFullPathForTheme(themeName) + "/";
		if (p_withPlatform)
		{
			l_folder += GlobalUtils.GetPlatformSubPathForThemes() + "/";
		}
		return ReplaceSlashsWithBackslashsIfNeeded(l_folder + AjustedResourcePath);
	}

	// file:// url of an existing file (plain path or file:// url), else null
	private static string GetLocalUrl(string p_path)
	{
		if (string.IsNullOrEmpty(p_path) || IsWebUrl(p_path) || !FilesUtils.IsFileExists(p_path))
		{
			return null;
		}
		return p_path.StartsWith("file://") ? p_path : ReplaceSlashsWithBackslashsIfNeeded("file://" + p_path);
	}

	// the theme's remote address of this resource, as DialogChangeTheme builds it
	private string GetThemeWebUrl()
	{
		if (string.IsNullOrEmpty(themeName) || (type != Type.TypeThemeAssetBundle && type != Type.TypeThemeDescriptionFile))
		{
			return null;
		}
		ThemeStructure l_structure = new ThemeStructure(themeName);
		if (l_structure.GetHttpFilesRoot() == null)
		{
			return null;
		}
		string l_root = l_structure.GetHttpFilesRoot().Replace("/mahjong2/themes/", "/mahjong2/themes/" + GlobalUtils.UNITY_VERSION_FOR_BUNDLES + "/");
		return l_root + GlobalUtils.GetPlatformSubPathForThemes() + "/" + InitialResourcePath;
	}

	private static bool IsWebUrl(string p_path)
	{
		return p_path != null && (p_path.StartsWith("http://") || p_path.StartsWith("https://"));
	}
}
