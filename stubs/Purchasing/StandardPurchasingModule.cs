// Stand-in for the store plug-in's (Unity IAP) StandardPurchasingModule.
namespace UnityEngine.Purchasing
{
	/// <summary>The purchasing module; on this platform it runs the stand-in store.</summary>
	public class StandardPurchasingModule
	{
		private static StandardPurchasingModule s_instance;

		/// <summary>Name of the store this module talks to.</summary>
		public string storeName
		{
			get { return StandInStore.Name; }
		}

		public static StandardPurchasingModule Instance()
		{
			if (s_instance == null)
			{
				s_instance = new StandardPurchasingModule();
			}
			return s_instance;
		}
	}
}
