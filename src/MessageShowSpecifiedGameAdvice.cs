using UnityEngine;

public class MessageShowSpecifiedGameAdvice : IMessage
{
	public int tile1;
	public int tile2;

	static MessageShowSpecifiedGameAdvice instance = new MessageShowSpecifiedGameAdvice();
	private MessageShowSpecifiedGameAdvice()
	{
	}
	
	/// <summary>
	/// Overwrites the tiles of the one shared instance, so a listener keeping the message sees
	/// later values.
	/// </summary>
	public static MessageShowSpecifiedGameAdvice Create(int p_tile1, int p_tile2)
	{
		// We don't usually want to create a new message, we reuse instead.
		instance.tile1 = p_tile1;
		instance.tile2 = p_tile2;
		return instance;
	}
}
