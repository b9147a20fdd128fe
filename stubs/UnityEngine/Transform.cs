// Stands in for the engine's UnityEngine.Transform (hierarchy and a simple position).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Parent/children links and a position offset from the parent (no rotation or scale maths).</summary>
	public class Transform : Component
	{
		internal readonly List<Transform> m_children = new List<Transform>();
		private Transform m_parent;

		public Vector3 localPosition;

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value); }
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
			set { localPosition = m_parent == null ? value : value - m_parent.position; }
		}

		public void SetParent(Transform p_parent)
		{
			SetParent(p_parent, true);
		}

		/// <summary>Moves this object under another; activation follows the new parent chain.</summary>
		public void SetParent(Transform p_parent, bool p_worldPositionStays)
		{
			if (p_parent == m_parent)
			{
				return;
			}
			Vector3 l_world = position;
			EngineLoop.ChangeHierarchy(gameObject, () =>
			{
				if (m_parent != null)
				{
					m_parent.m_children.Remove(this);
				}
				m_parent = p_parent;
				if (p_parent != null)
				{
					p_parent.m_children.Add(this);
				}
			});
			if (p_worldPositionStays)
			{
				position = l_world;
			}
		}

		public Transform GetChild(int p_index)
		{
			return m_children[p_index];
		}

		public void Translate(float p_x, float p_y, float p_z)
		{
			localPosition += new Vector3(p_x, p_y, p_z);
		}
	}
}
