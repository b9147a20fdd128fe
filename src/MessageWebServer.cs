using UnityEngine;
using System;

/// <summary>
/// KEEP IN MIND that the message from type MessageWebServerAbort stops the current connection. We do this to prevent too big waiting times that sometimes occurs on WiFi.
/// </summary>
public class MessageWebServer : IMessage
{
    /// <summary>
    /// Values are set explicitly, so each type's integer stays fixed when members are added or
    /// reordered.
    /// </summary>
    public enum Type
    {
        TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES = 3,
					
		TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT = 11,
		TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL = 12,

        TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME = 15,        // for each theme.

        TYPE_CREATE_PLAYER = 16,
        TYPE_UPDATE_PLAYER = 17,

        TYPE_ADD_A_GAME_STATISTICS = 18,
        TYPE_ADD_GAME_SESSION = 19,
        ABORT_UPDATE_PLAYER_WORLD_RANKING_FROM_SERVER = 20,
    }

    public  Type			    type;
    public  string			    url;
	public  WWWForm 		    wwwForm;
    public  Action<MessageWebServer>   onSuccess;
    public  Action<MessageWebServer>   onFailure;
	public  string              result;
	public  bool			    isConnectionToTheServerWorked;

    /// <summary>
    /// Not pooled like the other messages: each request is its own object, and result and
    /// isConnectionToTheServerWorked belong to that request alone.
    /// </summary>
    protected MessageWebServer(Type p_type, string p_url, WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure)
    {
        type = p_type;
        url = p_url;
		wwwForm = p_wwwForm;
        onSuccess = p_onSuccess;
        onFailure = p_onFailure;
    }
}

public class MessageWebServerAbort : MessageWebServer
{
    /// <summary>
    /// Url, form and both callbacks are null. The dispatcher matches on the exact type, so its
    /// observers must attach for MessageWebServerAbort itself.
    /// </summary>
    public MessageWebServerAbort(Type p_type) : base(p_type, null, null, null, null)
    {
    }
}
