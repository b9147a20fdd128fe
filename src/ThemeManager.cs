/*
 * Holds the game's theme state: a fixed list of six theme names, the on-disk folders of those
 * themes that can be deleted, and a ThemeStructureCache for the loaded theme, through which
 * textures, audio, layouts and numeric values are looked up. loadAvailableThemes rebuilds the
 * lists and then calls synchronizeThemeLists. That method posts an update message and, until
 * SetIsFirstLoadingDone is called, loads the theme stored in UserPreferences, falling back to the
 * first listed theme. The singleton is kept in a static weak reference set by the constructor.
 * Most lookups return null, -1 or false while no cache exists.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class ThemeManager : MonoBehaviour
{
    /// <summary>
    /// Each construction overwrites the static weak reference, so Instance returns the most
    /// recently constructed object. The description map is filled only here, while availableThemes
    /// stays empty until loadAvailableThemes runs.
    /// </summary>
    private ThemeManager()
    {
        instance = new System.WeakReference(this);

        this.existingThemeDescriptionFiles.Add("asian", "theme_asian_description.json");
        this.existingThemeDescriptionFiles.Add("halloween", "theme_halloween_description.json");
        this.existingThemeDescriptionFiles.Add("easter", "theme_easter_description.json");
        this.existingThemeDescriptionFiles.Add("future", "theme_future_description.json");
		this.existingThemeDescriptionFiles.Add("wonderland", "theme_wonderland_description.json");
		this.existingThemeDescriptionFiles.Add("christmas", "theme_christmas_description.json");
	}
	/// <summary>
	/// Maps a lowercase theme name to its description file name, as read by LoadThemeStructureFile.
	/// </summary>
	private Dictionary<string, string> existingThemeDescriptionFiles = new Dictionary<string, string>();
    /// <summary>
    /// Holds only the themes whose folder existed when loadAvailableThemes last ran, keyed by name,
    /// with the full folder path as the value.
    /// </summary>
    private Dictionary<string, string> existingThemeFoldersDeletables = new Dictionary<string, string>();
    private List<string> availableThemes = new List<string>();
    /// <summary>
    /// Width of one symbol tile in UV units; ComputeUVForTile uses it both as the step between
    /// values and as the returned width.
    /// </summary>
    public const float UV_SYMBOLS_U_INC = 0.107421875f;

    public const float UV_SYMBOLS_V_INC = 0.14648438f;

    /// <summary>
    /// U origin of each symbol row, indexed by p_type from 0 to 7; UV_SYMBOLS_V gives the matching
    /// V origin.
    /// </summary>
    public static readonly float[] UV_SYMBOLS_U = new float[]
    {
        0f,
        0f,
        0f,
        0f,
        0f,
        0.5371094f,
        0f,
        0.5371094f
    };

    public static readonly float[] UV_SYMBOLS_V = new float[]
    {
        0f,
        0.8535156f,
        0.70703125f,
        0.5605469f,
        0.4140625f,
        0.4140625f,
        0.26757812f,
        0.26757812f
    };

    /// <summary>
    /// p_value is 1-based and p_type must be 0..7, otherwise the array index throws. For example,
    /// type 5 with value 2 gives x = 0.5371094 + 0.107421875 * 1 ≈ 0.6445313 and y = 0.4140625, and
    /// the result is (0.6445313, 0.4140625, 0.107421875, 0.14648438).
    /// </summary>
    public static Vector4 ComputeUVForTile(int p_type, int p_value)
    {
        float x = ThemeManager.UV_SYMBOLS_U[p_type] + ThemeManager.UV_SYMBOLS_U_INC * (p_value - 1);
        float y = ThemeManager.UV_SYMBOLS_V[p_type];
        return new Vector4(x, y, ThemeManager.UV_SYMBOLS_U_INC, ThemeManager.UV_SYMBOLS_V_INC);
    }

    public Texture dummyTexture { get; private set; }

    public Texture whiteTexture { get; private set; }

    public Texture errorLoadingTexture { get; private set; }

    public Texture playerDefaultAvatarTexture { get; private set; }

    /// <summary>
    /// True only after LoadTheme has created a cache and that cache reports itself loaded.
    /// </summary>
    public bool isThemeLoaded { get { return this.themeCache != null && this.themeCache.isLoaded; } }

	/// <summary>
	/// Throws NullReferenceException when no theme is cached, as GetThemeIdentifier does.
	/// </summary>
	public string GetThemeName()
	{
		return themeCache.themeIdentifier;
	}

	public void loadDefaultTextures()
    {
        // Resources.Load returns null for a missing asset, so a missing texture leaves its
        // property null rather than failing.
        this.dummyTexture = (Texture)Resources.Load("common/textures/dummy", typeof(Texture));
        this.whiteTexture = (Texture)Resources.Load("common/textures/white", typeof(Texture));
        this.errorLoadingTexture = (Texture)Resources.Load("common/textures/errorloading", typeof(Texture));
        this.playerDefaultAvatarTexture = (Texture)Resources.Load("common/textures/playerdefaultavatar", typeof(Texture));
    }

    public void loadAvailableThemes()
    {
        // Clears
        this.existingThemeFoldersDeletables.Clear();
        // Both collections are rebuilt from scratch so that repeated calls don't throw on
        // duplicate dictionary keys. The order added below matters, because synchronizeThemeLists
        // falls back to index 0, which is "asian".
        this.availableThemes.Clear();

        /* Hardcoded list */
        this.availableThemes.Add("asian");
        this.availableThemes.Add("halloween");
        this.availableThemes.Add("easter");
        this.availableThemes.Add("future");
		this.availableThemes.Add("wonderland");
		this.availableThemes.Add("christmas");

	    // A theme whose folder exists on disk can be deleted
	    foreach (string l_theme in this.availableThemes)
	        if (System.IO.Directory.Exists(GlobalUtils.GetPersistentFullPathForTheme(l_theme)))
	            this.existingThemeFoldersDeletables.Add(l_theme, GlobalUtils.GetPersistentFullPathForTheme(l_theme));

	    // This runs after the deletable map is complete, so listeners of the posted message see
	    // both lists in their final state.
	    this.synchronizeThemeLists ();
	}

	/// <summary>
	/// Set only through SetIsFirstLoadingDone; while it is false, every synchronizeThemeLists call
	/// reloads the preferred theme.
	/// </summary>
	private bool _isFirstLoadingDone = false;

	public void SetIsFirstLoadingDone() { _isFirstLoadingDone = true; }
	public bool IsFirstLoadingDone() { return _isFirstLoadingDone; }

    private void synchronizeThemeLists()
    {
        // Announce it in the process
        MessageDispatcher.Instance.postMessage(MessageListOfAvailableThemesUpdated.Create());

		// Once the flag is set, later calls only post the message and leave the current theme
		// loaded.
		if (!_isFirstLoadingDone)
		{
			// The theme to load
			string currentTheme = UserPreferences.GetCurrentTheme().ToLower();

			// The preference is lowercased before the case-sensitive lookup, so a stored
			// "Christmas" matches. An unlisted name such as "summer" is replaced by "asian", which
			// is then saved back to the preferences.
			if (!IsThemeListedInListOfExisting(currentTheme))
			{

				// Let's load first available theme
				if (this.availableThemes.Count > 0)
				{
					currentTheme = availableThemes[0];

					// Double check
					if (this.IsThemeListedInListOfExisting(currentTheme))
					{
						UserPreferences.SetCurrentTheme(currentTheme);
					}
					else
					{
						Debug.LogError("There are no theme to load, this is a grave error that make the game unable to start.");
					}
				}
				else
				{
					// Execution continues after this log, and LoadTheme still receives the
					// unlisted name.
					Debug.LogError("Available themes count = 0 ! This is a grave error that make the game unable to start.");
				}
			}

			// Let's load it
			this.LoadTheme(currentTheme);
		}
	}

    /// <summary>
    /// Exact, case-sensitive match, so callers must pass a lowercase name.
    /// </summary>
    public bool IsThemeListedInListOfExisting(string p_themeNameLowerCase)
    {
        return this.availableThemes.Contains(p_themeNameLowerCase);
    }

    /// <summary>
    /// Returns the deleted folder path, or null when the theme is not listed or has no deletable
    /// folder. loadAvailableThemes fills the deletable map with the themes whose folder is on disk.
    /// </summary>
    public string DeleteThemeFromDisk(string p_themeNameLowerCase)
    {
        string result = null;
        if (this.IsThemeListedInListOfExisting(p_themeNameLowerCase))
        {
            if (this.existingThemeFoldersDeletables.ContainsKey(p_themeNameLowerCase))
            {
                // The entry is not removed from the map, so a second call returns and deletes the
                // same path again until loadAvailableThemes runs.
                result = this.existingThemeFoldersDeletables[p_themeNameLowerCase];
                FilesUtils.DeleteFolder(result);
            }
        }
        return result;
    }

    public void LoadThemeStructureFile(string p_themeNameLowerCase, System.Action<WWWIP> p_onSuccess, System.Action<WWWIP> p_onFailure)
    {
        string descriptionFileAsset = null;
        // The null check is needed because Dictionary.TryGetValue throws on a null key. An unknown
        // name reports failure at once with a null argument, and nothing happens if p_onFailure is
        // null.
        if (p_themeNameLowerCase != null && this.existingThemeDescriptionFiles.TryGetValue(p_themeNameLowerCase, out descriptionFileAsset))
        {
            string filename = FilesUtils.ExtractFileName(descriptionFileAsset);
            MessageDispatcher.Instance.postMessage(MessageDownloadFile.Create(new WWWIP(WWWIP.Type.TypeThemeDescriptionFile, filename, p_themeNameLowerCase), p_onSuccess, p_onFailure));
        }
        else if (p_onFailure != null)
        {
            p_onFailure(null);
        }
    }

    public ThemeStructure BuildThemeStructureDirectly(string p_themeName)
    {
        ThemeStructure result = new ThemeStructure(p_themeName);
        // An invalid structure is turned into null, which LoadTheme still passes on to
        // ThemeStructureCache.
        if (result != null && result.IsValid())
        {
            Debug.Log("BuildThemeStructureDirectly succeed for " + p_themeName);
        }
        else
        {
            Debug.LogError("BuildThemeStructureDirectly failed for " + p_themeName);
            result = null;
        }

        return result;
    }

    public void LoadTheme(string p_themeNameLowerCase)
    {
        // Any previous cache is replaced here without this method calling its FreeMemory.
        if (p_themeNameLowerCase != null)
        {
            // Build theme structure object
            ThemeStructure themeFile = this.BuildThemeStructureDirectly(p_themeNameLowerCase);

            // Now let's start caching it
            this.themeCache = new ThemeStructureCache(themeFile, p_themeNameLowerCase);

            Debug.Log("ThemeManager.LoadTheme done for theme " + p_themeNameLowerCase);
        }
        else
        {
            Debug.LogError("LoadTheme parameter p_themeNameLowerCase is null !");
        }
    }

    private void OnAssetBundleLoadingFailed(WWWIP p_www)
    {
        Debug.LogError("Failed to download important file: " + (p_www != null ? p_www.AjustedResourcePath : string.Empty));
    }

    /// <summary>
    /// After this call the three collections are null, so loadAvailableThemes,
    /// IsThemeListedInListOfExisting, DeleteThemeFromDisk and LoadThemeStructureFile throw
    /// NullReferenceException until the object is constructed again.
    /// </summary>
    public void FreeMemory()
    {
        if (this.themeCache != null)
        {
            this.themeCache.FreeMemory();
            this.themeCache = null;
        }

        this.dummyTexture = null;
        this.whiteTexture = null;
        this.errorLoadingTexture = null;
        if (this.existingThemeFoldersDeletables != null)
        {
            this.existingThemeFoldersDeletables.Clear();
            this.existingThemeFoldersDeletables = null;
        }
        if (this.existingThemeDescriptionFiles != null)
        {
            this.existingThemeDescriptionFiles.Clear();
            this.existingThemeDescriptionFiles = null;
        }
        if (this.availableThemes != null)
        {
            this.availableThemes.Clear();
            this.availableThemes = null;
        }
    }

    private ThemeStructureCache themeCache;

    public Texture GetThemeTexture(string p_identifier)
    {
        Texture result = null;
        if (this.themeCache != null)
        {
            result = this.themeCache.GetTexture(p_identifier);
        }
        return result;
    }

    public UnityEngine.Object GetThemeObject(string p_identifier)
    {
        UnityEngine.Object result = null;
        if (this.themeCache != null)
        {
            result = this.themeCache.GetObject(p_identifier);
        }
        return result;
    }

    /// <summary>
    /// Linear search by layout name that returns the first matching index. For layouts
    /// [("grid","…"),("spiral","…")], asking for "spiral" gives 1, and asking for "star" or calling
    /// with no cache gives -1.
    /// </summary>
    public int GetThemeLayoutIndex(string p_layoutName)
    {
        int result = -1;

        if (this.themeCache != null)
        {
            var arr = this.themeCache.GetLayouts();
            var count = arr.Count;
            for (int i = 0; i < count; i++)
            {
                if (arr[i].First == p_layoutName)
                {
                    result = i;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Has no cache or bounds check, so the index should come from GetThemeLayoutIndex after a
    /// non-negative result.
    /// </summary>
    public string GetThemeLayoutName(int p_index_0)
    {
        return this.themeCache.GetLayouts()[p_index_0].First;
    }

    public string GetThemeLayoutDescription(int p_index_0)
    {
        return this.themeCache.GetLayouts()[p_index_0].Second;
    }

    public AudioClip GetThemeMusic(string p_identifier)
    {
        AudioClip result = null;
        if (this.themeCache != null)
        {
            result = this.themeCache.GetMusic(p_identifier);
        }
        return result;
    }

    public AudioClip GetThemeFx(string p_identifier)
    {
        AudioClip result = null;
        if (this.themeCache != null)
        {
            result = this.themeCache.GetFx(p_identifier);
        }
        return result;
    }

    public string GetThemeIdentifier()
    {
        return this.themeCache.themeIdentifier;
    }

    /// <summary>
    /// p_value is set to 0 before the lookup, so it reads 0 whenever no cache exists.
    /// </summary>
    public bool GetIntValue(string p_identifier, out int p_value)
    {
        bool result = false;
        p_value = 0;
        if (this.themeCache != null)
        {
            result = this.themeCache.GetIntValue(p_identifier, out p_value);
        }
        return result;
    }

    public bool GetFloatValue(string p_identifier, out float p_value)
    {
        bool result = false;
        p_value = 0F;
        if (this.themeCache != null)
        {
            result = this.themeCache.GetFloatValue(p_identifier, out p_value);
        }
        return result;
    }

    /// <summary>
    /// Returns null before any construction or after the object has been garbage collected, because
    /// the WeakReference doesn't keep it alive.
    /// </summary>
    public static ThemeManager Instance
    {
        get
        {
            object target = (instance != null) ? instance.Target : null;

            return target as ThemeManager;
        }
    }

    private static System.WeakReference instance;
}
