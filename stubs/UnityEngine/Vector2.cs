// Stands in for the engine's UnityEngine.Vector2.
namespace UnityEngine
{
	/// <summary>A 2D vector.</summary>
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float p_x, float p_y)
		{
			x = p_x;
			y = p_y;
		}

		public static Vector2 zero => new Vector2(0f, 0f);
		public static Vector2 one => new Vector2(1f, 1f);

		public void Set(float p_x, float p_y)
		{
			x = p_x;
			y = p_y;
		}

		public static Vector2 operator +(Vector2 p_a, Vector2 p_b) => new Vector2(p_a.x + p_b.x, p_a.y + p_b.y);
		public static Vector2 operator -(Vector2 p_a, Vector2 p_b) => new Vector2(p_a.x - p_b.x, p_a.y - p_b.y);
		public static Vector2 operator *(Vector2 p_a, float p_f) => new Vector2(p_a.x * p_f, p_a.y * p_f);
		public static Vector2 operator /(Vector2 p_a, float p_f) => new Vector2(p_a.x / p_f, p_a.y / p_f);
		public static bool operator ==(Vector2 p_a, Vector2 p_b) => p_a.x == p_b.x && p_a.y == p_b.y;
		public static bool operator !=(Vector2 p_a, Vector2 p_b) => !(p_a == p_b);
		public static implicit operator Vector3(Vector2 p_v) => new Vector3(p_v.x, p_v.y, 0f);
		public static implicit operator Vector2(Vector3 p_v) => new Vector2(p_v.x, p_v.y);

		public override bool Equals(object p_other) => p_other is Vector2 && this == (Vector2)p_other;
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
		public override string ToString() => "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")";
	}
}
