/// <summary>
/// Empty message; the private constructor blocks outside construction, so Create hands out the
/// single static instance.
/// </summary>
public class MessageMahjongGamePrepareShowParticles : IMessage
{
	private MessageMahjongGamePrepareShowParticles()
	{
	}
	private static MessageMahjongGamePrepareShowParticles instance = new MessageMahjongGamePrepareShowParticles();
	public static MessageMahjongGamePrepareShowParticles Create()
	{
		return instance;
	}
}
