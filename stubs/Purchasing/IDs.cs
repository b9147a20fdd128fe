// Stand-in for the store plug-in's (Unity IAP) IDs.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>Store-specific ids of a product: store name to id.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly Dictionary<string, string> _ids = new Dictionary<string, string>();

		public void Add(string p_id, params string[] p_stores)
		{
			foreach (string l_store in p_stores)
			{
				_ids[l_store] = p_id;
			}
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
		{
			return _ids.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
