// Stand-in for the store plug-in's (Unity IAP) AppleAppStore store name.
namespace UnityEngine.Purchasing
{
	/// <summary>Name of the AppleAppStore store, used as a key in IDs.</summary>
	public static class AppleAppStore
	{
		public const string Name = "AppleAppStore";
	}
}
