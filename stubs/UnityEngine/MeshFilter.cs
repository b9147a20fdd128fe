// Stands in for the engine's UnityEngine.MeshFilter.
namespace UnityEngine
{
	/// <summary>Holds the mesh of its object.</summary>
	public class MeshFilter : Component
	{
		public Mesh mesh;
	}
}
