/*
 * A data-free signal message; Create returns one shared instance each time.
 */
using UnityEngine;

public class MessageMahjongUpdateTilesUV : IMessage
{
	static MessageMahjongUpdateTilesUV instance = new MessageMahjongUpdateTilesUV();
	private MessageMahjongUpdateTilesUV()
	{
	}

	public static MessageMahjongUpdateTilesUV Create()
	{
		return instance;
	}
}
