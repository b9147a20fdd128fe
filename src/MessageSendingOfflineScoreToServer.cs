using UnityEngine;

public class MessageSendingOfflineScoreToServer : IMessage
{
	public int total;
	public int current;

	static MessageSendingOfflineScoreToServer instance = new MessageSendingOfflineScoreToServer();
	private MessageSendingOfflineScoreToServer()
	{
	}

	/// <summary>
	/// Overwrites both counters on the shared instance. Current is meant as progress out of total,
	/// for example 3 of 10.
	/// </summary>
	public static MessageSendingOfflineScoreToServer Create(int p_total, int p_current)
	{
		// We don't usually want to create a new message, we reuse instead.
		instance.current = p_current;
		instance.total = p_total;
		return instance;
	}
}
