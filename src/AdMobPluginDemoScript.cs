/*
 * Listens for resting-tile count messages and checks three conditions together: exactly 20 tiles
 * remain, the user is not registered, and more than 360 seconds have passed since
 * _timeSinceLastClick.
 */
using System;
using UnityEngine;

public class AdMobPluginDemoScript : MonoBehaviour, IMessageObserver
{
    public bool IsAddWaitingForShowing = false;
    private float _timeSinceLastClick = 0.0f;

    private void Awake()
    {
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameRestingTiles));
    }

    void IMessageObserver.OnMessage(IMessage p_msg)
    {
        Type type = p_msg.GetType();
        if (type == typeof(MessageMahjongGameRestingTiles))
        {
            // _timeSinceLastClick starts at 0, so Time.time itself must pass 360 seconds. For
            // example, at 400 s the time test holds, and at 300 s it fails.
            if (((MessageMahjongGameRestingTiles)p_msg).countOfRestingTiles == 20
                && UserPreferences.IsRegistered() == false && (Time.time - _timeSinceLastClick) > 360.0f)
            {
            }
        }
    }
} //## class AdMobPluginDemoScript ##
