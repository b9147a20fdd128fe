using UnityEngine;

public class MessageDownloadFile : IMessage
{
	public WWWIP         				www;
	public System.Action<WWWIP>			actionOnSuccess;
	public System.Action<WWWIP>			actionOnFailed;
    
	static MessageDownloadFile instance = new MessageDownloadFile();
	private MessageDownloadFile()
	{
	}
	
	/// <summary>
	/// Overwrites the request and both callbacks on the shared instance, so a listener must take
	/// them during OnMessage.
	/// </summary>
	public static MessageDownloadFile Create(WWWIP p_www, System.Action<WWWIP> p_actionOnSuccess, System.Action<WWWIP> p_actionOnFailed)
	{
		// We don't usually want to create a new message, we reuse instead.
		instance.www				= p_www;
		instance.actionOnSuccess	= p_actionOnSuccess;
		instance.actionOnFailed		= p_actionOnFailed;
		return instance;
	}
}
