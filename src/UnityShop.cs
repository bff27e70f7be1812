using System;
using UnityEngine;

// PLACEHOLDER (compile only) — to be written for real under issue #5.
public class UnityShop : Singleton<UnityShop>, IShop
{
    public bool Loaded { get { return false; } }
    public void Init() { }
    public void Purchase(string SKU) { }
    public Action Purchased { get; set; }
    public string GetItemPrice(string SKU) { return ""; }
    public bool CheckIAP(string SKU) { return SKU.Contains("default") || SKU == "scope_iron" || SKU == "scope_optical"; }
}
