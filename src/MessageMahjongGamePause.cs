public class MessageMahjongGamePause : IMessage
{
	private MessageMahjongGamePause()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageMahjongGamePause instance = new MessageMahjongGamePause();

	public bool isActivatePause;

	/// <summary>
	/// The pause flag is stored on the shared instance, so only its latest value is visible.
	/// </summary>
	public static MessageMahjongGamePause Create(bool p_isActivatePause)
	{
		instance.isActivatePause = p_isActivatePause;
		return instance;
	}
}
