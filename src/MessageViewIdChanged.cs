using UnityEngine;

public class MessageViewIdChanged : IMessage
{
    public int viewId;

    static MessageViewIdChanged instance = new MessageViewIdChanged();
    private MessageViewIdChanged()
    {
    }

    /// <summary>
    /// Shared instance: viewId is valid only until the next Create call.
    /// </summary>
    public static MessageViewIdChanged Create(int p_id)
    {
        // We don't usually want to create a new message, we reuse instead.
        instance.viewId = p_id;
        return instance;
    }
}
