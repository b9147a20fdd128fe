public class MessageMahjongGameScoreUpdated : IMessage
{
	private MessageMahjongGameScoreUpdated()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageMahjongGameScoreUpdated instance = new MessageMahjongGameScoreUpdated();

	public int score;

	/// <summary>
	/// The score is written into the shared instance and overwritten by later calls.
	/// </summary>
	public static MessageMahjongGameScoreUpdated Create(int p_score)
	{
		instance.score = p_score;
		return instance;
	}
}
