/*
 * Carries a download request with success and failure callbacks and an optional list of asset
 * bundle files; Create refills one shared instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageDownloadAssetBundle : IMessage
{
	public WWWIP         				www;
	public System.Action<WWWIP>			actionOnSuccess;
	public System.Action<WWWIP>			actionOnFailed;
	public List<string> 				assetBundleFiles;
    
	static MessageDownloadAssetBundle instance = new MessageDownloadAssetBundle();
	private MessageDownloadAssetBundle()
	{
	}
	
	public static MessageDownloadAssetBundle Create(WWWIP p_www, System.Action<WWWIP> p_actionOnSuccess, System.Action<WWWIP> p_actionOnFailed, List<string> p_files=null)
	{
		// We don't usually want to create a new message, we reuse instead.
		instance.www	            = p_www;
		instance.actionOnSuccess    = p_actionOnSuccess;
		instance.actionOnFailed     = p_actionOnFailed;
		// Stays null when p_files is omitted, replacing any list left by an earlier Create.
		instance.assetBundleFiles  = p_files;
		return instance;
	}
}
