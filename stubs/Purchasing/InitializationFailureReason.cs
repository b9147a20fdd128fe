// Stand-in for the store plug-in's (Unity IAP) InitializationFailureReason.
namespace UnityEngine.Purchasing
{
	/// <summary>Why the store could not start.</summary>
	public enum InitializationFailureReason
	{
		NoProductsAvailable
	}
}
