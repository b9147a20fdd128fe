public class MessageMahjongAddScore : IMessage
{
	private MessageMahjongAddScore()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageMahjongAddScore instance = new MessageMahjongAddScore();

	public int score;

	/// <summary>
	/// The shared instance is reused, so the score reflects the latest Create call only.
	/// </summary>
	public static MessageMahjongAddScore Create(int p_score)
	{
		instance.score = p_score;
		return instance;
	}
}
