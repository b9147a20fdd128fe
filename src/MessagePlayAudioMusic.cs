using UnityEngine;

public class MessagePlayAudioMusic : IMessage
{
    public AudioClip audioClip;

    static MessagePlayAudioMusic instance = new MessagePlayAudioMusic();
    private MessagePlayAudioMusic()
    {
    }

    /// <summary>
    /// Shared instance: the clip stays valid only until the next Create call.
    /// </summary>
    public static MessagePlayAudioMusic Create(AudioClip p_audioClip)
    {
        // We don't usually want to create a new message, we reuse instead.
        instance.audioClip = p_audioClip;
        return instance;
    }
}
