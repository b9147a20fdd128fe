using UnityEngine;

public class MessageUnloadAssetBundles : IMessage
{
	// Example of a message that we don't need a message for one specific instance. 
	// All we care about is that something needs updating when it's sent. 

	static MessageUnloadAssetBundles instance = new MessageUnloadAssetBundles();
	private MessageUnloadAssetBundles()
	{
	}
	
	/// <summary>
	/// Every caller gets the same instance.
	/// </summary>
	public static MessageUnloadAssetBundles Create()
	{
		return instance;
	}
}
