/// <summary>
/// Message with no data; Create always returns one preallocated instance.
/// </summary>
public class MessageEnableInputs : IMessage
{
	private MessageEnableInputs()
	{
	}
	private static MessageEnableInputs instance = new MessageEnableInputs();
	public static MessageEnableInputs Create()
	{
		return instance;
	}
}
