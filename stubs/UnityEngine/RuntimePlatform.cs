// Stands in for the engine's UnityEngine.RuntimePlatform.
namespace UnityEngine
{
	/// <summary>Platforms the game may run on (same numbers as the engine).</summary>
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		WSAPlayerX86 = 18,
		WSAPlayerX64 = 19,
		WSAPlayerARM = 20
	}
}
