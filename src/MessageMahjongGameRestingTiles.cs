public class MessageMahjongGameRestingTiles : IMessage
{
	private MessageMahjongGameRestingTiles()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageMahjongGameRestingTiles instance = new MessageMahjongGameRestingTiles();

	public int countOfRestingTiles;

	/// <summary>
	/// The count is written into the shared instance and overwritten by later calls.
	/// </summary>
	public static MessageMahjongGameRestingTiles Create(int p_count)
	{
		instance.countOfRestingTiles = p_count;
		return instance;
	}
}
