// Stands in for the engine's UnityEngine.Vector4.
namespace UnityEngine
{
	/// <summary>A 4D vector.</summary>
	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float p_x, float p_y, float p_z, float p_w)
		{
			x = p_x;
			y = p_y;
			z = p_z;
			w = p_w;
		}

		public static Vector4 zero => new Vector4(0f, 0f, 0f, 0f);
		public static Vector4 one => new Vector4(1f, 1f, 1f, 1f);

		public float magnitude => Mathf.Sqrt(x * x + y * y + z * z + w * w);

		public void Set(float p_x, float p_y, float p_z, float p_w)
		{
			x = p_x;
			y = p_y;
			z = p_z;
			w = p_w;
		}

		public static float Distance(Vector4 p_a, Vector4 p_b) => (p_a - p_b).magnitude;
		public static Vector4 Scale(Vector4 p_a, Vector4 p_b) => new Vector4(p_a.x * p_b.x, p_a.y * p_b.y, p_a.z * p_b.z, p_a.w * p_b.w);

		public static Vector4 operator +(Vector4 p_a, Vector4 p_b) => new Vector4(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z, p_a.w + p_b.w);
		public static Vector4 operator -(Vector4 p_a, Vector4 p_b) => new Vector4(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z, p_a.w - p_b.w);
		public static Vector4 operator *(Vector4 p_a, float p_f) => new Vector4(p_a.x * p_f, p_a.y * p_f, p_a.z * p_f, p_a.w * p_f);
		public static Vector4 operator /(Vector4 p_a, float p_f) => new Vector4(p_a.x / p_f, p_a.y / p_f, p_a.z / p_f, p_a.w / p_f);
		public static bool operator ==(Vector4 p_a, Vector4 p_b) => (p_a - p_b).magnitude < 1E-05f;
		public static bool operator !=(Vector4 p_a, Vector4 p_b) => !(p_a == p_b);
		public static implicit operator Vector4(Vector3 p_v) => new Vector4(p_v.x, p_v.y, p_v.z, 0f);
		public static implicit operator Vector3(Vector4 p_v) => new Vector3(p_v.x, p_v.y, p_v.z);

		public override bool Equals(object p_other) => p_other is Vector4 && this == (Vector4)p_other;
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		public override string ToString() => "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ", " + w.ToString("F1") + ")";
	}
}
