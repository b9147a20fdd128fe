public class MessageMahjongEventNewTileFullySelected : IMessage
{
	private MessageMahjongEventNewTileFullySelected()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageMahjongEventNewTileFullySelected instance = new MessageMahjongEventNewTileFullySelected();

	public int tile;

	/// <summary>
	/// The tile is set on the shared instance; later Create calls replace it.
	/// </summary>
	public static MessageMahjongEventNewTileFullySelected Create(int p_tile)
	{
		instance.tile = p_tile;
		return instance;
	}
}
