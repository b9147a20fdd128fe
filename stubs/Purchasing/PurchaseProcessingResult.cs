// Stand-in for the store plug-in's (Unity IAP) PurchaseProcessingResult.
namespace UnityEngine.Purchasing
{
	/// <summary>Answer of ProcessPurchase: done.</summary>
	public enum PurchaseProcessingResult
	{
		Complete
	}
}
