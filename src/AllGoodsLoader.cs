using System;
using System.Collections.Generic;
using UnityEngine;

// PLACEHOLDER (compile only) — to be written for real under issue #5.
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

    public void Refresh(string sku) { }
}
