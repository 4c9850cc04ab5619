/*
 * Init registers the remove-ads product with the store. Until OnInitialized has stored the
 * controller and extensions, BuyNonConsumable and RestorePurchases only log; after that, they pass
 * requests on. Both a purchase and a restore end in ProcessPurchase, which saves the choice,
 * switches the ads off and hides the restore button.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sells the one non-consumable product, remove ads, and restores it on a new install.
/// </summary>
public class PurchaseManager : MonoBehaviour, IStoreListener
{
    public const string removeAdsId = "remove_ads";

    IStoreController storeController;
    IExtensionProvider storeExtensions;

    public void Init()
    {
        // Once the store has answered, later calls do nothing; after a failed start the controller
        // is still null, so another call tries again.
        if (storeController != null)
            return;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(removeAdsId, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyNonConsumable()
    {
        if (storeController == null)
        {
            Debug.Log("Purchase failed: the store is not initialised");
            return;
        }

        storeController.InitiatePurchase(removeAdsId);
    }

    public void RestorePurchases()
    {
        if (storeExtensions == null)
        {
            Debug.Log("Restore failed: the store is not initialised");
            return;
        }

        // Restoring goes through the Apple store extension; the log reads Board.adsRemoved when
        // the callback runs.
        storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
        {
            Debug.Log("Restore finished: " + (result ? "done" : "failed") + (Board.adsRemoved ? ", ads removed" : ", nothing to restore"));
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Store initialisation failed: " + error);
    }

    /// <summary>
    /// Called for a purchase and for each restored one; removes the ads for good.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (args.purchasedProduct.definition.id == removeAdsId)
        {
            PlayerPrefs.SetInt("ads", 1);
            Board.adsRemoved = true;
            AdManager.instance.CloseAllAds();
            // Needs Board.instance and AdManager.instance to exist by the time the store answers.
            Board.instance.restoreAds.SetActive(false);
            Board.instance.SetTexts();
        }

        // Complete is returned for any product id, so the store treats every purchase as fully
        // handled.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Purchase failed: " + failureReason);
    }
}
