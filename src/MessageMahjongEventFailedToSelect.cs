public class MessageMahjongEventFailedToSelect : IMessage
{
	private MessageMahjongEventFailedToSelect()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageMahjongEventFailedToSelect instance = new MessageMahjongEventFailedToSelect();

	public int tile;

	/// <summary>
	/// The tile is written into the shared instance and replaced by the next Create.
	/// </summary>
	public static MessageMahjongEventFailedToSelect Create(int p_tile)
	{
		instance.tile = p_tile;
		return instance;
	}
}
