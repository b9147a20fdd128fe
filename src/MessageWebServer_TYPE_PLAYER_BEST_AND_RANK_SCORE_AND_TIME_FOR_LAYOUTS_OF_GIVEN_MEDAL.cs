using UnityEngine;
using System;

/// <summary>
/// Score server request TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL, sent by GlobalWebServerBehaviour to GlobalUtils.SCORE_SERVER_URL.
/// Posted by the score client (WebServerStats… classes).
/// </summary>
public class MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL : MessageWebServer
{
	public MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure)
		: base(Type.TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL, GlobalUtils.SCORE_SERVER_URL, p_wwwForm, p_onSuccess, p_onFailure)
	{
	}
}
