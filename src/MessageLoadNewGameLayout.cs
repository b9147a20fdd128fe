public class MessageLoadNewGameLayout : IMessage
{
	private MessageLoadNewGameLayout()
	{
	}

	// this is extensively static so that objet is created only once, so it avoids re-allocation of memory and consequently causes no hang! (it is assumed this only uses value copy and not object allocation (I think both reference to objects and object copy are equivalent and does not cause sudden hang)
	private static MessageLoadNewGameLayout instance = new MessageLoadNewGameLayout();

	public int layoutIndex;

	public string layoutName;
	public string layoutDescription;

	/// <summary>
	/// All three fields are overwritten on the shared instance; a held reference sees later values.
	/// </summary>
	public static MessageLoadNewGameLayout Create(int p_layoutIndex, string p_layoutName, string p_layoutDescription)
	{
		instance.layoutIndex = p_layoutIndex;
		instance.layoutName = p_layoutName;
		instance.layoutDescription = p_layoutDescription;

		return instance;
	}
}
