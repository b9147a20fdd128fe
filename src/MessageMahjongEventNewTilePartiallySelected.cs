public class MessageMahjongEventNewTilePartiallySelected : IMessage
{
	private MessageMahjongEventNewTilePartiallySelected()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageMahjongEventNewTilePartiallySelected instance = new MessageMahjongEventNewTilePartiallySelected();

	public int tile;

	/// <summary>
	/// The tile is set on the shared instance; later calls overwrite it for every holder.
	/// </summary>
	public static MessageMahjongEventNewTilePartiallySelected Create(int p_tile)
	{
		instance.tile = p_tile;
		return instance;
	}
}
