// Stands in for the engine's UnityEngine.Component.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A part attached to a GameObject; keeps its lifecycle state for the frame loop.</summary>
	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken;
		internal bool m_running;
		internal bool m_started;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject.transform; }
		}

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type p_type)
		{
			return m_gameObject.GetComponent(p_type);
		}

		public Component GetComponent(string p_type)
		{
			return m_gameObject.GetComponent(p_type);
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool p_includeInactive = false)
		{
			return m_gameObject.GetComponentsInChildren<T>(p_includeInactive);
		}

		public void SendMessage(string p_methodName)
		{
			m_gameObject.SendMessage(p_methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string p_methodName, object p_value)
		{
			m_gameObject.SendMessage(p_methodName, p_value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string p_methodName, SendMessageOptions p_options)
		{
			m_gameObject.SendMessage(p_methodName, null, p_options);
		}

		public void SendMessage(string p_methodName, object p_value, SendMessageOptions p_options)
		{
			m_gameObject.SendMessage(p_methodName, p_value, p_options);
		}

		public void BroadcastMessage(string p_methodName, object p_value = null, SendMessageOptions p_options = SendMessageOptions.RequireReceiver)
		{
			m_gameObject.BroadcastMessage(p_methodName, p_value, p_options);
		}
	}
}
