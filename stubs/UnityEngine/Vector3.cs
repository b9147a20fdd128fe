// Stands in for the engine's UnityEngine.Vector3.
namespace UnityEngine
{
	/// <summary>A 3D vector.</summary>
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float p_x, float p_y, float p_z)
		{
			x = p_x;
			y = p_y;
			z = p_z;
		}

		public Vector3(float p_x, float p_y) : this(p_x, p_y, 0f)
		{
		}

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);

		public float magnitude => Mathf.Sqrt(x * x + y * y + z * z);

		public void Set(float p_x, float p_y, float p_z)
		{
			x = p_x;
			y = p_y;
			z = p_z;
		}

		public static float Distance(Vector3 p_a, Vector3 p_b) => (p_a - p_b).magnitude;
		public static Vector3 Scale(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x * p_b.x, p_a.y * p_b.y, p_a.z * p_b.z);
		public static Vector3 Lerp(Vector3 p_a, Vector3 p_b, float p_t) => p_a + (p_b - p_a) * Mathf.Clamp01(p_t);

		public static Vector3 operator +(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z);
		public static Vector3 operator -(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z);
		public static Vector3 operator -(Vector3 p_a) => new Vector3(-p_a.x, -p_a.y, -p_a.z);
		public static Vector3 operator *(Vector3 p_a, float p_f) => new Vector3(p_a.x * p_f, p_a.y * p_f, p_a.z * p_f);
		public static Vector3 operator *(float p_f, Vector3 p_a) => p_a * p_f;
		public static Vector3 operator /(Vector3 p_a, float p_f) => new Vector3(p_a.x / p_f, p_a.y / p_f, p_a.z / p_f);
		public static bool operator ==(Vector3 p_a, Vector3 p_b) => (p_a - p_b).magnitude < 1E-05f;
		public static bool operator !=(Vector3 p_a, Vector3 p_b) => !(p_a == p_b);

		public override bool Equals(object p_other) => p_other is Vector3 && this == (Vector3)p_other;
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		public override string ToString() => "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")";
	}
}
