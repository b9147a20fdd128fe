using UnityEngine;
using System;
using System.Collections.Generic;


/*
 * GlobalFilesBehaviour is a global script that is reponsible of loading resource files like AssetBundle, WAV file, themefile, etc. It permits to cache asset bundles.
 * 
 * GlobalFilesBehaviour is also responsible to handle all 'Message' sent by a 'MessageDownloadFile' type:
 * - MessageDownloadFile : this message should be sent by any script wanting to query a 'WWWIP', which is generally a download from a remote server. When doing that, the 'WWWIP' is put in a list and give to the GlobalFilesBehaviour script for download.
 * 
 * GlobalFilesBehaviour is desgined to download one single 'WWWIP' at a time and this, to prevent the 'thread' to go too much in parrallel.
 * */
public sealed class GlobalFilesBehaviour : MonoBehaviour, IMessageObserver
{
	#region Public Attributes

	public GameObject mainToolBar;

	#endregion

	#region Available methods related to the Unity Monobehaviour context

	private void OnApplicationQuit()
	{
	}


	#endregion

	#region Implementation of the abstract methods of UnityEngine.MonoBehaviour

	private void Awake()
	{
		// link references to facilitate coding
		if (mainToolBar != null)
		{
			_mainToolBar = mainToolBar.GetComponent<MainToolbarController> ();
		}

		// indicate where to look for cache for asset bundles
		cacheLocations [0] = WWWIP.Location.SomewhereInThemeFolder;
		// Cache locations are tried in this order; a location that succeeds is moved to the front
		// so later bundles try it first.
		cacheLocations [1] = WWWIP.Location.SomewhereInThemeFolderBis;
		cacheLocations [2] = WWWIP.Location.First;
		cacheLocations [3] = WWWIP.Location.DownloadedFromWebInThemeFolder;
		cacheLocations [4] = WWWIP.Location.SomewhereOnHardDrive;

		// this script is always used
		DontDestroyOnLoad(this);

		// listen to my messages
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageDownloadFile));
		// Asset bundle requests share the same queue as plain downloads, so they are loaded one at
		// a time as well.
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageDownloadAssetBundle));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageUnloadAssetBundles));
	}


	public void Start ()
	{
	}


	/// <summary>
	/// Each frame advances the queue and refreshes the loading panel. This needs mainToolBar set in
	/// the inspector, because _mainToolBar is used without a null check.
	/// </summary>
	public void Update ()
	{
		ContinueDownloadingFiles ();



		// The count includes the element currently loading, since it is removed from the queue
		// only once it finishes or is aborted.
		int l_count = list.GetCountOfElementsToDownload();
		if (l_count > 0)
		{
			// A zero maximum marks the start of a new batch, so the panel is shown once per batch.
			if (_maxCountOfFilesToDownload == 0)
			{
				_mainToolBar.ShowThemeLoadingPanel();
			}

			// The maximum only grows during a batch, so files queued mid-batch lower the
			// percentage instead of making it go past 100%.
			_maxCountOfFilesToDownload = Math.Max(l_count, _maxCountOfFilesToDownload);

			// update current progression
			float l_percentage = Mathf.Max(0f, _maxCountOfFilesToDownload - l_count) / _maxCountOfFilesToDownload;
			_mainToolBar.SetThemeLoadingProgressionPercentage(l_percentage, _maxCountOfFilesToDownload);
		}
		else
		{
			// The maximum is reset to zero so the next queued file opens a new batch.
			if (_maxCountOfFilesToDownload != 0)
			{
				_mainToolBar.SetThemeLoadingProgressionPercentage(1, _maxCountOfFilesToDownload); // forces to 100%, just in case it is not the case
				_mainToolBar.HideThemeLoadingPanel();
				_maxCountOfFilesToDownload = 0;
			}
		}

		if (l_count > 0 && elementCurrentlyDownloaded != null)
		{
			WWWIP wwwip = elementCurrentlyDownloaded.wwwip;
			if (wwwip != null && wwwip.www != null)
				_mainToolBar.SetThemeLoadingProgressionPercentageForFile(wwwip.www.progress, wwwip.www.bytesDownloaded);
		}
	}

	#endregion

	#region Methods to handle Messages

	/*
     * This is the implementation of the interface IMessageObserver
     * */
	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		Type l_type = p_msg.GetType();

		if (l_type == typeof(MessageDownloadFile))
		{
			MessageDownloadFile l_msgAsGiven = p_msg as MessageDownloadFile;

			// Plain downloads pass a null file list, which later marks them as not being asset
			// bundles.
			AddFileToDownload(l_msgAsGiven.www, l_msgAsGiven.actionOnSuccess, l_msgAsGiven.actionOnFailed, null);
		}

		if (l_type == typeof(MessageDownloadAssetBundle))
		{
			MessageDownloadAssetBundle l_msgAsGiven = p_msg as MessageDownloadAssetBundle;
			AddFileToDownload(l_msgAsGiven.www, l_msgAsGiven.actionOnSuccess, l_msgAsGiven.actionOnFailed, l_msgAsGiven.assetBundleFiles);
		}

		if (l_type == typeof(MessageUnloadAssetBundles))
		{
			RemoveAssetBundles();
		}
	}

	#endregion

	#region Methods to free asset bundle files

	private void RemoveAssetBundles()
	{
		foreach (var l_element in assetBundlesFiles)
		{
			// Unload(false) drops the bundle data but keeps assets already loaded from it.
			l_element.Key.Unload(false); // i use this method now, because it is the one used by my scripts.
		}

		assetBundlesFiles.Clear();

		// Assets made unreferenced by the unload are freed before a collection is forced.
		Resources.UnloadUnusedAssets ();
		GC.Collect ();
	}

	#endregion

	#region Methods that handle loading of files

	/// <summary>
	/// Requests without a failure action are logged and never queued, so they get no callback at
	/// all.
	/// </summary>
	private void AddFileToDownload(WWWIP p_www, System.Action<WWWIP> p_actionOnSuccess, System.Action<WWWIP> p_actionOnFailed, List<string> p_listOfFiles)
	{
		if (p_actionOnFailed == null)
		{
			Debug.LogError("AddFileToDownload can always fail so please give an action on failure for: " + p_www.AjustedResourcePath);
		}
		else
		{
			list.AddElementToDownload(p_www, p_actionOnSuccess, p_actionOnFailed, p_listOfFiles);
		}
	}

	private int GetCountOfElementsToDownload()
	{
		return list.GetCountOfElementsToDownload();
	}

	private List<string> GetListOfFilesToDownload()
	{
		return list.GetListOfFilesToDownload();
	}

	/// <summary>
	/// Only one element loads at a time. A new coroutine starts only when no element is current.
	/// </summary>
	void ContinueDownloadingFiles()
	{
		if (elementCurrentlyDownloaded == null)
		{
			bool l_isUnusableAudioFile = false;
			bool l_isAnElementFound = false;
			// Audio files the platform cannot use are removed one after another until a usable
			// element is found or the queue is empty.
			do
			{
				// initialize some vars
				elementCurrentlyDownloaded = list.getNextElementToDownload ();
				l_isAnElementFound = elementCurrentlyDownloaded != null;

				// remove audio files if we dont want to use them
				if (l_isAnElementFound)
				{
					string l_path = elementCurrentlyDownloaded.wwwip.AjustedResourcePath;
					l_isUnusableAudioFile = (GlobalUtils.isAudioFile (l_path) && (!GlobalUtils.isAudioFileCompatibleWithPlateform (l_path))); // in this case we dont want to use it
					if (l_isUnusableAudioFile)
					{
						// cancel th use of this item, so the search continues
						list.removeElementToDownload(elementCurrentlyDownloaded.wwwip);
					}
				}
			} while (l_isAnElementFound && l_isUnusableAudioFile); // continue if the element is not null but it is 'useless' because it concerns an audio file we do not want to use currently


			if (elementCurrentlyDownloaded != null)
			{
				StartCoroutine(onAsynchronouslyLoadFile(elementCurrentlyDownloaded.wwwip, onLoadingSucceed, onLoadingFailed));
			}
		}
		else
		{
			// An abort request is honoured here by disposing the WWW and removing the element,
			// which lets the next one start.
			if (elementCurrentlyDownloaded.wwwip.abortFileTransfert)
			{
				elementCurrentlyDownloaded.wwwip.www.Dispose ();
				elementCurrentlyDownloaded.wwwip.ForceNullWWW ();
				GC.Collect ();

				list.removeElementToDownload(elementCurrentlyDownloaded.wwwip);
				elementCurrentlyDownloaded = null;
			}
		}
	}

	// this is called internally when file has been fully downloaded/loaded
	private void onLoadingSucceed(WWWIP p_www)
	{
		// The element is compared by the queue, not by p_www, so a lost element only logs an error
		// and removes nothing.
		if (elementCurrentlyDownloaded != null)
		{
			bool l_actionOnSuccess = true;

			// when a list of files is given, it means that the file is an asset bundle; one reused
			// from the loaded bundles (no WWW) is already kept
			if (elementCurrentlyDownloaded.listOfFiles != null && p_www.www != null)
			{
				if (p_www.www.assetBundle != null)
				{
					Debug.Log("AssetBundle loaded from: " + p_www.finalResourcePath);
					// The bundle is kept together with its file list so later requests for those
					// files can reuse it without loading again.
					assetBundlesFiles.Add(p_www.www.assetBundle, elementCurrentlyDownloaded.listOfFiles);
				}
				else
				{
					Debug.LogError("GlobalFilesBehaviour has finished to download a file that should be an asset bundle because a list of files is given. But the assetBundle member of www is null! WWWIP is: "+ p_www.finalResourcePath+"\nError is: "+p_www.www.error + "\nBytes downloaded:"+p_www.www.bytesDownloaded);
					l_actionOnSuccess = false;
					// A bundle with a file list but no bundle is reported as a failure, even
					// though the transfer finished.
					elementCurrentlyDownloaded.actionOnFailed(p_www);
				}
			}

			if (l_actionOnSuccess)
			{
				elementCurrentlyDownloaded.actionOnSuccess(p_www);
			}
			// Removal comes after the callback so the element still counts in the progress while
			// its callback runs.
			list.removeElementToDownload(p_www);
			elementCurrentlyDownloaded = null;
		}
		else
		{
			Debug.LogError("GlobalFilesBehaviour has finished do download a file successfully but instance has been lost: " + p_www.AjustedResourcePath);
		}
	}
	
	// this is called internally when the www failed to load a file
	private void onLoadingFailed(WWWIP p_www)
	{
		if (elementCurrentlyDownloaded != null)
		{
			elementCurrentlyDownloaded.actionOnFailed(p_www);
			list.removeElementToDownload(p_www);
			elementCurrentlyDownloaded = null;
		}
		else
		{
			Debug.LogError("GlobalFilesBehaviour has failed do download a file successfully and instance has been lost: " + p_www.AjustedResourcePath);
		}
	}

	// avoid loading files that are already downloaded in the asset bundles
	private AssetBundle isFileExistsInAssetBundles(string p_path)
	{
		AssetBundle l_assetBundle = null;
		foreach (var l_element in assetBundlesFiles)
		{
			if(l_element.Value.Contains(p_path))
			{
				l_assetBundle = l_element.Key;
				break;
			}
		}
		return l_assetBundle;
	}

	/// <summary>
	/// This coroutine waits on p_wwwip.www, which createWWWToLocalFile is expected to set. The
	/// returned WWW is used only for its url.
	/// </summary>
	private System.Collections.IEnumerator onAsynchronouslyLoadFile(WWWIP p_wwwip, Action<WWWIP> p_actionOnSuccess, Action<WWWIP> p_actionOnFailed)
	{
		if (p_wwwip != null)
		{
			if (p_actionOnSuccess != null)
			{
				string l_urlDownloaded = null;
				if (p_wwwip.type == WWWIP.Type.TypeDummy)
				{
					p_actionOnSuccess(p_wwwip);
				}
				else
				{
					// we cannot load local file like this = " -> http://forum.unity3d.com/threads/resources-load-doesnt-find-the-asset.107268/ ... Test 1

					bool l_isDirectDownloadFailed = false; // direct means the web file, so it means that if the file have been said to be local it is not the case
					if (p_wwwip.type == WWWIP.Type.TypeLocalMachineAbsolutePath)
					{
						if (!FilesUtils.IsFileExists(p_wwwip.AjustedResourcePath))
						{
							l_isDirectDownloadFailed = true;
						}
						else
						{
							WWW l_wwwToDownload = p_wwwip.createWWWToLocalFile(WWWIP.Location.SomewhereOnHardDrive);

							if (l_wwwToDownload != null)
							{
								// The url is kept here because the WWW may be freed or disposed
								// before the final log line runs.
								l_urlDownloaded = l_wwwToDownload.url; // we need to save this because by the time we really need to debug we lose the WWW object ... so we lose the url value
								while (p_wwwip.www != null && !p_wwwip.www.isDone)
									yield return null;

								// an abort may have dropped the WWW
								if (p_wwwip.www != null && p_wwwip.www.error != null)
									Debug.Log("onAsynchronouslyLoadFile p_wwwip.www.error != null. Failed to download: " + p_wwwip.www.url);
							}
						}
					}
					// - see if it is a web file
					else
					{
						// in case of web address, job is exaclty the same than for an asset bundle, we save in cache and load it. yet, we should tell that this file is not an AB
						if (p_wwwip.type == WWWIP.Type.TypeWebFile)
						{
							WWW l_wwwToDownload = p_wwwip.createWWWToLocalFile(WWWIP.Location.First);

							if (l_wwwToDownload != null)
							{
								l_urlDownloaded = l_wwwToDownload.url;
								while (p_wwwip.www != null && !p_wwwip.www.isDone)
									yield return null;

								// an abort may have dropped the WWW
								if (p_wwwip.www != null && p_wwwip.www.error != null)
									Debug.Log("onAsynchronouslyLoadFile p_wwwip.www.error != null. Failed to download: " + p_wwwip.www.url);
							}
							else
							{
								Debug.Log ("onAsynchronouslyLoadFile l_wwwToDownload is null");
							}
						}
						// to load an asset bundle we need to check that the file that wants to be used does exist
						else
						{
							// step 1) - test if asset bundle already in the global behaviour
							AssetBundle l_AB = isFileExistsInAssetBundles(p_wwwip.InitialResourcePath);
							if (l_AB != null)
							{
								p_wwwip.assetBundle = l_AB;
							}
							else
							{
								// The failure flag stays set until one cache location succeeds.
								l_isDirectDownloadFailed = true;

								// step 2) - registry, cache, caches or web
								int l_indexOfCacheLocation = 0;
								int l_countOfCacheLocation = cacheLocations.Length;
								// Each location is tried in turn. A WWW without error that should
								// have been a bundle but gave none counts as a failure.
								while (l_indexOfCacheLocation < l_countOfCacheLocation)
								{
									WWWIP.Location l_location = cacheLocations [l_indexOfCacheLocation];
									
									WWW l_wwwToDownload = p_wwwip.createWWWToLocalFile (l_location);

									string l_loadingBundleLog = string.Empty;
									if (l_wwwToDownload != null) {
										l_urlDownloaded = l_wwwToDownload.url;
										l_loadingBundleLog += "Loading file " + l_urlDownloaded;

										while (p_wwwip.www != null && !p_wwwip.www.isDone)
											yield return null;

										// an abort has dropped the WWW and the element: no other
										// location is tried
										if (p_wwwip.abortFileTransfert)
											break;

										// elementCurrentlyDownloaded is read here, not the
										// argument, so it must still be the element this coroutine
										// was started for.
										bool l_isFailedToDownloadAssetBundle = (elementCurrentlyDownloaded.listOfFiles != null) && (p_wwwip.www.assetBundle == null);

										if ((p_wwwip.www.error == null) && (p_wwwip.www.isDone) && !l_isFailedToDownloadAssetBundle) {

											// so now, if we got the file from another location than the first one in th list, we simply need to take care of move the all the cach epolicy
											if (l_indexOfCacheLocation > 0) {
												// i do this to move all existing previous location into upper location
												for (int l_index = l_indexOfCacheLocation; l_index > 0; l_index--)
													cacheLocations [l_index] = cacheLocations [l_index - 1];

												// i do this to push the one that works at the begining
												cacheLocations [0] = l_location;
											}

											// Success clears the flag and stops the search. Later
											// locations are not tried.
											l_isDirectDownloadFailed = false; // by definition we dont end up in the other loop
											Debug.Log (l_loadingBundleLog);

											break;
										} else {
											l_loadingBundleLog += ((l_isFailedToDownloadAssetBundle) ? (" ... Download finished but failed") : string.Empty);
											l_loadingBundleLog += " ... www.isDone=" + p_wwwip.www.isDone;

											if (p_wwwip.www.error != null) {
												l_loadingBundleLog += " www.error=" + p_wwwip.www.error + "\n";
											}

											Debug.Log (l_loadingBundleLog);
										}
									}

									l_indexOfCacheLocation++;
								} // end while
							}
						} // end if its a web file or a local asset bundle file
					}
					


					// Abort is checked first, so an aborted transfer calls neither the success nor
					// the failure action.
					WWWIP l_tmp = p_wwwip; // do this so that any 'GC.Collect()' from the called method onLoadingSucceed does not free 'p_wwwip'
					try
					{
						//check for errors
						if (p_wwwip.abortFileTransfert)
						{
							Debug.Log("Download of this file has been aborted: " + l_urlDownloaded);
						}
						else if (p_wwwip.assetBundle != null)
						{
							p_actionOnSuccess(p_wwwip);
						}
						else if ( (p_wwwip.www != null) && (p_wwwip.www.error == null) && (p_wwwip.www.isDone) && (!l_isDirectDownloadFailed) )
						{
							p_actionOnSuccess(p_wwwip);
						}
						else
						{
							if (p_actionOnFailed != null)
							{
								Debug.Log("Download of this file failed: p_wwwip.www = " + ((p_wwwip.www != null) ? ("XXXX") : ("NULL")) + "p_wwwip.www.error = " + ((p_wwwip.www != null) && (p_wwwip.www.error == null) ? "XXXX" : "NULL") + "p_wwwip.www.isDone = " + ((p_wwwip.www != null) && (p_wwwip.www.isDone) ? ("true") : ("false")) + "l_isDirectDownloadFailed = " + l_isDirectDownloadFailed);
								p_actionOnFailed(p_wwwip);
							}
							else
							{
								Debug.LogError("onAsynchronouslyLoadFile failed to download: " + p_wwwip.www.url + " with error: " + ((p_wwwip.www.error == null) ? ("NULL") : (p_wwwip.www.error)));
							}
						}
						// WWW memory is freed only after the callbacks have used the result.
						p_wwwip.freeWWWMemory();
					}
					catch (Exception e)
					{
						Debug.LogError(e.ToString() + "\n" + e.StackTrace.ToString());
						// a throwing callback must not stall the queue nor keep the WWW
						p_wwwip.freeWWWMemory();
						if (elementCurrentlyDownloaded != null && elementCurrentlyDownloaded.wwwip == p_wwwip)
						{
							list.removeElementToDownload(p_wwwip);
							elementCurrentlyDownloaded = null;
						}
					}
				}
			}
			else
			{
				Debug.LogWarning("onAsynchronouslyLoadFile didn't load file: " + p_wwwip.AjustedResourcePath + " because there is nothing to do on loading finish");
			}
		}
		else
		{
			Debug.LogError("onAsynchronouslyLoadFile failed because p_wwwip is null");
		}
	}

	#endregion

	#region Private Attributes
	
	private MainToolbarController _mainToolBar;

	private ElementToDownload elementCurrentlyDownloaded = null;
	private int _maxCountOfFilesToDownload = 0;
	/// <summary>
	/// Maps each loaded bundle to the resource paths it holds. Cleared on
	/// MessageUnloadAssetBundles.
	/// </summary>
	private Dictionary<AssetBundle, List<string>> assetBundlesFiles = new Dictionary<AssetBundle, List<string>>();
	private ListOfElementsToDownload list = new ListOfElementsToDownload();
	/// <summary>
	/// Five slots, filled in Awake; their order changes at run time as locations succeed.
	/// </summary>
	private WWWIP.Location[] cacheLocations = new WWWIP.Location[5];
	#endregion
}


// one file waiting to be downloaded, with what to do once it is done
internal sealed class ElementToDownload
{
	public ElementToDownload(WWWIP p_www, System.Action<WWWIP> p_actionOnSuccess, System.Action<WWWIP> p_actionOnFailed, List<string> p_listOfFiles)
	{
		wwwip = p_www;
		actionOnSuccess = p_actionOnSuccess;
		actionOnFailed = p_actionOnFailed;
		listOfFiles = p_listOfFiles;
	}

	public WWWIP wwwip { get; private set; }
	public System.Action<WWWIP> actionOnSuccess { get; private set; }
	public System.Action<WWWIP> actionOnFailed { get; private set; }
	public List<string> listOfFiles { get; private set; }
}


// queue of the files to download, in the order they were asked
internal sealed class ListOfElementsToDownload
{
	private List<ElementToDownload> loadingQueue = new List<ElementToDownload>();
	private List<string> filesCache = new List<string>();

	public void Clear()
	{
		loadingQueue.Clear();
		filesCache.Clear();
	}

	public int GetCountOfElementsToDownload()
	{
		return loadingQueue.Count;
	}

	public List<string> GetListOfFilesToDownload()
	{
		return filesCache;
	}

	public ElementToDownload getNextElementToDownload()
	{
		if (loadingQueue.Count > 0)
		{
			// Peeks without removing; the element stays queued until removeElementToDownload is
			// called.
			return loadingQueue[0];
		}
		return null;
	}

	public void AddElementToDownload(WWWIP p_www, System.Action<WWWIP> p_actionOnSuccess, System.Action<WWWIP> p_actionOnFailed, List<string> p_listOfFiles)
	{
		loadingQueue.Add(new ElementToDownload(p_www, p_actionOnSuccess, p_actionOnFailed, p_listOfFiles));
		filesCache.Add(p_www.AjustedResourcePath);
	}

	public void removeElementToDownload(WWWIP p_www)
	{
		bool l_isFound = false;
		for (int l_index = 0, l_count = loadingQueue.Count; l_index < l_count; l_index++)
		{
			ElementToDownload l_element = loadingQueue[l_index];
			// Matching is by reference, so an equal but different WWWIP is not found.
			if (object.ReferenceEquals(l_element.wwwip, p_www))
			{
				loadingQueue.RemoveAt(l_index);
				filesCache.RemoveAt(l_index);
				l_isFound = true;
				break;
			}
		}

		if (!l_isFound)
		{
			Debug.LogError("Try to remove unexisting ElementToDownload from list of elements to download: " + p_www.AjustedResourcePath);
		}
	}

	private string extractFileName(WWWIP p_www)
	{
		int l_start = Math.Max(0, p_www.AjustedResourcePath.LastIndexOf("/") + 1);
		return p_www.AjustedResourcePath.Substring(l_start);
	}
}
