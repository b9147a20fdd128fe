public class MessageMahjongGameHighlightBorderTiles : IMessage
{
	private MessageMahjongGameHighlightBorderTiles()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageMahjongGameHighlightBorderTiles instance = new MessageMahjongGameHighlightBorderTiles();

	public bool isHighlight;

	/// <summary>
	/// The flag is stored on the shared instance and replaced by the next Create call.
	/// </summary>
	public static MessageMahjongGameHighlightBorderTiles Create(bool p_isHighlight)
	{
		instance.isHighlight = p_isHighlight;
		return instance;
	}
}
