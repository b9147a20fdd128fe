using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs the task of each MessageAsyncAction: ThreadRun on a worker thread, then OnTaskDone on the
/// frame loop (in Update) once the task is done and its thread has ended.
/// </summary>
public class GlobalAsyncTaskBehaviour : MonoBehaviour, IMessageObserver
{
	private List<Pair<AsyncTask, Thread>> runningTasks = new List<Pair<AsyncTask, Thread>>();

	private void OnEnable()
	{
		// attaching twice has no effect
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageAsyncAction));
	}

	private void OnDestroy()
	{
		MessageDispatcher.Instance.detachObserver(this);
	}

	public void OnMessage(IMessage p_msg)
	{
		// the message is shared: take its task now
		AsyncTask l_task = ((MessageAsyncAction)p_msg).asyncAction;
		if (l_task != null)
		{
			Thread l_thread = new Thread(() => RunTask(l_task));
			l_thread.IsBackground = true;
			runningTasks.Add(new Pair<AsyncTask, Thread>(l_task, l_thread));
			l_thread.Start();
		}
	}

	private static void RunTask(AsyncTask p_task)
	{
		try
		{
			p_task.ThreadRun();
		}
		catch (Exception l_e)
		{
			Debug.LogError("Async task failed: " + l_e);
		}
	}

	private void Update()
	{
		for (int l_i = 0; l_i < runningTasks.Count; )
		{
			Pair<AsyncTask, Thread> l_running = runningTasks[l_i];
			// Join makes the thread's writes visible; a task that threw is dropped without callback
			if (l_running.Second.Join(0))
			{
				runningTasks.RemoveAt(l_i);
				if (l_running.First.IsDone())
				{
					l_running.First.OnTaskDone();
				}
			}
			else
			{
				l_i++;
			}
		}
	}
}
