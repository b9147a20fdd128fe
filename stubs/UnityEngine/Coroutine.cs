// Stands in for the engine's UnityEngine.Coroutine (a running coroutine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A running coroutine: its owner, the stack of nested routines and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_waitUntil;
		internal int m_frame;
		internal bool m_stopped;
		internal bool m_done;

		internal Coroutine(MonoBehaviour p_owner, IEnumerator p_routine, string p_methodName)
		{
			m_owner = p_owner;
			m_methodName = p_methodName;
			m_stack.Push(p_routine);
		}

		internal bool Finished
		{
			get { return m_done || m_stopped; }
		}
	}
}
