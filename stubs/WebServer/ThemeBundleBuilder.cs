// Stands in for the theme bundles of the theme-content server: builds a theme's bundle (a zip) from its ThemeStructure file list.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// Builds the stand-in bundle of a theme: blank PNGs for images, empty entries for sounds and
/// prefabs, a generated layout text for each layouts/*.txt.
/// </summary>
public static class ThemeBundleBuilder
{
	private static uint[] crcTable;

	/// <summary>
	/// The zip bytes of the theme's bundle, or null for an unknown theme.
	/// </summary>
	public static byte[] Build(string p_themeName)
	{
		ThemeStructure l_structure = new ThemeStructure(p_themeName);
		if (l_structure.GetHttpFilesRoot() == null)
		{
			return null;
		}
		byte[] l_png = BlankPng(4, 4);
		using (MemoryStream l_memory = new MemoryStream())
		{
			using (ZipArchive l_zip = new ZipArchive(l_memory, ZipArchiveMode.Create, true))
			{
				foreach (KeyValuePair<string, string> l_file in l_structure.GetFilesDictionary())
				{
					string l_ext = Path.GetExtension(l_file.Value).ToLowerInvariant();
					byte[] l_bytes = new byte[0];
					if (l_ext == ".png" || l_ext == ".jpg")
					{
						l_bytes = l_png;
					}
					else if (l_file.Value.StartsWith("layouts/") && l_ext == ".txt" && l_file.Key.StartsWith(ThemeStructure.LAYOUT_IDENTIFIER_PREFIX))
					{
						int l_index = int.Parse(l_file.Key.Substring(ThemeStructure.LAYOUT_IDENTIFIER_PREFIX.Length));
						l_bytes = Encoding.UTF8.GetBytes(Layout(l_index));
					}
					using (Stream l_entry = l_zip.CreateEntry(l_file.Value).Open())
					{
						l_entry.Write(l_bytes, 0, l_bytes.Length);
					}
				}
			}
			return l_memory.ToArray();
		}
	}

	/// <summary>
	/// Layout p_index (from 1): "x,y,z" a line, half-tile units, layer z from 0. Kind = (index-1)%4:
	/// flat rectangle, pyramid shrinking one tile a side per layer, pyramid of tiles set on four
	/// below, frame with a tile on each corner; size from s = (index-1)/4: w = 4 + s%7, h = 2 + s/3.
	/// Kept to an even count of at most 144 by dropping the last (topmost) tiles.
	/// </summary>
	public static string Layout(int p_index)
	{
		int l_kind = (p_index - 1) % 4;
		int l_s = (p_index - 1) / 4;
		int l_w = 4 + l_s % 7;
		int l_h = 2 + l_s / 3;
		List<string> l_tiles = new List<string>();
		System.Action<int, int, int> l_add = (x, y, z) => l_tiles.Add((2 * x + 1) + "," + (2 * y + 1) + "," + z);
		if (l_kind == 0)
		{
			Rectangle(l_add, 0, 0, l_w, l_h, 0);
		}
		else if (l_kind == 1)
		{
			for (int l_z = 0; l_w - 2 * l_z > 0 && l_h + 1 - 2 * l_z > 0; l_z++)
			{
				Rectangle(l_add, l_z, l_z, l_w - 2 * l_z, l_h + 1 - 2 * l_z, l_z);
			}
		}
		else if (l_kind == 2)
		{
			// layer z is shifted half a tile per layer, so a tile lies on four below
			for (int l_z = 0; l_w - l_z > 0 && l_h + 1 - l_z > 0; l_z++)
			{
				for (int l_y = 0; l_y < l_h + 1 - l_z; l_y++)
				{
					for (int l_x = 0; l_x < l_w - l_z; l_x++)
					{
						l_tiles.Add((2 * l_x + 1 + l_z) + "," + (2 * l_y + 1 + l_z) + "," + l_z);
					}
				}
			}
		}
		else
		{
			int l_fw = l_w + 2;
			int l_fh = l_h + 2;
			for (int l_y = 0; l_y < l_fh; l_y++)
			{
				for (int l_x = 0; l_x < l_fw; l_x++)
				{
					if (l_y == 0 || l_y == l_fh - 1 || l_x == 0 || l_x == l_fw - 1)
					{
						l_add(l_x, l_y, 0);
					}
				}
			}
			l_add(0, 0, 1);
			l_add(l_fw - 1, 0, 1);
			l_add(0, l_fh - 1, 1);
			l_add(l_fw - 1, l_fh - 1, 1);
		}
		int l_count = System.Math.Min(144, l_tiles.Count) & ~1;
		return string.Join("\n", l_tiles.GetRange(0, l_count));
	}

	private static void Rectangle(System.Action<int, int, int> p_add, int p_x, int p_y, int p_w, int p_h, int p_z)
	{
		for (int l_y = 0; l_y < p_h; l_y++)
		{
			for (int l_x = 0; l_x < p_w; l_x++)
			{
				p_add(p_x + l_x, p_y + l_y, p_z);
			}
		}
	}

	/// <summary>
	/// A white RGBA PNG of the given size.
	/// </summary>
	public static byte[] BlankPng(int p_width, int p_height)
	{
		byte[] l_raw = new byte[p_height * (1 + 4 * p_width)];
		for (int l_i = 0; l_i < l_raw.Length; l_i++)
		{
			l_raw[l_i] = (l_i % (1 + 4 * p_width) == 0) ? (byte)0 : (byte)255;
		}
		byte[] l_packed;
		using (MemoryStream l_memory = new MemoryStream())
		{
			using (ZLibStream l_zlib = new ZLibStream(l_memory, CompressionLevel.Optimal, true))
			{
				l_zlib.Write(l_raw, 0, l_raw.Length);
			}
			l_packed = l_memory.ToArray();
		}
		using (MemoryStream l_png = new MemoryStream())
		{
			l_png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] l_header = new byte[13];
			WriteInt(l_header, 0, (uint)p_width);
			WriteInt(l_header, 4, (uint)p_height);
			l_header[8] = 8;	// bit depth
			l_header[9] = 6;	// RGBA
			WriteChunk(l_png, "IHDR", l_header);
			WriteChunk(l_png, "IDAT", l_packed);
			WriteChunk(l_png, "IEND", new byte[0]);
			return l_png.ToArray();
		}
	}

	private static void WriteChunk(Stream p_stream, string p_type, byte[] p_data)
	{
		byte[] l_chunk = new byte[12 + p_data.Length];
		WriteInt(l_chunk, 0, (uint)p_data.Length);
		Encoding.ASCII.GetBytes(p_type, 0, 4, l_chunk, 4);
		p_data.CopyTo(l_chunk, 8);
		WriteInt(l_chunk, 8 + p_data.Length, Crc32(l_chunk, 4, 4 + p_data.Length));
		p_stream.Write(l_chunk, 0, l_chunk.Length);
	}

	private static void WriteInt(byte[] p_buffer, int p_offset, uint p_value)
	{
		p_buffer[p_offset] = (byte)(p_value >> 24);
		p_buffer[p_offset + 1] = (byte)(p_value >> 16);
		p_buffer[p_offset + 2] = (byte)(p_value >> 8);
		p_buffer[p_offset + 3] = (byte)p_value;
	}

	private static uint Crc32(byte[] p_data, int p_offset, int p_count)
	{
		if (crcTable == null)
		{
			uint[] l_table = new uint[256];
			for (uint l_n = 0; l_n < 256; l_n++)
			{
				uint l_c = l_n;
				for (int l_k = 0; l_k < 8; l_k++)
				{
					l_c = (l_c & 1) != 0 ? 0xEDB88320u ^ (l_c >> 1) : l_c >> 1;
				}
				l_table[l_n] = l_c;
			}
			crcTable = l_table;
		}
		uint l_crc = 0xFFFFFFFFu;
		for (int l_i = p_offset; l_i < p_offset + p_count; l_i++)
		{
			l_crc = crcTable[(l_crc ^ p_data[l_i]) & 0xFF] ^ (l_crc >> 8);
		}
		return l_crc ^ 0xFFFFFFFFu;
	}
}
