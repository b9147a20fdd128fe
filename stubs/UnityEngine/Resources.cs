// Stands in for the engine's UnityEngine.Resources (files in Resources/ beside the game assembly).
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>Loads Resources/&lt;path&gt;.png as Texture2D and Resources/&lt;path&gt;.txt as TextAsset.</summary>
	public static class Resources
	{
		public static Object Load(string p_path, Type p_type)
		{
			string l_base = Path.Combine(AppContext.BaseDirectory, "Resources", p_path);
			string l_name = Path.GetFileName(p_path);
			if (p_type.IsAssignableFrom(typeof(Texture2D)) && File.Exists(l_base + ".png"))
			{
				Texture2D l_texture = new Texture2D(2, 2);
				l_texture.LoadImage(File.ReadAllBytes(l_base + ".png"));
				l_texture.name = l_name;
				return l_texture;
			}
			if (p_type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(l_base + ".txt"))
			{
				return new TextAsset(File.ReadAllBytes(l_base + ".txt")) { name = l_name };
			}
			return null;
		}

		public static void UnloadUnusedAssets()
		{
		}
	}
}
