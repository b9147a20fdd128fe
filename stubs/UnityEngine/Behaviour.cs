// Stands in for the engine's UnityEngine.Behaviour (a component that can be enabled).
namespace UnityEngine
{
	/// <summary>A component with an enabled flag; toggling it sends OnEnable/OnDisable when active.</summary>
	public class Behaviour : Component
	{
		private bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				EngineLoop.RefreshRunning(this);
			}
		}
	}
}
