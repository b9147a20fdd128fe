// Stands in for the engine's UnityEngine.Renderer (nothing is drawn).
namespace UnityEngine
{
	/// <summary>Holds the material of its object.</summary>
	public class Renderer : Component
	{
		public Material material;
		public bool enabled = true;
	}
}
