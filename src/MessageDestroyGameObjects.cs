/// <summary>
/// Parameterless message whose Create returns one shared static instance, never a new object.
/// </summary>
public class MessageDestroyGameObjects : IMessage
{
	private MessageDestroyGameObjects()
	{
	}
	private static MessageDestroyGameObjects instance = new MessageDestroyGameObjects();
	public static MessageDestroyGameObjects Create()
	{
		return instance;
	}
}
