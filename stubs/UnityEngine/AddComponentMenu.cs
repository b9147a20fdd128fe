// Stands in for the engine's UnityEngine.AddComponentMenu attribute.
using System;

namespace UnityEngine
{
	/// <summary>Editor menu path of a script (no effect here).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string p_menuName)
		{
		}
	}
}
