// Stands in for the engine's UnityEngine.KeyCode.
namespace UnityEngine
{
	/// <summary>Keyboard keys (same numbers as the engine).</summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Mouse0 = 323
	}
}
