// Stand-in for the store plug-in's (Unity IAP) GooglePlay store name.
namespace UnityEngine.Purchasing
{
	/// <summary>Name of the GooglePlay store, used as a key in IDs.</summary>
	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}
}
