using UnityEngine;
using System;

/// <summary>
/// Score server request TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME, sent by GlobalWebServerBehaviour to GlobalUtils.SCORE_SERVER_URL.
/// Posted by the score client (WebServerStats… classes).
/// </summary>
public class MessageWebServer_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME : MessageWebServer
{
	public MessageWebServer_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure)
		: base(Type.TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME, GlobalUtils.SCORE_SERVER_URL, p_wwwForm, p_onSuccess, p_onFailure)
	{
	}
}
