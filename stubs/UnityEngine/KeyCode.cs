// Stands in for the engine's UnityEngine.KeyCode.
namespace UnityEngine
{
	/// <summary>Keyboard keys (same numbers as the engine).</summary>
	public enum KeyCode
	{
		Escape = 27
	}
}
