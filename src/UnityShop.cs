using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's shop on Unity IAP. Every IAPid is a non-consumable product; an item is owned when it
/// is free (the same rule as DummyShop) or the store holds a receipt for it.
/// </summary>
public class UnityShop : Singleton<UnityShop>, IShop, IStoreListener
{
    const string D = "UnityShop ";

    IStoreController controller;

    #region IShop implementation

    /// <summary>
    /// True once the store has answered Init with its products.
    /// </summary>
    public bool Loaded
    {
        get
        {
            return controller != null;
        }
    }

    public Action Purchased
    {
        get;
        set;
    }

    public void Init()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (IAPid id in Enum.GetValues(typeof(IAPid)))
        {
            builder.AddProduct(id.ToString(), ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Asks the store for the product; the answer comes to ProcessPurchase or OnPurchaseFailed.
    /// A SKU the store does not list is only logged.
    /// </summary>
    public void Purchase(string SKU)
    {
        Product product = GetProduct(SKU);
        if (product == null)
        {
            Debug.LogWarning(D + SKU + " is not on sale");
            return;
        }
        controller.InitiatePurchase(product);
    }

    /// <summary>
    /// The store's price text, or empty when the store does not list the SKU.
    /// </summary>
    public string GetItemPrice(string SKU)
    {
        Product product = GetProduct(SKU);
        return product == null ? string.Empty : product.metadata.localizedPriceString;
    }

    /// <summary>
    /// Any SKU containing "default" and both free scopes count as owned. Others only when the store
    /// holds a receipt for them.
    /// </summary>
    public bool CheckIAP(string SKU)
    {
        if (SKU.Contains("default") || SKU == IAPid.scope_iron.ToString() || SKU == IAPid.scope_optical.ToString())
        {
            return true;
        }
        Product product = GetProduct(SKU);
        return product != null && product.hasReceipt;
    }

    #endregion

    Product GetProduct(string SKU)
    {
        return controller == null ? null : controller.products.WithID(SKU);
    }

    #region IStoreListener implementation

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        Debug.Log(D + "store loaded");
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning(D + "store failed to load: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log(D + "bought " + e.purchasedProduct.definition.id);
        if (Purchased != null)
            Purchased();
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.LogWarning(D + "purchase of " + product.definition.id + " declined: " + reason);
    }

    #endregion
}
