using System;

/// <summary>
/// In-app store. SKUs are IAPid names; ShopUI polls Loaded after Init.
/// </summary>
public interface IShop
{
    bool Loaded { get; }

    void Init();

    void Purchase(string SKU);

    /// <summary>
    /// Raised after a purchase goes through.
    /// </summary>
    Action Purchased { get; set; }

    string GetItemPrice(string SKU);

    /// <summary>
    /// True when the SKU is owned.
    /// </summary>
    bool CheckIAP(string SKU);
}
