/// <summary>
/// Marker of everything that goes through the MessageDispatcher.
/// </summary>
public interface IMessage
{
}
