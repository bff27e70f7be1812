/*
 * Fulfils the store contract with inert members: Init, Purchase and inventory loading do nothing,
 * Loaded stays false, prices come back empty and CheckIAP reports no item as owned.
 */
using UnityEngine;

using System;






public class ShopGoogle : Singleton<ShopGoogle>, IShop
{
    #region IShop implementation

    bool _loaded=false;

    public bool Loaded
    {
        get
        {
            return _loaded;
        }
    }
    public void Purchase(string SKU)
    {
    }

    public Action Purchased
    {
        get;
        set;
    }

    #endregion

    const string base64secretkey = "YOUR_SECRET_KEY";

    const string D = "ShopManager ";

    void OnDestroy()
    {
    }

    public void Init()
    {
    }

    #region IShop implementation

    void LoadInventory()
    {
    }

    public string GetItemPrice(string SKU)
    {
        return String.Empty;
    }

    #endregion



    #region IShop implementation


    public bool CheckIAP(string SKU)
    {
        return false;
    }

    #endregion


    /// <summary>
    /// Returns false for any key.
    /// </summary>
    bool CheckHash(string key, string secretkey)
    {
        return false;
    }

    /// <summary>
    /// Shows a warning message through the native wrapper and then clears all saved player data
    /// through PlayerBinaryDataManager.
    /// </summary>
    void Cheater()
    {
        Singleton<Dispather>.GetInstance().Native.ShowMessage("Cheater!", "Stop cheating, please. \n PS All you progress now deleted");

        PlayerBinaryDataManager.ClearAllData();
    }


}
