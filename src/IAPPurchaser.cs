/*
 * Registers each item that has a non-empty IAP product ID, from all ten ItemData categories, as a
 * non-consumable product, then starts Unity Purchasing with this object as the store's listener.
 * The store hands back its controller in OnInitialized, and GetProductMetaData and BuyProductID
 * both go through that controller. The outcome of a purchase arrives later, through
 * ProcessPurchase or OnPurchaseFailed, and is passed on to the OnPurchaseComplete or
 * OnPurchaseFail listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The app store's listener. On start it registers every item that has an IAP product ID; the
/// store then gives it the controller that prices and buys them. A purchase's result comes back
/// through OnPurchaseComplete or OnPurchaseFail.
/// </summary>
public class IAPPurchaser : MonoBehaviour, IStoreListener
{
    public Action<Product> OnPurchaseComplete;
    public Action<Product, PurchaseFailureReason> OnPurchaseFail;

    private IStoreController _Controller;

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        ItemData items = ItemData.Instance;
        IEnumerable<BaseItem>[] categories = { items.Fillings, items.Toppings, items.Salsas, items.Drinks, items.Equipment,
            items.Music, items.Accessories, items.Decorations, items.Postcards, items.Misc };
        foreach (BaseItem item in categories.SelectMany(category => category))
        {
            if (!string.IsNullOrEmpty(item.IAPProductID))
                builder.AddProduct(item.IAPProductID, ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _Controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("The store could not be initialised: " + error);
    }

    /// <summary>
    /// This and BuyProductID need OnInitialized to have run first, since _Controller is only set
    /// there.
    /// </summary>
    public ProductMetadata GetProductMetaData(string inProductID)
    {
        return _Controller.products.WithID(inProductID).metadata;
    }

    public void BuyProductID(string inProductID)
    {
        _Controller.InitiatePurchase(inProductID);
    }

    /// <summary>
    /// Returning Complete tells the store that the purchase has been handled, so it is not
    /// delivered again. Listeners are told first.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (OnPurchaseComplete != null)
            OnPurchaseComplete(e.purchasedProduct);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product inProduct, PurchaseFailureReason inReason)
    {
        Debug.Log("Purchase of " + inProduct.definition.id + " failed: " + inReason);
        if (OnPurchaseFail != null)
            OnPurchaseFail(inProduct, inReason);
    }
}
