// Stand-in for the store plug-in's (Unity IAP) ProductCollection.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>The products of the started store.</summary>
	public class ProductCollection
	{
		private readonly Product[] _all;

		public ProductCollection(Product[] p_products)
		{
			_all = p_products;
		}

		/// <summary>The product with id (or store-specific id) p_id, else null.</summary>
		public Product WithID(string p_id)
		{
			foreach (Product l_product in _all)
			{
				if (l_product.definition.id == p_id || l_product.definition.storeSpecificId == p_id)
				{
					return l_product;
				}
			}
			return null;
		}
	}
}
