using UnityEngine;
using System;

/// <summary>
/// Score server request TYPE_ADD_A_GAME_STATISTICS, sent by GlobalWebServerBehaviour to GlobalUtils.SCORE_SERVER_URL.
/// Posted by the score client (WebServerStats… classes).
/// </summary>
public class MessageWebServer_ADD_A_GAME_STATISTICS : MessageWebServer
{
	public MessageWebServer_ADD_A_GAME_STATISTICS(WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure)
		: base(Type.TYPE_ADD_A_GAME_STATISTICS, GlobalUtils.SCORE_SERVER_URL, p_wwwForm, p_onSuccess, p_onFailure)
	{
	}
}
