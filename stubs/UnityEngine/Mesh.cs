// Stands in for the engine's UnityEngine.Mesh (vertex data arrays only).
namespace UnityEngine
{
	/// <summary>Vertex arrays and triangle indices; Clear empties them.</summary>
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Color32[] colors32 = new Color32[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public int[] triangles = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			tangents = new Vector4[0];
			colors32 = new Color32[0];
			uv = new Vector2[0];
			uv2 = new Vector2[0];
			triangles = new int[0];
		}
	}
}
