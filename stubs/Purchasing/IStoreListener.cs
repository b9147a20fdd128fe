// Stand-in for the store plug-in's (Unity IAP) IStoreListener.
namespace UnityEngine.Purchasing
{
	/// <summary>Receives the store's answers.</summary>
	public interface IStoreListener
	{
		void OnInitialized(IStoreController p_controller, IExtensionProvider p_extensions);
		void OnInitializeFailed(InitializationFailureReason p_error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs p_args);
		void OnPurchaseFailed(Product p_product, PurchaseFailureReason p_reason);
	}
}
