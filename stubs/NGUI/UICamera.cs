// Stand-in for the UI kit's (NGUI) UICamera: the UI event camera, here only its selection.
using UnityEngine;

/// <summary>Holds the UI object that has the selection (keyboard focus).</summary>
public class UICamera : MonoBehaviour
{
	public static GameObject selectedObject;
}
