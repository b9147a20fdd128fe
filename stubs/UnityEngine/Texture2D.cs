// Stands in for the engine's UnityEngine.Texture2D (size read from PNG/JPEG bytes, no pixels decoded).
namespace UnityEngine
{
	/// <summary>An image: reads width/height from the PNG (or JPEG) header.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int p_width, int p_height)
		{
			width = p_width;
			height = p_height;
		}

		/// <summary>Takes the encoded image; false (size unchanged) when it is neither PNG nor JPEG.</summary>
		public bool LoadImage(byte[] p_data)
		{
			if (p_data == null)
			{
				return false;
			}
			if (p_data.Length >= 24 && p_data[0] == 0x89 && p_data[1] == 'P' && p_data[2] == 'N' && p_data[3] == 'G')
			{
				width = BigEndian(p_data, 16, 4);
				height = BigEndian(p_data, 20, 4);
				return true;
			}
			// JPEG: look for a start-of-frame segment
			for (int l_i = 2; p_data.Length > 3 && p_data[0] == 0xFF && p_data[1] == 0xD8 && l_i + 9 < p_data.Length; l_i += 2 + BigEndian(p_data, l_i + 2, 2))
			{
				byte l_marker = p_data[l_i + 1];
				if (l_marker >= 0xC0 && l_marker <= 0xC3)
				{
					height = BigEndian(p_data, l_i + 5, 2);
					width = BigEndian(p_data, l_i + 7, 2);
					return true;
				}
			}
			return false;
		}

		private static int BigEndian(byte[] p_data, int p_offset, int p_count)
		{
			int l_value = 0;
			for (int l_i = 0; l_i < p_count; l_i++)
			{
				l_value = (l_value << 8) | p_data[p_offset + l_i];
			}
			return l_value;
		}
	}
}
