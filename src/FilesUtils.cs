using System;
using System.IO;

/// <summary>
/// Small file helpers on absolute paths; failures are answered by the return value.
/// </summary>
public static class FilesUtils
{
	private const string FILE_URL_PREFIX = "file://";

	/// <summary>
	/// The lines of the file, or null when it is missing or unreadable.
	/// </summary>
	public static string[] ReadFileAsStringArray(string p_path)
	{
		try
		{
			return File.Exists(p_path) ? File.ReadAllLines(p_path) : null;
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Creates every missing folder leading to the given file path.
	/// </summary>
	public static void CreateAllDirectoriesInPath(string p_filePath)
	{
		string l_folder = Path.GetDirectoryName(p_filePath);
		if (!string.IsNullOrEmpty(l_folder))
		{
			Directory.CreateDirectory(l_folder);
		}
	}

	/// <summary>
	/// Appends the lines as they are (each carries its own line end) to the file, creating it.
	/// </summary>
	public static bool AppendAllTextToFile(string[] p_lines, string p_path)
	{
		try
		{
			File.AppendAllText(p_path, string.Concat(p_lines));
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Replaces the file's content with the given bytes.
	/// </summary>
	public static bool WriteAllBytesToFile(byte[] p_bytes, string p_path)
	{
		try
		{
			File.WriteAllBytes(p_path, p_bytes);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Deletes the folder and everything in it; a missing folder is left alone.
	/// </summary>
	public static void DeleteFolder(string p_path)
	{
		if (!string.IsNullOrEmpty(p_path) && Directory.Exists(p_path))
		{
			Directory.Delete(p_path, true);
		}
	}

	/// <summary>
	/// The part after the last '/' or '\'.
	/// </summary>
	public static string ExtractFileName(string p_path)
	{
		int l_index = p_path.LastIndexOfAny(new char[] { '/', '\\' });
		return l_index >= 0 ? p_path.Substring(l_index + 1) : p_path;
	}

	/// <summary>
	/// Accepts a plain path or a file:// URL.
	/// </summary>
	public static bool IsFileExists(string p_path)
	{
		if (p_path == null)
		{
			return false;
		}
		string l_path = p_path.StartsWith(FILE_URL_PREFIX, StringComparison.OrdinalIgnoreCase) ? p_path.Substring(FILE_URL_PREFIX.Length) : p_path;
		return File.Exists(l_path);
	}
}
