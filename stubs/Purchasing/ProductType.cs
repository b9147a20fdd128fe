// Stand-in for the store plug-in's (Unity IAP) ProductType.
namespace UnityEngine.Purchasing
{
	/// <summary>Kind of product sold.</summary>
	public enum ProductType
	{
		NonConsumable
	}
}
