using UnityEngine;
using System;

/// <summary>
/// Score server request TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES, sent by GlobalWebServerBehaviour to GlobalUtils.SCORE_SERVER_URL.
/// Nothing sends it yet; GlobalWebServerBehaviour listens for it.
/// </summary>
public class MessageWebServer_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES : MessageWebServer
{
	public MessageWebServer_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES(WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure)
		: base(Type.TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES, GlobalUtils.SCORE_SERVER_URL, p_wwwForm, p_onSuccess, p_onFailure)
	{
	}
}
