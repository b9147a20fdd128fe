using UnityEngine;
using System;

/// <summary>
/// Score server request TYPE_ADD_GAME_SESSION, sent by GlobalWebServerBehaviour to GlobalUtils.SCORE_SERVER_URL.
/// Nothing sends it yet; GlobalWebServerBehaviour listens for it.
/// </summary>
public class MessageWebServer_ADD_GAME_SESSION : MessageWebServer
{
	public MessageWebServer_ADD_GAME_SESSION(WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure)
		: base(Type.TYPE_ADD_GAME_SESSION, GlobalUtils.SCORE_SERVER_URL, p_wwwForm, p_onSuccess, p_onFailure)
	{
	}
}
