public class MessageCreateNewGameFromCurrentLayout : IMessage
{
	private MessageCreateNewGameFromCurrentLayout()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageCreateNewGameFromCurrentLayout instance = new MessageCreateNewGameFromCurrentLayout();

	public int seed;

	/// <summary>
	/// Overwrites the shared instance's seed, so a receiver must read it before the next Create.
	/// </summary>
	public static MessageCreateNewGameFromCurrentLayout Create(int p_seed)
	{
		instance.seed = p_seed;
		return instance;
	}
}
