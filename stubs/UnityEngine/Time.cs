// Stands in for the engine's UnityEngine.Time.
namespace UnityEngine
{
	/// <summary>Game time, advanced by EngineLoop.Step.</summary>
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float p_deltaTime)
		{
			deltaTime = p_deltaTime;
			time += p_deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			frameCount = 0;
		}
	}
}
