// Stands in for the engine's UnityEngine.Input (keys and mouse pressed by the host for one frame).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Keyboard and mouse state; the host presses a key or clicks a point for the next frame.</summary>
	public static class Input
	{
		private static readonly HashSet<KeyCode> s_pendingKeys = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		private static bool s_pendingClick;
		private static bool s_click;
		private static Vector3 s_pendingPosition;

		public static Vector3 mousePosition { get; private set; }

		/// <summary>GetKey/GetKeyDown answer true for this key during the next Step only.</summary>
		public static void PressKey(KeyCode p_key)
		{
			s_pendingKeys.Add(p_key);
		}

		/// <summary>GetMouseButtonDown(0) answers true with mousePosition at this point during the next Step only.</summary>
		public static void ClickAt(Vector3 p_screenPoint)
		{
			s_pendingClick = true;
			s_pendingPosition = p_screenPoint;
		}

		public static bool GetKey(KeyCode p_key)
		{
			return s_keys.Contains(p_key);
		}

		public static bool GetMouseButtonDown(int p_button)
		{
			return p_button == 0 && s_click;
		}

		internal static void BeginFrame()
		{
			s_keys.UnionWith(s_pendingKeys);
			s_pendingKeys.Clear();
			if (s_pendingClick)
			{
				s_click = true;
				s_pendingClick = false;
				mousePosition = s_pendingPosition;
			}
		}

		internal static void EndFrame()
		{
			s_keys.Clear();
			s_click = false;
		}

		internal static void Reset()
		{
			EndFrame();
			s_pendingKeys.Clear();
			s_pendingClick = false;
			mousePosition = Vector3.zero;
		}
	}
}
