// Stands in for the engine's UnityEngine.Shader.
namespace UnityEngine
{
	/// <summary>A shader known only by its name.</summary>
	public class Shader : Object
	{
		/// <summary>Gives a shader of that name (every name exists here).</summary>
		public static Shader Find(string p_name)
		{
			return new Shader { name = p_name };
		}
	}
}
