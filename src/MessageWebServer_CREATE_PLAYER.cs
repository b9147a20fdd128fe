using UnityEngine;
using System;

/// <summary>
/// Score server request TYPE_CREATE_PLAYER, sent by GlobalWebServerBehaviour to GlobalUtils.SCORE_SERVER_URL.
/// Posted by the score client (WebServerStats… classes).
/// </summary>
public class MessageWebServer_CREATE_PLAYER : MessageWebServer
{
	public MessageWebServer_CREATE_PLAYER(WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure)
		: base(Type.TYPE_CREATE_PLAYER, GlobalUtils.SCORE_SERVER_URL, p_wwwForm, p_onSuccess, p_onFailure)
	{
	}
}
