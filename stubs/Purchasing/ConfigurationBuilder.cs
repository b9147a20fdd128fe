// Stand-in for the store plug-in's (Unity IAP) ConfigurationBuilder.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>Collects the products the store is started with.</summary>
	public class ConfigurationBuilder
	{
		public StandardPurchasingModule module { get; private set; }
		public List<ProductDefinition> products { get; private set; }

		private ConfigurationBuilder(StandardPurchasingModule p_module)
		{
			module = p_module;
			products = new List<ProductDefinition>();
		}

		public static ConfigurationBuilder Instance(StandardPurchasingModule p_module)
		{
			return new ConfigurationBuilder(p_module);
		}

		/// <summary>Adds product p_id; its store-specific id is the one p_storeIDs gives for the module's store, else p_id.</summary>
		public ConfigurationBuilder AddProduct(string p_id, ProductType p_type, IDs p_storeIDs)
		{
			string l_storeId = p_id;
			if (p_storeIDs != null)
			{
				foreach (KeyValuePair<string, string> l_pair in p_storeIDs)
				{
					if (l_pair.Key == module.storeName)
					{
						l_storeId = l_pair.Value;
					}
				}
			}
			products.RemoveAll(l_def => l_def.id == p_id);
			products.Add(new ProductDefinition(p_id, l_storeId));
			return this;
		}
	}
}
