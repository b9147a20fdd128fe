/*
 * Unity component with an empty handler for application quit.
 */
using UnityEngine;

public class GlobalLastScriptForExit : MonoBehaviour
{
	private void OnApplicationQuit()
	{
	}
}
