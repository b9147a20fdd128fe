// Stand-in for the store plug-in's (Unity IAP) IStoreController.
namespace UnityEngine.Purchasing
{
	/// <summary>The started store: its products and the purchase call.</summary>
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product p_product);
	}
}
