// Stands in for the engine's UnityEngine.Color.
namespace UnityEngine
{
	/// <summary>An RGBA colour with float components (0..1).</summary>
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float p_r, float p_g, float p_b, float p_a)
		{
			r = p_r;
			g = p_g;
			b = p_b;
			a = p_a;
		}

		public static Color white => new Color(1f, 1f, 1f, 1f);
	}
}
