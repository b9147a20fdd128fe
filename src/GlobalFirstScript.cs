using UnityEngine;

// this script copies the statistics files of older versions into the registry
public class GlobalFirstScript : MonoBehaviour
{
	/// <summary>
	/// Copies a player's old statistics file into PlayerPrefs joined with newlines. A missing or
	/// empty file leaves the preferences untouched.
	/// </summary>
	private void MakeStatsCopyIntoRegistry(string p_persistentDataPath, string p_playerID)
	{
		string statsFile = p_persistentDataPath + "/" + p_playerID + ".statistics";
		string[] content = FilesUtils.ReadFileAsStringArray (statsFile);

		if ((content != null) && (content.Length > 0)) {
			string registryKey = GlobalUtils.GetPlayerStatisticsRegistryEntry (p_playerID);
			PlayerPrefs.SetString (registryKey, string.Join ("\n", content));
			PlayerPrefs.Save ();
		}
	}

	void Awake()
	{
		// Migration runs only for these two stored versions, whose statistics were stored in
		// different folders; the current version is then stored, so it runs once.
		if ((UserPreferences.GetVersion () == "5.02") || (UserPreferences.GetVersion () == "5.03"))
		{
			string persistentDataPath = GlobalUtils.APPLICATION_PERSISTENT_DATA_PATH;

			// change path depending on version
			if (UserPreferences.GetVersion() == "5.02")
			{
				int index = persistentDataPath.IndexOf ("/Caches/");
				// index > 0 also skips a match at position 0; when there is no match the default
				// path is kept.
				if (index > 0)
				{
					persistentDataPath = persistentDataPath.Substring (0, index) + "/Caches/unity.In Dalvarix.Mahjong In Dalvarix";
				}
			}
			else if (UserPreferences.GetVersion () == "5.03")
			{
				// iphone: /var/mobile/Applications/3741E218-E323-4F83-90F4-C45253CD9F40/Documents 
				// /var/mobile/Library/Caches/ => Documents/ <= remplacer par =>  /var/mobile/Library/Application Support/NOM_DU_JEU

				// ipad: /private/var/mobile/Applications/F864B8D8-6CF6-4DB7-96B7-FAC5A25ADD5D/Documents 
				// /var/mobile/Library/Caches/ => Documents/ <= remplacer par =>  /var/mobile/Library/Application Support/NOM_DU_JEU
				int index = persistentDataPath.IndexOf ("/Library/");
				if (index > 0)
				{
					persistentDataPath = persistentDataPath.Substring (0, index) + "/Library/Application Support/Mahjong In Dalvarix";
				}
			}

			// All four player slots are migrated; slots without a file are skipped.
			MakeStatsCopyIntoRegistry (persistentDataPath, UserPreferences.IDENTIFIER_PLAYER_0);
			MakeStatsCopyIntoRegistry (persistentDataPath, UserPreferences.IDENTIFIER_PLAYER_1);
			MakeStatsCopyIntoRegistry (persistentDataPath, UserPreferences.IDENTIFIER_PLAYER_2);
			MakeStatsCopyIntoRegistry (persistentDataPath, UserPreferences.IDENTIFIER_PLAYER_3);
			UserPreferences.SetVersion (UserPreferences.CURRENT_VERSION);
		}
	}
}
