// Stand-in for the UI kit's (NGUI) NGUITools helpers.
using UnityEngine;

/// <summary>Helpers of the UI kit.</summary>
public static class NGUITools
{
	/// <summary>Activates or deactivates p_go.</summary>
	public static void SetActive(GameObject p_go, bool p_state)
	{
		if (p_go != null)
		{
			p_go.SetActive(p_state);
		}
	}
}
