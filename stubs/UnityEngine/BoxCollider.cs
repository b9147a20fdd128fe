// Stands in for the engine's UnityEngine.BoxCollider.
namespace UnityEngine
{
	/// <summary>A box collider that can be switched on and off (no physics here).</summary>
	public class BoxCollider : Component
	{
		public bool enabled = true;
	}
}
