// Stands in for the engine's UnityEngine.TextAsset.
using System.Text;

namespace UnityEngine
{
	/// <summary>A text file asset: its bytes and its UTF-8 text.</summary>
	public class TextAsset : Object
	{
		private readonly byte[] m_bytes;

		public TextAsset(byte[] p_bytes)
		{
			m_bytes = p_bytes;
		}

		/// <summary>The UTF-8 text, without a byte order mark.</summary>
		public string text
		{
			get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); }
		}
	}
}
