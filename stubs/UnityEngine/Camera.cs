// Stands in for the engine's UnityEngine.Camera (orthographic projection maths only).
namespace UnityEngine
{
	/// <summary>Orthographic camera: world/screen conversion from its position, orthographicSize and pixel size.</summary>
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		/// <summary>Half of the visible height in world units.</summary>
		public float orthographicSize = 5f;
		public int pixelWidth = 1024;
		public int pixelHeight = 768;

		public Vector3 WorldToScreenPoint(Vector3 p_world)
		{
			Vector3 l_cam = transform.position;
			float l_pixelsPerUnit = pixelHeight / (2f * orthographicSize);
			return new Vector3(pixelWidth / 2f + (p_world.x - l_cam.x) * l_pixelsPerUnit, pixelHeight / 2f + (p_world.y - l_cam.y) * l_pixelsPerUnit, p_world.z - l_cam.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p_screen)
		{
			Vector3 l_cam = transform.position;
			float l_unitsPerPixel = 2f * orthographicSize / pixelHeight;
			return new Vector3(l_cam.x + (p_screen.x - pixelWidth / 2f) * l_unitsPerPixel, l_cam.y + (p_screen.y - pixelHeight / 2f) * l_unitsPerPixel, l_cam.z + p_screen.z);
		}
	}
}
