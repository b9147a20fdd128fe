using UnityEngine;

public class MessagePlayAudioFx : IMessage
{
    /// <summary>
    /// PARAMETERS
    /// </summary>
    /// 

    public AudioClip audioClip;
    /// <summary>
    /// Tells listeners which kind of effect the clip is, beside the clip itself.
    /// </summary>
    public MessagePlayAudioFx.TYPE type;

    public enum TYPE
    {
        STANDARD_FX,
        MOUSE_OVER_TILE_FX,
        TILE_ASSOCIATION_FX,
        BACKGROUND_FX,
    };

    static MessagePlayAudioFx instance = new MessagePlayAudioFx();
    private MessagePlayAudioFx()
    {
    }
    
    /// <summary>
    /// Both clip and type are overwritten on the shared instance, so a listener reading them later
    /// sees the most recent call's values.
    /// </summary>
    public static MessagePlayAudioFx Create(AudioClip p_audioClip, MessagePlayAudioFx.TYPE p_type)
    {
        // We don't usually want to create a new message, we reuse instead.
        instance.audioClip  = p_audioClip;
        instance.type       = p_type;
        return instance;
    }
}
