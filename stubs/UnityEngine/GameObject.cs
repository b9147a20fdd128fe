// Stands in for the engine's UnityEngine.GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A scene object: a transform plus components, active state through its parents.</summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		private Transform m_transform;

		/// <summary>
		/// A plain field, so any int is kept. Unity's layer setter accepts only 0 to 31 and logs an
		/// error for other values.
		/// </summary>
		public int layer;

		public GameObject(string p_name, params Type[] p_components)
		{
			name = p_name;
			EngineLoop.Register(this);
			m_transform = (Transform)AddComponent(typeof(Transform));
			foreach (Type l_type in p_components)
			{
				AddComponent(l_type);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_activeSelf || m_destroyed)
				{
					return false;
				}
				Transform l_parent = m_transform == null ? null : m_transform.parent;
				return l_parent == null || l_parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool p_value)
		{
			if (m_activeSelf == p_value)
			{
				return;
			}
			EngineLoop.ChangeHierarchy(this, () => m_activeSelf = p_value);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Creates the component (non-public constructors too); Awake/OnEnable if active.</summary>
		public Component AddComponent(Type p_type)
		{
			Component l_comp = (Component)Activator.CreateInstance(p_type, true);
			l_comp.m_gameObject = this;
			m_components.Add(l_comp);
			if (activeInHierarchy)
			{
				EngineLoop.Activate(l_comp);
			}
			return l_comp;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type p_type)
		{
			foreach (Component l_comp in m_components)
			{
				if (!l_comp.m_destroyed && p_type.IsInstanceOfType(l_comp))
				{
					return l_comp;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> l_list = new List<T>();
			CollectComponents(l_list, false, true);
			return l_list.ToArray();
		}

		public T GetComponentInChildren<T>(bool p_includeInactive = false)
		{
			T[] l_all = GetComponentsInChildren<T>(p_includeInactive);
			return l_all.Length > 0 ? l_all[0] : default(T);
		}

		/// <summary>Self first, then children depth first; inactive objects only when asked.</summary>
		public T[] GetComponentsInChildren<T>(bool p_includeInactive = false)
		{
			List<T> l_list = new List<T>();
			CollectComponents(l_list, p_includeInactive, false);
			return l_list.ToArray();
		}

		private void CollectComponents<T>(List<T> p_list, bool p_includeInactive, bool p_selfOnly)
		{
			if (!p_selfOnly && !p_includeInactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component l_comp in m_components)
			{
				if (!l_comp.m_destroyed && l_comp is T)
				{
					p_list.Add((T)(object)l_comp);
				}
			}
			if (p_selfOnly)
			{
				return;
			}
			foreach (Transform l_child in m_transform.m_children)
			{
				l_child.gameObject.CollectComponents(p_list, p_includeInactive, false);
			}
		}

		public void SendMessage(string p_methodName, SendMessageOptions p_options)
		{
			SendMessage(p_methodName, null, p_options);
		}

		/// <summary>Calls the named method (any visibility) on every component of an active object.</summary>
		public void SendMessage(string p_methodName, object p_value, SendMessageOptions p_options)
		{
			bool l_found = false;
			if (activeInHierarchy)
			{
				foreach (Component l_comp in m_components.ToArray())
				{
					if (!l_comp.m_destroyed)
					{
						l_found |= EngineLoop.Invoke(l_comp, p_methodName, p_value);
					}
				}
			}
			if (!l_found && p_options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + p_methodName + " has no receiver!");
			}
		}
	}
}
