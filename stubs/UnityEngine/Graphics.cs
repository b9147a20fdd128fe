// Stands in for the engine's UnityEngine.Graphics (nothing is drawn).
namespace UnityEngine
{
	/// <summary>Drawing calls; no-ops without rendering.</summary>
	public static class Graphics
	{
		public static void Blit(Texture p_source, RenderTexture p_dest)
		{
		}
	}
}
