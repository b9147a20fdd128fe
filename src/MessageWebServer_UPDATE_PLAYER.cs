using UnityEngine;
using System;

/// <summary>
/// Score server request TYPE_UPDATE_PLAYER, sent by GlobalWebServerBehaviour to GlobalUtils.SCORE_SERVER_URL.
/// Nothing sends it yet; GlobalWebServerBehaviour listens for it.
/// </summary>
public class MessageWebServer_UPDATE_PLAYER : MessageWebServer
{
	public MessageWebServer_UPDATE_PLAYER(WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure)
		: base(Type.TYPE_UPDATE_PLAYER, GlobalUtils.SCORE_SERVER_URL, p_wwwForm, p_onSuccess, p_onFailure)
	{
	}
}
