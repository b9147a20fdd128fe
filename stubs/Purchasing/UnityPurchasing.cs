// Stand-in for the store plug-in's (Unity IAP) UnityPurchasing.
namespace UnityEngine.Purchasing
{
	/// <summary>Starts the store and reports to the listener.</summary>
	public static class UnityPurchasing
	{
		/// <summary>Starts the stand-in store with the builder's products and calls OnInitialized (OnInitializeFailed when there are none).</summary>
		public static void Initialize(IStoreListener p_listener, ConfigurationBuilder p_builder)
		{
			if (p_builder.products.Count == 0)
			{
				p_listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			StandInStore l_store = new StandInStore(p_listener, p_builder.products);
			p_listener.OnInitialized(l_store, l_store);
		}
	}
}
