using UnityEngine;

public class MessageUpdateObjectsUsingTheme : IMessage
{
	// Example of a message that we don't need a message for one specific instance. 
	// All we care about is that something needs updating when it's sent. 

	static MessageUpdateObjectsUsingTheme instance = new MessageUpdateObjectsUsingTheme();
	private MessageUpdateObjectsUsingTheme()
	{
	}
	
	/// <summary>
	/// Every caller gets the same instance.
	/// </summary>
	public static MessageUpdateObjectsUsingTheme Create()
	{
		return instance;
	}
}
