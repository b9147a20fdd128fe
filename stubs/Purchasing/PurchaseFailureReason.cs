// Stand-in for the store plug-in's (Unity IAP) PurchaseFailureReason.
namespace UnityEngine.Purchasing
{
	/// <summary>Why a purchase did not go through.</summary>
	public enum PurchaseFailureReason
	{
		ProductUnavailable,
		UserCancelled
	}
}
