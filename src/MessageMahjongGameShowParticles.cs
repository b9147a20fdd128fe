using UnityEngine;

public class MessageMahjongGameShowParticles : IMessage
{
    public bool isShow;

    static MessageMahjongGameShowParticles instance = new MessageMahjongGameShowParticles();
    private MessageMahjongGameShowParticles()
    {
    }

    public static MessageMahjongGameShowParticles Create(bool p_isShow)
    {
        // We don't usually want to create a new message, we reuse instead.
        instance.isShow = p_isShow;
        return instance;
    }
}
