/*
 * A signal message with no data; every Create call hands back one shared static instance.
 */
using UnityEngine;

public class MessageMahjongGridReadyToBePlayed : IMessage
{
	static MessageMahjongGridReadyToBePlayed instance = new MessageMahjongGridReadyToBePlayed();
	private MessageMahjongGridReadyToBePlayed()
	{
	}

	public static MessageMahjongGridReadyToBePlayed Create()
	{
		return instance;
	}
}
