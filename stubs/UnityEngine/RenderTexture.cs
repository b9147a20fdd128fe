// Stands in for the engine's UnityEngine.RenderTexture.
namespace UnityEngine
{
	/// <summary>A render target; active is the current one (null = screen).</summary>
	public class RenderTexture : Texture
	{
		public static RenderTexture active;
	}
}
