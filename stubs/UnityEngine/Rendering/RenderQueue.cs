// Stands in for the engine's UnityEngine.Rendering.RenderQueue.
namespace UnityEngine.Rendering
{
	/// <summary>The standard render queue value the game uses.</summary>
	public enum RenderQueue
	{
		Geometry = 2000
	}
}
