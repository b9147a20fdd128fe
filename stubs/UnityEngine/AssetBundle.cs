// Stands in for the engine's UnityEngine.AssetBundle; the stand-in bundle format is a zip archive.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// A zip whose entries are relative file paths. LoadAsset gives a Texture2D for .png/.jpg, an
	/// AudioClip for .ogg/.wav/.mp3, a TextAsset for .txt/.json and a plain Object otherwise, named
	/// after the file name without extension.
	/// </summary>
	public class AssetBundle : Object
	{
		private ZipArchive _archive;
		private readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		private AssetBundle(ZipArchive p_archive)
		{
			_archive = p_archive;
		}

		/// <summary>The bundle in p_binary, or null when it is not a zip.</summary>
		public static AssetBundle LoadFromMemory(byte[] p_binary)
		{
			try
			{
				return new AssetBundle(new ZipArchive(new MemoryStream(p_binary, false), ZipArchiveMode.Read));
			}
			catch (Exception l_e)
			{
				Debug.LogError("AssetBundle: the data is not a bundle (" + l_e.Message + ")");
				return null;
			}
		}

		public Object LoadAsset(string p_name)
		{
			return LoadAsset(p_name, typeof(Object));
		}

		/// <summary>The asset of entry p_name (full path, path without extension, file name, or file name without extension), if of type p_type.</summary>
		public Object LoadAsset(string p_name, Type p_type)
		{
			string l_entryName = FindEntry(p_name);
			if (l_entryName == null)
			{
				return null;
			}
			Object l_asset;
			if (!_loaded.TryGetValue(l_entryName, out l_asset))
			{
				l_asset = CreateAsset(_archive.GetEntry(l_entryName));
				_loaded[l_entryName] = l_asset;
			}
			return p_type == null || p_type.IsInstanceOfType(l_asset) ? l_asset : null;
		}

		/// <summary>Closes the bundle; with true, also destroys the assets loaded from it.</summary>
		public void Unload(bool p_unloadAllLoadedObjects)
		{
			if (p_unloadAllLoadedObjects)
			{
				foreach (Object l_asset in _loaded.Values)
				{
					DestroyImmediate(l_asset);
				}
			}
			_loaded.Clear();
			if (_archive != null)
			{
				_archive.Dispose();
				_archive = null;
			}
		}

		private string FindEntry(string p_name)
		{
			if (_archive == null || string.IsNullOrEmpty(p_name))
			{
				return null;
			}
			string l_wanted = p_name.Replace('\\', '/').TrimStart('/').ToLowerInvariant();
			string l_found = null;
			foreach (ZipArchiveEntry l_entry in _archive.Entries)
			{
				string l_path = l_entry.FullName.ToLowerInvariant();
				if (l_path == l_wanted)
				{
					return l_entry.FullName;
				}
				string l_file = Path.GetFileName(l_path);
				if (l_found == null && l_file.Length > 0 && (StripExtension(l_path) == l_wanted || l_file == l_wanted || Path.GetFileNameWithoutExtension(l_file) == l_wanted))
				{
					l_found = l_entry.FullName;
				}
			}
			return l_found;
		}

		private static string StripExtension(string p_path)
		{
			return p_path.Substring(0, p_path.Length - Path.GetExtension(p_path).Length);
		}

		private static Object CreateAsset(ZipArchiveEntry p_entry)
		{
			byte[] l_bytes;
			using (Stream l_stream = p_entry.Open())
			using (MemoryStream l_memory = new MemoryStream())
			{
				l_stream.CopyTo(l_memory);
				l_bytes = l_memory.ToArray();
			}
			string l_name = Path.GetFileNameWithoutExtension(p_entry.Name);
			Object l_asset;
			switch (Path.GetExtension(p_entry.Name).ToLowerInvariant())
			{
				case ".png":
				case ".jpg":
				case ".jpeg":
					Texture2D l_texture = new Texture2D(2, 2);
					l_texture.LoadImage(l_bytes);
					l_asset = l_texture;
					break;
				case ".ogg":
				case ".wav":
				case ".mp3":
					l_asset = new AudioClip();
					break;
				case ".txt":
				case ".json":
					l_asset = new TextAsset(l_bytes);
					break;
				default:
					l_asset = new Object();
					break;
			}
			l_asset.name = l_name;
			return l_asset;
		}
	}
}
