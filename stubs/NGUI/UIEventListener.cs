// Stand-in for the UI kit's (NGUI) UIEventListener: delegates called on UI events of an object.
using UnityEngine;

/// <summary>Per-object event delegates; an "OnClick" message to the object calls onClick.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	private void OnClick()
	{
		if (onClick != null)
		{
			onClick(gameObject);
		}
	}

	/// <summary>The listener of p_go, added when it has none.</summary>
	public static UIEventListener Get(GameObject p_go)
	{
		UIEventListener l_listener = p_go.GetComponent<UIEventListener>();
		if (l_listener == null)
		{
			l_listener = p_go.AddComponent<UIEventListener>();
		}
		return l_listener;
	}
}
