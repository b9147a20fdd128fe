public class MessageMahjongAskForUndo : IMessage
{
	private MessageMahjongAskForUndo()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageMahjongAskForUndo instance = new MessageMahjongAskForUndo();
	/// <summary>
	/// Always returns the same shared instance, which carries no payload.
	/// </summary>
	public static MessageMahjongAskForUndo Create()
	{
		// Giver sets it's information
		return instance;
	}
}
