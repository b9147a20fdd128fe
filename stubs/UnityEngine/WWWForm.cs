// Stands in for the engine's UnityEngine.WWWForm: fields posted by WWW.
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
	/// <summary>Form fields, posted as application/x-www-form-urlencoded.</summary>
	public class WWWForm
	{
		private readonly StringBuilder _body = new StringBuilder();

		public void AddField(string p_fieldName, string p_value)
		{
			if (_body.Length > 0)
			{
				_body.Append('&');
			}
			_body.Append(WebUtility.UrlEncode(p_fieldName)).Append('=').Append(WebUtility.UrlEncode(p_value ?? string.Empty));
		}

		/// <summary>The encoded body.</summary>
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(_body.ToString()); }
		}
	}
}
