/*
 * Wraps Unity IAP to sell a single non-consumable licence product. Start initializes the store,
 * and the resulting controller and extension provider are kept in static fields shared by all
 * instances. A buy or restore call first stores three caller callbacks, which the asynchronous
 * store events later invoke to report progress, success or failure. A call made before
 * initialization has completed fails at once with a "Not initialized" message.
 */
using UnityEngine;
using UnityEngine.Purchasing;


public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Store-independent product id: InitializePurchasing maps it to each store's own id, and
    /// ProcessPurchase matches incoming purchases against it.
    /// </summary>
    public static string kIDForLicence = "Full licence";

    /// <summary>
    /// Static, so a store initialized through one instance is reused by later ones, and their Start
    /// skips reinitializing.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;
    private OnBuyMahjongLicenceOk m_onBuyMahjongLicenceOk;
    private OnBuyInProgress m_onBuyInProgress;
    private OnBuyFailure m_onBuyFailure;

    public delegate void OnBuyMahjongLicenceOk();
    public delegate void OnBuyInProgress(string p_progress);
    public delegate void OnBuyFailure(string p_error);

    // Use this for initialization
    void Start()
    {
        if (m_StoreController == null)
        {
            this.InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (this.IsInitialized())
        {
            return;
        }

        var module = StandardPurchasingModule.Instance();

        var builder = ConfigurationBuilder.Instance(module);
        
        // Registers the licence under one generic id with a separate store-specific id for each
        // storefront; the purchasing module uses the id for the running store.
        builder.AddProduct(
            kIDForLicence, ProductType.NonConsumable,
            new IDs {
                { "com.pellevan.mahjong.licence.iosappstore.nc" , AppleAppStore.Name },
                { "com.pellevan.mahjong.licence.macappstore", MacAppStore.Name },
                { "com.pellevan.mahjong.licence.windowsstore", WinRT.Name },
                { "mahjong_licence_201310", GooglePlay.Name }
            } );

        // Asynchronous: the outcome arrives later through OnInitialized or OnInitializeFailed on
        // this object.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyNonConsumableMahjongLicence(OnBuyMahjongLicenceOk p_onBuyMahjongLicenceOk, OnBuyInProgress p_onBuyInProgress, OnBuyFailure p_onBuyFailure)
    {
        // All three callbacks are required; if any is null, the request is dropped without
        // reporting anything.
        if (p_onBuyMahjongLicenceOk == null || p_onBuyInProgress == null || p_onBuyFailure == null)
        {
            return;
        }
        // Stored before buying because BuyProductID and the later store events report through
        // these fields.
        m_onBuyMahjongLicenceOk = p_onBuyMahjongLicenceOk;
        m_onBuyInProgress = p_onBuyInProgress;
        m_onBuyFailure = p_onBuyFailure;

        this.BuyProductID(kIDForLicence);
    }

    void BuyProductID(string productId)
    {
        if (this.IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            // A product the store did not return, or marks as unavailable, is reported as a
            // failure instead of being attempted.
            if (product != null && product.availableToPurchase)
            {
                m_onBuyInProgress("Purchasing product asychronously: '" + product.definition.id + "'");
                // The result is reported later through ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                m_onBuyFailure("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            m_onBuyFailure("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases(OnBuyMahjongLicenceOk p_onBuyMahjongLicenceOk, OnBuyInProgress p_onBuyInProgress, OnBuyFailure p_onBuyFailure)
    {
        if (p_onBuyMahjongLicenceOk == null || p_onBuyInProgress == null || p_onBuyFailure == null)
        {
            return;
        }
        m_onBuyMahjongLicenceOk = p_onBuyMahjongLicenceOk;
        m_onBuyInProgress = p_onBuyInProgress;
        m_onBuyFailure = p_onBuyFailure;

        if (!this.IsInitialized())
        {
            m_onBuyFailure("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Once initialized, no restore is attempted here; the failure callback always receives the
        // current platform name instead.
        m_onBuyFailure("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
    }

    //
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // The failure is only logged. The static fields stay null, so later buys report "Not
        // initialized".
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Ordinal comparison requires an exact, case-sensitive match with kIDForLicence.
        if (string.Equals(args.purchasedProduct.definition.id, kIDForLicence, System.StringComparison.Ordinal))
        {
            m_onBuyInProgress(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            m_onBuyMahjongLicenceOk();
        }
        else
        {
            m_onBuyFailure(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Complete is returned for recognized and unrecognized products alike, telling the store
        // the transaction needs no further delivery.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Reports the store-specific id rather than the generic kIDForLicence.
        m_onBuyFailure(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
