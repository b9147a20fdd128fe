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

		/// <summary>
		/// Unlike Unity's Vector4, this stub has no /, unary minus or == operator.
		/// </summary>
		public static Vector4 operator +(Vector4 p_a, Vector4 p_b) => new Vector4(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z, p_a.w + p_b.w);
		public static Vector4 operator -(Vector4 p_a, Vector4 p_b) => new Vector4(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z, p_a.w - p_b.w);
		public static Vector4 operator *(Vector4 p_a, float p_f) => new Vector4(p_a.x * p_f, p_a.y * p_f, p_a.z * p_f, p_a.w * p_f);
	}
}
