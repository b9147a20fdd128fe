// Stands in for the engine's UnityEngine.ExecuteInEditMode attribute.
using System;

namespace UnityEngine
{
	/// <summary>Marks a script that also runs in the editor (no effect here).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
