using UnityEngine;

public class MessageMahjongGameTimeUpdated : IMessage
{
    public float time;

    static MessageMahjongGameTimeUpdated instance = new MessageMahjongGameTimeUpdated();
    private MessageMahjongGameTimeUpdated()
    {
    }

    /// <summary>
    /// Reuses one shared instance, so time holds only the value from the latest Create call.
    /// </summary>
    public static MessageMahjongGameTimeUpdated Create(float p_time)
	{
        // We don't usually want to create a new message, we reuse instead.
        instance.time = p_time;
        return instance;
	}
}
