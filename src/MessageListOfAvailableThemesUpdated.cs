/// <summary>
/// Data-free message kept as one static object, so each Create call allocates nothing.
/// </summary>
public class MessageListOfAvailableThemesUpdated : IMessage
{
	private MessageListOfAvailableThemesUpdated()
	{
	}
	private static MessageListOfAvailableThemesUpdated instance = new MessageListOfAvailableThemesUpdated();
	public static MessageListOfAvailableThemesUpdated Create()
	{
		return instance;
	}
}
