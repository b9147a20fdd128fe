// Stands in for the engine's UnityEngine.Rendering.RenderQueue.
namespace UnityEngine.Rendering
{
	/// <summary>Standard render queue values.</summary>
	public enum RenderQueue
	{
		Background = 1000,
		Geometry = 2000,
		AlphaTest = 2450,
		GeometryLast = 2500,
		Transparent = 3000,
		Overlay = 4000
	}
}
