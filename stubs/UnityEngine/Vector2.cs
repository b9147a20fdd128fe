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

		public void Set(float p_x, float p_y)
		{
			x = p_x;
			y = p_y;
		}
	}
}
