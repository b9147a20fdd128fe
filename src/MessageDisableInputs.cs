/// <summary>
/// Field-free message; every Create call hands back the same static instance.
/// </summary>
public class MessageDisableInputs : IMessage
{
	private MessageDisableInputs()
	{
	}
	private static MessageDisableInputs instance = new MessageDisableInputs();
	public static MessageDisableInputs Create()
	{
		return instance;
	}
}
