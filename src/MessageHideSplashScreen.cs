/*
 * A field-less signal message; Create always returns one shared instance.
 */
using UnityEngine;

public class MessageHideSplashScreen : IMessage
{
	static MessageHideSplashScreen instance = new MessageHideSplashScreen();
	private MessageHideSplashScreen()
	{
	}
	
	public static MessageHideSplashScreen Create()
	{
		return instance;
	}
}
