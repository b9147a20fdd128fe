// Stand-in for the store plug-in's (Unity IAP) MacAppStore store name.
namespace UnityEngine.Purchasing
{
	/// <summary>Name of the MacAppStore store, used as a key in IDs.</summary>
	public static class MacAppStore
	{
		public const string Name = "MacAppStore";
	}
}
