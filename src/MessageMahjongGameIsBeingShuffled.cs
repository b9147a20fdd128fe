public class MessageMahjongGameIsBeingShuffled : IMessage
{
	private MessageMahjongGameIsBeingShuffled()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageMahjongGameIsBeingShuffled instance = new MessageMahjongGameIsBeingShuffled();
	/// <summary>
	/// Always returns the same shared instance, which carries no data at all.
	/// </summary>
	public static MessageMahjongGameIsBeingShuffled Create()
	{
		// Giver sets it's information
		return instance;
	}
}
