// Stand-in for the store plug-in's (Unity IAP) store behind UnityPurchasing (no real store here).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// The store on this platform: it lists the products it was started with and answers every
	/// purchase unpaid (OnPurchaseFailed, UserCancelled). Only a test, by calling
	/// SucceedNextPurchaseForTest, may make the next purchase paid.
	/// </summary>
	public class StandInStore : IStoreController, IExtensionProvider
	{
		public const string Name = "StandInStore";
		private static bool s_succeedNextPurchase;
		private readonly IStoreListener _listener;

		public ProductCollection products { get; private set; }

		public StandInStore(IStoreListener p_listener, List<ProductDefinition> p_definitions)
		{
			_listener = p_listener;
			List<Product> l_products = new List<Product>();
			foreach (ProductDefinition l_definition in p_definitions)
			{
				l_products.Add(new Product(l_definition, true));
			}
			products = new ProductCollection(l_products.ToArray());
		}

		/// <summary>FOR TESTS ONLY: the next purchase is paid. Never called by the game or the host.</summary>
		public static void SucceedNextPurchaseForTest()
		{
			s_succeedNextPurchase = true;
		}

		public void InitiatePurchase(Product p_product)
		{
			if (p_product == null || products.WithID(p_product.definition.id) == null)
			{
				_listener.OnPurchaseFailed(p_product, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (s_succeedNextPurchase)
			{
				s_succeedNextPurchase = false;
				_listener.ProcessPurchase(new PurchaseEventArgs(p_product));
				return;
			}
			_listener.OnPurchaseFailed(p_product, PurchaseFailureReason.UserCancelled);
		}
	}
}
