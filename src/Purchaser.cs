using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Collections.Generic;
/// <summary>
/// Handles real currency purchases with Unity IAP (Inapp Purchasing). Receipts are checked
/// locally with the cross platform validator, then the bought gems are credited to the player.
/// The Purchase Singleton class initiates the entire purchase flow.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    //--- Members ---------------------------------------------------------------------------------
    private static Purchaser sInstance;

    // Unity IAP objects 
    private static IStoreController m_StoreController;      // The Unity Purchasing system.
    /// <summary>
    /// Static, so the store references outlive this instance; Init checks them to initialize only
    /// once.
    /// </summary>
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Maps store product IDs to shop bundle IDs as used in ShopMenu.GemsList; only products listed
    /// here are registered and credited.
    /// </summary>
    private Dictionary<string, string> BundleNamesbyId;

    private static System.Action<bool> sCallback;

    // Product identifiers for all products capable of being purchased: 
    // "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
    // counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
    // also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)

    // General product identifier for the consumable item. (Note that store-specific identifiers
    // must also be defined for each store these products will be available in.)
    public static string kProductIDConsumable = "consumable";

    // General product identifier for the non-consumable item. (Note that store-specific 
    // identifiers must also be defined for each store these products will be available in.)
    public static string kProductIDNonConsumable = "nonconsumable";

    // General product identifier for the subscription item. (Note that store-specific 
    // identifiers must also be defined for each store these products will be available in.)
    public static string kProductIDSubscription = "subscription";

    // Apple App Store-specific product identifier for the subscription item.
    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";

    // Google Play Store-specific product identifier subscription item.
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    //--- Properties -------------------------------------------------------------------------------
    public static Purchaser Get
    {
        get { return sInstance; }
    }

    //--- Methods ---------------------------------------------------------------------------------
    void Awake()
    {
        sInstance = this;
    }
    void Start()
    {
        // Filled in Start, so InitializePurchasing must run after Start; before that
        // BundleNamesbyId is null.
        BundleNamesbyId = new Dictionary<string, string>();
        BundleNamesbyId.Add("com.bribetix.squaddio.gems250", "ShopGemsBundle2");
        BundleNamesbyId.Add("com.bribetix.squaddio.gems675", "ShopGemsBundle3");
        BundleNamesbyId.Add("com.bribetix.squaddio.gems1600", "ShopGemsBundle4");
        BundleNamesbyId.Add("com.bribetix.squaddio.gems4000", "ShopGemsBundle5");
        BundleNamesbyId.Add("com.bribetix.squaddio.gems12500", "ShopGemsBundle6");
        BundleNamesbyId.Add("com.bribetix.squaddio.gems35000", "ShopGemsBundle7");
    }

    /// <summary>
    /// Does nothing once the controller is set, but a call made while an earlier initialization is
    /// still pending starts another.
    /// </summary>
    public void Init()
    {
        // Initialize Purchasing if it has not already been done
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    #region purchase steps

    /// <summary>
    /// Both references must be set before IsInitialized reports true and purchases can start.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Manage so as to inform the user when IAP is not functioning
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }



    /// <summary>
    /// Gets called by Unity IAP when a purchase completes. Credits the gems of a valid purchase.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool pass = true;

        // Verification

        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(args.purchasedProduct.receipt);
            // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Contents:");

            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            pass = false;
        }

        if (!pass)
        {
            // An invalid receipt is still reported as Complete, so the store treats it as finished
            // and no gems are credited.
            return PurchaseProcessingResult.Complete;
        }

        string bundleName;
        // An unknown product ID leaves bundleName null, so no list item matches and the last
        // iteration logs the failure.
        BundleNamesbyId.TryGetValue(args.purchasedProduct.definition.id, out bundleName);
        Debug.Log("bought bundleName : " + bundleName);
        for (int i = 0; i < ShopMenu.GemsList.Count; i++)
        {
            StoreItemInfo gemItem = ShopMenu.GemsList[i];
            int quantity = (int)gemItem.VirtualCurrencies["HD"];
            // Or ... a consumable product has been purchased by this user.
            if (bundleName == ShopMenu.GemsList[i].Id)
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                // RealMoneyPrice is in cents: 499 is reported as 4.99.
                AnalyticsManager.Get.LogBuyGems(bundleName, gemItem.RealMoneyPrice / 100f, quantity);
                AnalyticsManager.Get.LogIAP(bundleName, gemItem.RealMoneyPrice / 100f, quantity);
                AnalyticsEvents.Get.LogTransactionEvent("BuyGems", gemItem.Id, 0, 0, gemItem.RealMoneyPrice / 100f, 0, 0);
                PlayFabServer.Get.AddCurrency("HD", quantity);
                PlayerData.UserData userData = PlayerData.Get.MyUserData;

                // Update user bought bundles
                userData.IAP = userData.IAP + bundleName + ";";
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("IAP", PlayerData.Get.MyUserData.IAP);

                PlayFabServer.Get.UpdateUserData(data);

                // Only the first matching item is credited.
                break;
            }
            else if (i == ShopMenu.GemsList.Count - 1)
            {
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }
        }

        // Complete tells Unity IAP the consumable is delivered, so it is not sent to
        // ProcessPurchase again; crediting happens before this return.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }

    #endregion

    /// <summary>
    /// Unity IAP Inits.
    /// </summary>
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (string bundleName in BundleNamesbyId.Keys)
        {
            // Registered as consumables, so each bundle can be bought repeatedly.
            builder.AddProduct(bundleName, ProductType.Consumable);
        }

        // The outcome arrives later through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// id must be a store product ID registered from BundleNamesbyId.
    /// </summary>
    public void BuyConsumable(string id)
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(id);
    }


    public void BuyNonConsumable()
    {
        // Buy the non-consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDNonConsumable);
    }


    public void BuySubscription()
    {
        // Buy the subscription product using its the general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDSubscription);
    }


    /// <summary>
    /// Restoring runs only on Apple platforms; restored purchases arrive through ProcessPurchase.
    /// </summary>
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// return the price in the local currency
    /// </summary>
    /// <param name="productId">Product identifier.</param>
    public string GetLocalPrice(string productId)
    {
        if (IsInitialized())
        {
            // Null when not initialized or the ID is not registered; callers must handle null.
            Product product = m_StoreController.products.WithID(productId);
            if (product != null)
                return product.metadata.localizedPriceString;
        }

        return null;
    }

    //--- Private Methods ----------------------------------------------------------------------------


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    /// <summary>
    /// Failures here are only logged; the caller hears back only through ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);
            Debug.Log("product : " + product + " id : " + productId);
            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initialiation.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }
}
