/*
 * Reports theme load success; Create overwrites isSuccess on one shared instance, so earlier
 * holders see it change.
 */
using UnityEngine;

public class MessageThemeLoaded : IMessage
{
    public bool isSuccess;

	static MessageThemeLoaded instance = new MessageThemeLoaded();
	private MessageThemeLoaded()
	{
	}
	
	public static MessageThemeLoaded Create(bool p_isSuccess)
	{
        instance.isSuccess = p_isSuccess;
		return instance;
	}
}
