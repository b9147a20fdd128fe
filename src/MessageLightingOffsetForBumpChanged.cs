/// <summary>
/// Carries no data: the private constructor and static field make Create return one single
/// instance.
/// </summary>
public class MessageLightingOffsetForBumpChanged : IMessage
{
	private MessageLightingOffsetForBumpChanged()
	{
	}
	private static MessageLightingOffsetForBumpChanged instance = new MessageLightingOffsetForBumpChanged();
	public static MessageLightingOffsetForBumpChanged Create()
	{
		return instance;
	}
}
