// Stand-in for the store plug-in's (Unity IAP) ProductDefinition.
namespace UnityEngine.Purchasing
{
	/// <summary>Identity of a product: its id, its id in the running store, its type.</summary>
	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string p_id, string p_storeSpecificId, ProductType p_type)
		{
			id = p_id;
			storeSpecificId = p_storeSpecificId;
			type = p_type;
		}
	}
}
