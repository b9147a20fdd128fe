// Stand-in for the store plug-in's (Unity IAP) ProductDefinition.
namespace UnityEngine.Purchasing
{
	/// <summary>Identity of a product: its id, its id in the running store.</summary>
	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }

		public ProductDefinition(string p_id, string p_storeSpecificId)
		{
			id = p_id;
			storeSpecificId = p_storeSpecificId;
		}
	}
}
