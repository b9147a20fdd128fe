using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class GlobalWebServerBehaviour : MonoBehaviour, IMessageObserver
{
	#region Available methods related to the Unity Monobehaviour context

	private void OnApplicationQuit()
	{
	}

	#endregion

	#region Implementation of the abstract methods of UnityEngine.MonoBehaviour

	private void Awake()
	{
		// this script is always used
		DontDestroyOnLoad(this);

		// listen to my messages
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageWebServerAbort));

		MessageDispatcher.Instance.attachObserver(this, typeof(MessageWebServer_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageWebServer_UPDATE_PLAYER));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageWebServer_CREATE_PLAYER));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageWebServer_ADD_A_GAME_STATISTICS));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageWebServer_ADD_GAME_SESSION));

		MessageDispatcher.Instance.attachObserver(this, typeof(MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL));

		MessageDispatcher.Instance.attachObserver(this, typeof(MessageWebServer_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME));
	}

	private void Start()
	{

	}


	private void Update()
	{

	}

	#endregion

	#region Methods to handle Messages

	/*
     * This is the implementation of the interface IMessageObserver
     * */
	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		Type l_type = p_msg.GetType();
        
		if (l_type == typeof(MessageWebServerAbort))
		{
			MessageWebServerAbort l_msgType = p_msg as MessageWebServerAbort;

			Abort(l_msgType.type);
		}
		else
		{
			MessageWebServer l_msg = p_msg as MessageWebServer;

			StartCoroutine(ProcessWWW(l_msg));
		}
	}

	#endregion

	#region Methods that handle WWW

	/// <summary>
	/// Disposes and drops every pending request of the given type. The loop restarts after each
	/// removal because a dictionary cannot change during foreach.
	/// </summary>
	private void Abort(MessageWebServer.Type p_type)
	{
		bool l_loopAgain = true;
		while (l_loopAgain)
		{
			l_loopAgain = false;
			foreach (var l_element in actionsBeingProcessed)
			{
				if (l_element.Value.type == p_type)
				{
					l_element.Key.Dispose();
					actionsBeingProcessed.Remove(l_element.Key);
					l_loopAgain = true;
					break;
				}
			}
		}
	}


	private Dictionary<WWW, MessageWebServer> actionsBeingProcessed = new Dictionary<WWW, MessageWebServer>();
	private System.Collections.IEnumerator ProcessWWW(MessageWebServer p_msg)
	{
		// step 1 - launch the query
		WWW www = new WWW(p_msg.url, p_msg.wwwForm);
		// The request is registered so Abort can find it while it is pending.
		actionsBeingProcessed.Add(www, p_msg);

		// step 2 - wait for result
		yield return www;


		// step 3 - check the result for errors
		MessageWebServer l_msg = null;
		// An aborted request is no longer in the dictionary, so none of its callbacks run.
		if (actionsBeingProcessed.TryGetValue(www, out l_msg))
		{
			actionsBeingProcessed.Remove(www);

			if (www.error != null)
			{
				if (l_msg.onFailure != null)
				{
					l_msg.onFailure(l_msg);
				}
			}
			else
			{
				// step 4 - call the callback
				if (l_msg.onSuccess != null)
				{
					l_msg.result = www.text;


					// because of stupid ISP invalid DNS page redirect that break my code to an infinite loop, if text does not not contain DB_ACTIONS_OK it means something went wrong
					if (www.text.Contains("DB_ACTIONS_OK"))
					{
						l_msg.onSuccess(l_msg);
					}
					else
					{
						l_msg.isConnectionToTheServerWorked = true;
						if (l_msg.onFailure != null)
						{
							l_msg.onFailure(l_msg);
						}
					}

				}
			}
			// the callbacks have read the result: the request is freed
			www.Dispose();
		}
	}
	#endregion
}
