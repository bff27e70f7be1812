/*
 * Fakes an in-app store held in memory: Init marks it loaded, Purchase parses the SKU into an
 * IAPid, records it and raises Purchased, and CheckIAP reports ownership from that list, while
 * every price comes back as the same fixed text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DummyShop : Singleton<DummyShop>, IShop
{
    bool _loaded = false;

    #region IShop implementation

    public bool Loaded
    {
        get
        {
            return _loaded;
        }
    }

    public List<IAPid> Purchases = new List<IAPid>();

    public void Purchase(string SKU)
    {
        // Enum.Parse throws ArgumentException for an SKU that is neither an IAPid name nor a
        // number, and then nothing is recorded and Purchased is not raised.
        Purchases.Add( (IAPid) Enum.Parse(typeof(IAPid),SKU) );
        if (Purchased != null)
        Purchased();
    }

    public Action Purchased
    {
        get;
        set;
    }
    #endregion

    #region IShop implementation

    public void Init()
    {
        _loaded = true;
    }

    #endregion



    #region IShop implementation


    public string GetItemPrice(string SKU)
    {
        return "100$";
    }

    #endregion

    #region IShop implementation


    public bool CheckIAP(string SKU)
    {
        // SKUs containing "default" and the two scope SKUs count as owned without a purchase; any
        // other SKU goes through Enum.Parse and is owned only if an equal IAPid is in Purchases.
        if (SKU.Contains("default"))
        {
            return true;
        }

        if (SKU == IAPid.scope_iron.ToString() || SKU == IAPid.scope_optical.ToString())
        {
            return true;
        }
        return (Purchases.FindAll((query) => { return ((int)query) == (int) Enum.Parse(typeof(IAPid), SKU); }).Count > 0);
    }

    #endregion
}
