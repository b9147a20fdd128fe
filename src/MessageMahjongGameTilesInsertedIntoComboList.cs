using UnityEngine;

public class MessageMahjongGameTilesInsertedIntoComboList : IMessage
{
    public int tile1;
    public int tile2;

    static MessageMahjongGameTilesInsertedIntoComboList instance = new MessageMahjongGameTilesInsertedIntoComboList();
    private MessageMahjongGameTilesInsertedIntoComboList()
    {
    }

    /// <summary>
    /// Both tiles are written into one shared instance, so a listener must read them during
    /// OnMessage; the next Create overwrites them.
    /// </summary>
    public static MessageMahjongGameTilesInsertedIntoComboList Create(int p_tile1, int p_tile2)
    {
        // We don't usually want to create a new message, we reuse instead.
        instance.tile1 = p_tile1;
        instance.tile2 = p_tile2;
        return instance;
    }
}
