// Stands in for the engine's UnityEngine.Component.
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

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public void SendMessage(string p_methodName, SendMessageOptions p_options)
		{
			m_gameObject.SendMessage(p_methodName, null, p_options);
		}
	}
}
