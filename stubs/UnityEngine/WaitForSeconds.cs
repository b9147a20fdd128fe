// Stands in for the engine's UnityEngine.WaitForSeconds.
namespace UnityEngine
{
	/// <summary>Suspends a coroutine for the given game-time seconds.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float p_seconds)
		{
			m_seconds = p_seconds;
		}
	}
}
