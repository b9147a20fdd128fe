// Stands in for the engine's UnityEngine.SendMessageOptions.
namespace UnityEngine
{
	/// <summary>Whether SendMessage logs an error when nothing receives it.</summary>
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
