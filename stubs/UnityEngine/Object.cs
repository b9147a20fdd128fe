// Stands in for the engine's UnityEngine.Object (base of all engine objects).
namespace UnityEngine
{
	/// <summary>Base of engine objects: a name, destruction, and "== null" once destroyed.</summary>
	public class Object
	{
		private string m_name;
		internal bool m_destroyed;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>Destroys the object at the end of the current frame.</summary>
		public static void Destroy(Object p_obj)
		{
			EngineLoop.ScheduleDestroy(p_obj);
		}

		/// <summary>Destroys the object now.</summary>
		public static void DestroyImmediate(Object p_obj)
		{
			EngineLoop.DestroyNow(p_obj);
		}

		public static void DontDestroyOnLoad(Object p_obj)
		{
		}

		private static bool IsNull(Object p_obj)
		{
			return ReferenceEquals(p_obj, null) || p_obj.m_destroyed;
		}

		public static implicit operator bool(Object p_obj)
		{
			return !IsNull(p_obj);
		}

		public static bool operator ==(Object p_a, Object p_b)
		{
			bool l_aNull = IsNull(p_a);
			bool l_bNull = IsNull(p_b);
			if (l_aNull || l_bNull)
			{
				return l_aNull && l_bNull;
			}
			return ReferenceEquals(p_a, p_b);
		}

		public static bool operator !=(Object p_a, Object p_b)
		{
			return !(p_a == p_b);
		}

		public override bool Equals(object p_other)
		{
			return (p_other == null || p_other is Object) && this == (Object)p_other;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}
	}
}
