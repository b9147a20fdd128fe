// Stands in for the engine's UnityEngine.MonoBehaviour (scripts with coroutines).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Base of scripts: coroutine start/stop on top of Behaviour.</summary>
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator p_routine)
		{
			return EngineLoop.StartCoroutine(this, p_routine, null);
		}

		/// <summary>Starts the named method (any visibility) as a coroutine, with an optional argument.</summary>
		public Coroutine StartCoroutine(string p_methodName, object p_value = null)
		{
			MethodInfo l_method = EngineLoop.FindMethod(GetType(), p_methodName);
			if (l_method == null)
			{
				Debug.LogError("Coroutine '" + p_methodName + "' couldn't be started!");
				return null;
			}
			object[] l_args = l_method.GetParameters().Length == 0 ? null : new object[] { p_value };
			return EngineLoop.StartCoroutine(this, (IEnumerator)l_method.Invoke(this, l_args), p_methodName);
		}

		public void StopCoroutine(string p_methodName)
		{
			EngineLoop.StopCoroutines(this, p_methodName);
		}
	}
}
