// Stands in for the engine's UnityEngine.Material (property values only, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A shader plus named colour/texture properties and a render queue.</summary>
	public class Material : Object
	{
		private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

		public Shader shader;
		public int renderQueue = 2000;

		public Material(Shader p_shader)
		{
			shader = p_shader;
			name = p_shader != null ? p_shader.name : "";
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string p_name, Color p_value)
		{
			m_colors[p_name] = p_value;
		}

		public Color GetColor(string p_name)
		{
			Color l_value;
			return m_colors.TryGetValue(p_name, out l_value) ? l_value : Color.white;
		}

		public void SetTexture(string p_name, Texture p_value)
		{
			m_textures[p_name] = p_value;
		}
	}
}
