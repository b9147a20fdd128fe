// Stands in for the engine's UnityEngine.Rect.
namespace UnityEngine
{
	/// <summary>A rectangle: position and size.</summary>
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float p_x, float p_y, float p_width, float p_height)
		{
			x = p_x;
			y = p_y;
			width = p_width;
			height = p_height;
		}

		public float xMin => x;
		public float yMin => y;
		public float xMax => x + width;
		public float yMax => y + height;
		public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);

		public bool Contains(Vector2 p_point) => p_point.x >= xMin && p_point.x < xMax && p_point.y >= yMin && p_point.y < yMax;

		public override string ToString() => "(x:" + x.ToString("F2") + ", y:" + y.ToString("F2") + ", width:" + width.ToString("F2") + ", height:" + height.ToString("F2") + ")";
	}
}
