using UnityEngine;

public class MessageAsyncAction : IMessage
{
    public AsyncTask asyncAction;

	static MessageAsyncAction instance = new MessageAsyncAction();
	private MessageAsyncAction()
	{
	}
	
	/// <summary>
	/// The one shared instance keeps the task reference until the next Create replaces it.
	/// </summary>
	public static MessageAsyncAction Create(AsyncTask p_action)
	{
		// We don't usually want to create a new message, we reuse instead.
		instance.asyncAction = p_action;
		return instance;
	}
}
