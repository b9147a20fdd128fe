// Stand-in for the store plug-in's (Unity IAP) Product.
namespace UnityEngine.Purchasing
{
	/// <summary>A product the store lists.</summary>
	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public bool availableToPurchase { get; private set; }

		public Product(ProductDefinition p_definition, bool p_availableToPurchase)
		{
			definition = p_definition;
			availableToPurchase = p_availableToPurchase;
		}
	}
}
