// Stand-in for the store plug-in's (Unity IAP) WinRT store name.
namespace UnityEngine.Purchasing
{
	/// <summary>Name of the WinRT store, used as a key in IDs.</summary>
	public static class WinRT
	{
		public const string Name = "WinRT";
	}
}
