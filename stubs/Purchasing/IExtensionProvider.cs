// Stand-in for the store plug-in's (Unity IAP) IExtensionProvider.
namespace UnityEngine.Purchasing
{
	/// <summary>Gives store-specific extensions; the stand-in store has none.</summary>
	public interface IExtensionProvider
	{
	}
}
