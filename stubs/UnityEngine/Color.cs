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

		public Color(float p_r, float p_g, float p_b) : this(p_r, p_g, p_b, 1f)
		{
		}

		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color black => new Color(0f, 0f, 0f, 1f);
		public static Color clear => new Color(0f, 0f, 0f, 0f);
		public static Color red => new Color(1f, 0f, 0f, 1f);
		public static Color green => new Color(0f, 1f, 0f, 1f);
		public static Color blue => new Color(0f, 0f, 1f, 1f);

		public static Color Lerp(Color p_a, Color p_b, float p_t)
		{
			float l_t = Mathf.Clamp01(p_t);
			return new Color(p_a.r + (p_b.r - p_a.r) * l_t, p_a.g + (p_b.g - p_a.g) * l_t, p_a.b + (p_b.b - p_a.b) * l_t, p_a.a + (p_b.a - p_a.a) * l_t);
		}

		public static Color operator *(Color p_a, Color p_b) => new Color(p_a.r * p_b.r, p_a.g * p_b.g, p_a.b * p_b.b, p_a.a * p_b.a);
		public static Color operator *(Color p_a, float p_f) => new Color(p_a.r * p_f, p_a.g * p_f, p_a.b * p_f, p_a.a * p_f);
		public static Color operator +(Color p_a, Color p_b) => new Color(p_a.r + p_b.r, p_a.g + p_b.g, p_a.b + p_b.b, p_a.a + p_b.a);
		public static bool operator ==(Color p_a, Color p_b) => p_a.r == p_b.r && p_a.g == p_b.g && p_a.b == p_b.b && p_a.a == p_b.a;
		public static bool operator !=(Color p_a, Color p_b) => !(p_a == p_b);
		public static implicit operator Vector4(Color p_c) => new Vector4(p_c.r, p_c.g, p_c.b, p_c.a);
		public static implicit operator Color(Vector4 p_v) => new Color(p_v.x, p_v.y, p_v.z, p_v.w);

		public override bool Equals(object p_other) => p_other is Color && this == (Color)p_other;
		public override int GetHashCode() => ((Vector4)this).GetHashCode();
		public override string ToString() => "RGBA(" + r.ToString("F3") + ", " + g.ToString("F3") + ", " + b.ToString("F3") + ", " + a.ToString("F3") + ")";
	}
}
