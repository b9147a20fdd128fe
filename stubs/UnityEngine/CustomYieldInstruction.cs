// Stands in for the engine's UnityEngine.CustomYieldInstruction.
using System.Collections;

namespace UnityEngine
{
	/// <summary>A yield value that suspends a coroutine while keepWaiting is true.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}
}
