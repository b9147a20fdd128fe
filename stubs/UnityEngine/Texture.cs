// Stands in for the engine's UnityEngine.Texture.
namespace UnityEngine
{
	/// <summary>Base of textures: a pixel size.</summary>
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
}
