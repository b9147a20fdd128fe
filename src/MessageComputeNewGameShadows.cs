/// <summary>
/// The message is a single shared instance; Create returns the same object every time.
/// </summary>
public class MessageComputeNewGameShadows: IMessage
{
	private MessageComputeNewGameShadows()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageComputeNewGameShadows instance = new MessageComputeNewGameShadows();
	/// <summary>
	/// Always returns the one shared instance, which holds no data.
	/// </summary>
	public static MessageComputeNewGameShadows Create()
	{
		// Giver sets it's information
		return instance;
	}
}
