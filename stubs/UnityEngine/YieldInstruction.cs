// Stands in for the engine's UnityEngine.YieldInstruction.
namespace UnityEngine
{
	/// <summary>Base of the engine's yield values.</summary>
	public class YieldInstruction
	{
	}
}
