/// <summary>
/// Receives the messages it is attached to in the MessageDispatcher.
/// </summary>
public interface IMessageObserver
{
	void OnMessage(IMessage p_msg);
}
