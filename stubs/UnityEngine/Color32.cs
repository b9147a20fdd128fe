// Stands in for the engine's UnityEngine.Color32.
namespace UnityEngine
{
	/// <summary>An RGBA colour with byte components.</summary>
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte p_r, byte p_g, byte p_b, byte p_a)
		{
			r = p_r;
			g = p_g;
			b = p_b;
			a = p_a;
		}
	}
}
