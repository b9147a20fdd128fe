public class MessageMahjongGameIsWon : IMessage
{
	private MessageMahjongGameIsWon()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageMahjongGameIsWon instance = new MessageMahjongGameIsWon();
	/// <summary>
	/// Always returns the same shared instance; it carries no data.
	/// </summary>
	public static MessageMahjongGameIsWon Create()
	{
		// Giver sets it's information
		return instance;
	}
}
