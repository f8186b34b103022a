/*
 * Sells and records a single non-consumable "remove ads" product through Unity IAP. Start begins
 * asynchronous store initialization, and its OnInitialized callback fills the controller and
 * extension provider that IsInitialized checks before any purchase or restore. A purchase tap
 * disarms the buy button, and each path that ends the attempt adds the listener back: the
 * BuyProductID failure branches, ProcessPurchase and OnPurchaseFailed. A receipt that passes
 * CrossPlatformValidator for the remove_ads ID causes a BananPung object with its flag set to be
 * serialized to bananpung.minerush under persistentDataPath. BuyRemoveAds later checks that file
 * to refuse a second purchase.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

/// <summary>
/// Marker object written with BinaryFormatter, which needs the [Serializable] attribute to persist
/// it.
/// </summary>
[System.Serializable]
class BananPung
{

    /// <summary>
    /// Set to true only by CreateBananPungFile; InterstitialScript reads the same file and skips
    /// ads when this is true.
    /// </summary>
    public bool bananflugor;

}

public class InAppPurchases : MonoBehaviour, IStoreListener
{

    /// <summary>
    /// Both store handles stay null until OnInitialized runs; they are assigned together there and
    /// never cleared.
    /// </summary>
    private IStoreController m_StoreController;
    private IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Product ID registered with the store and matched with an ordinal, case-sensitive comparison
    /// in ProcessPurchase.
    /// </summary>
    public static string removeAds = "remove_ads";
    public Button removeAdsButton;
    public Button restoreAdsButton;
    
    private void Start()
    {
        Time.timeScale = 1;

        if (m_StoreController == null)
        {
            InitializePurchasing();
        }

        removeAdsButton.onClick.AddListener(BuyRemoveAds);

        // Restore is wired only on iPhone builds, matching RestorePurchases, which does work only
        // there; on other platforms the button is hidden.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            restoreAdsButton.onClick.AddListener(RunRestorePurchase);
        }
        else
        {
            restoreAdsButton.gameObject.SetActive(false);
        }
    }

    
    public void InitializePurchasing() 
    {
        // Once both store handles exist this returns at once; while an earlier initialization is
        // still pending they are null, so Initialize is called again.
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(removeAds, ProductType.NonConsumable);

        // Completes asynchronously: the store later calls OnInitialized or OnInitializeFailed on
        // this object, so the handles are not usable right after this returns.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    
    public void BuyRemoveAds()
    {
        Debug.Log(
            "-------------------------------------------------BUY PRESSED--------------------------------------------------------------");
        // The local flag file alone decides whether the product is already owned; no store query
        // is made here.
        if (BananPung())
        {
            PurchaseCanvasHandler.pch.OpenCanvasWithText("You already purchased this product!");
        }

        else
        {
            // Disarms the button so repeated taps cannot start overlapping purchases; each result
            // path adds BuyRemoveAds back.
            removeAdsButton.onClick.RemoveAllListeners();
            if (!IsInitialized())
            {
                // Initialization finishes through a callback, so if it is still pending,
                // BuyProductID takes its not-initialized branch, shows the error text and re-arms
                // the button.
                InitializePurchasing();
            }

            BuyProductID(removeAds);
        }
    }

    /// <summary>
    /// Attached to the restore button only on iPhone builds (see Start).
    /// </summary>
    private void RunRestorePurchase()
    {
        if (!IsInitialized())
        {
            InitializePurchasing();
        }

        RestorePurchases();
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // WithID looks up the product registered in InitializePurchasing; it can be null if
            // the store did not return it.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product: '{0}'", product.definition.id));
                // The outcome arrives later through ProcessPurchase or OnPurchaseFailed, and both
                // re-arm the button.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID:" + productId + ":FAIL" + " product:" + (product != null) + " available:" +
                          (product != null && product.availableToPurchase));
                PurchaseCanvasHandler.pch.OpenCanvasWithText("Something went wrong with your purchase.\n" +
                                                             "Please try again later!");
                Debug.Log("------------------------ACTIVATE BUTTON 4---------------------------------");
                // No purchase was started, so no store callback will re-arm the button; it has to
                // be done here.
                removeAdsButton.onClick.AddListener(BuyRemoveAds);
            }
        }
        else
        {
            Debug.Log("BuyProductID:" + productId + ":FAIL Not initialized.");
            PurchaseCanvasHandler.pch.OpenCanvasWithText("Something went wrong with your purchase.\n" +
                                                         "Please try again later!");
            Debug.Log("------------------------ACTIVATE BUTTON 3---------------------------------");
            removeAdsButton.onClick.AddListener(BuyRemoveAds);
        }
    }

    /// <summary>
    /// Returns quietly when the store is not ready, without trying to initialize it;
    /// RunRestorePurchase does that first.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases:FAIL Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer)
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
                Debug.Log("RestorePurchases continuing: " + result +
                          ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases:FAIL Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized:PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    /// <summary>
    /// Only logs; the handles stay null, so later purchase and restore calls retry initialization.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitialized:FAIL");
    }


    /// <summary>
    /// Called by the store for each completed purchase and for each restored product. It always
    /// returns Complete, so the store finishes the transaction whether or not the receipt
    /// validated.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool validPurchase = false;

        // Built from the GooglePlayTangle and AppleTangle data plus the app's identifier, which
        // Validate compares against the receipt.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.identifier);
        try
        {
            // Validate throws IAPSecurityException for a receipt it rejects rather than returning
            // a failure value; the catch below turns that into validPurchase false.
            var result = validator.Validate(args.purchasedProduct.receipt);

            Debug.Log("Receipt is valid. Contents:");

            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }

            validPurchase = true;
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }


        if (validPurchase)
        {
            Debug.Log("ReceiptValidation:PASS");
            // A valid receipt for any other product ID unlocks nothing.
            if (String.Equals(args.purchasedProduct.definition.id, removeAds, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase:PASS Product: '{0}'", args.purchasedProduct.definition.id));
                // Writes the flag file, so later BuyRemoveAds calls and InterstitialScript treat
                // the product as owned.
                CreateBananPungFile();
                PurchaseCanvasHandler.pch.OpenCanvasWithText("Thank you for your purchase!");
            }
            else
            {
                Debug.Log(string.Format("ProcessPurchase:FAIL Unrecognized product: '{0}'",
                    args.purchasedProduct.definition.id));
                PurchaseCanvasHandler.pch.OpenCanvasWithText("Something went wrong with your purchase.\n" +
                                                             "Please try again later!");
            }
        }
        else
        {
            Debug.Log("ReceiptValidation:FAIL");
            PurchaseCanvasHandler.pch.OpenCanvasWithText("Something went wrong with your purchase.\n" +
                                                         "Please try again later!");
        }

        Debug.Log("------------------------ACTIVATE BUTTON 2---------------------------------");
        // Re-arms the buy button that BuyRemoveAds disarmed, whatever the validation outcome.
        removeAdsButton.onClick.AddListener(BuyRemoveAds);
        Debug.Log("------------------------ACTIVATE BUTTON 2---------------------------------");

        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A user cancellation is only logged, with no error text; every other reason shows the
        // failure message.
        if (failureReason == PurchaseFailureReason.UserCancelled)
        {
            Debug.Log(string.Format("OnPurchaseFailed:FAIL Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));
        }
        else
        {
            PurchaseCanvasHandler.pch.OpenCanvasWithText("Something went wrong with your purchase.\n" +
                                                         "Please try again later!");
            Debug.Log(string.Format("OnPurchaseFailed:FAIL Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));
        }

        Debug.Log("------------------------ACTIVATE BUTTON 1---------------------------------");
        // Re-arms the buy button for both cancellations and real failures.
        removeAdsButton.onClick.AddListener(BuyRemoveAds);
        Debug.Log("------------------------ACTIVATE BUTTON 1---------------------------------");
    }

    private void CreateBananPungFile()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        // File.Create overwrites any existing file, so the flag is rewritten on each validated
        // purchase or restore.
        FileStream stream = File.Create(Application.persistentDataPath + "/bananpung.minerush");

        BananPung banan = new BananPung();
        banan.bananflugor = true;
        formatter.Serialize(stream, banan);
        stream.Close();
    }

    /// <summary>
    /// Returns false when the file is absent; otherwise returns the stored bananflugor value, which
    /// CreateBananPungFile always writes as true.
    /// </summary>
    private bool BananPung()
    {
        if (File.Exists(Application.persistentDataPath + "/bananpung.minerush"))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream stream = File.Open(Application.persistentDataPath + "/bananpung.minerush", FileMode.Open);
            BananPung banan = (BananPung) formatter.Deserialize(stream);
            stream.Close();
            return banan.bananflugor;
        }

        return false;
    }

}
