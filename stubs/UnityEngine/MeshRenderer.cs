// Stands in for the engine's UnityEngine.MeshRenderer.
namespace UnityEngine
{
	/// <summary>The renderer of a mesh object.</summary>
	public class MeshRenderer : Renderer
	{
	}
}
