// Stands in for the engine's UnityEngine.AudioClip (no sound is played).
namespace UnityEngine
{
	/// <summary>A named sound asset.</summary>
	public class AudioClip : Object
	{
	}
}
