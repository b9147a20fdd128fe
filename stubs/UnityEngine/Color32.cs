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

		private static byte ToByte(float p_v) => (byte)Mathf.RoundToInt(Mathf.Clamp01(p_v) * 255f);

		public static implicit operator Color32(Color p_c) => new Color32(ToByte(p_c.r), ToByte(p_c.g), ToByte(p_c.b), ToByte(p_c.a));
		public static implicit operator Color(Color32 p_c) => new Color(p_c.r / 255f, p_c.g / 255f, p_c.b / 255f, p_c.a / 255f);

		public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
	}
}
