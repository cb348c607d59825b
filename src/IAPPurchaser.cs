using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Asks the app store for a product's price and buys it; the result comes back through
/// OnPurchaseComplete or OnPurchaseFail.
/// </summary>
public class IAPPurchaser : MonoBehaviour
{
    public Action<Product> OnPurchaseComplete;
    public Action<Product, PurchaseFailureReason> OnPurchaseFail;

    public ProductMetadata GetProductMetaData(string inProductID)
    {
        return Store.WithID(inProductID).metadata;
    }

    public void BuyProductID(string inProductID)
    {
        Store.InitiatePurchase(Store.WithID(inProductID), HandlePurchaseComplete, HandlePurchaseFail);
    }

    void HandlePurchaseComplete(Product inProduct)
    {
        if (OnPurchaseComplete != null)
            OnPurchaseComplete(inProduct);
    }

    void HandlePurchaseFail(Product inProduct, PurchaseFailureReason inReason)
    {
        Debug.Log("Purchase of " + inProduct.definition.id + " failed: " + inReason);
        if (OnPurchaseFail != null)
            OnPurchaseFail(inProduct, inReason);
    }
}
