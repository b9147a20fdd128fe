// Stand-in for the store plug-in's (Unity IAP) PurchaseEventArgs.
namespace UnityEngine.Purchasing
{
	/// <summary>A purchase that was paid.</summary>
	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		public PurchaseEventArgs(Product p_purchasedProduct)
		{
			purchasedProduct = p_purchasedProduct;
		}
	}
}
