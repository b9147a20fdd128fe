public class MessageMahjongEventNewUndo : IMessage
{
	private MessageMahjongEventNewUndo()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageMahjongEventNewUndo instance = new MessageMahjongEventNewUndo();
	public int tile1;
	public int tile2;

	/// <summary>
	/// Both tiles are overwritten on the one shared instance returned to every caller.
	/// </summary>
	public static MessageMahjongEventNewUndo Create(int p_tile1, int p_tile2)
	{
		instance.tile1 = p_tile1;
		instance.tile2 = p_tile2;
		return instance;
	}
}
