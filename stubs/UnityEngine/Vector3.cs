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

		public static Vector3 zero => new Vector3(0f, 0f, 0f);

		public void Set(float p_x, float p_y, float p_z)
		{
			x = p_x;
			y = p_y;
			z = p_z;
		}

		/// <summary>
		/// Unity also defines /, unary minus and an approximate ==, which this stub lacks.
		/// </summary>
		public static Vector3 operator +(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z);
		public static Vector3 operator -(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z);
		public static Vector3 operator *(Vector3 p_a, float p_f) => new Vector3(p_a.x * p_f, p_a.y * p_f, p_a.z * p_f);
	}
}
