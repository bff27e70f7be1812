using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop's goods, each with the 3D model shown in the showroom.
/// </summary>
public class AllGoodsLoader : MonoBehaviour
{
    [Serializable]
    public class ShopItem
    {
        public string SKU;
        public GameObject Root3D;
        public Weapon weapon;
        public UnityEngine.Object Icon2D;
    }

    public List<ShopItem> Goods = new List<ShopItem>();

    /// <summary>
    /// Shows the model of the item with that SKU and hides the others.
    /// </summary>
    public void Refresh(string sku)
    {
        foreach (ShopItem item in Goods)
        {
            item.Root3D.SetActive(item.SKU == sku);
        }
    }
}
