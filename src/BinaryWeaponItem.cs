/*
 * Serializable weapon record holding display text, ballistic and damage figures, fire-rate and
 * magazine stats, weight and a store SKU; it is one of the types that BinarySerializer's binder
 * allows.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using UnityEngine;

[System.Serializable]
public class BinaryWeaponItem
{
    public string Name;
    public string Country;
    public float Caliber;
    public float ProjectileWeight;
    public float Range;
    public float BaseDamage;
    public Weapon.WeaponClassType Type;

    public int RPM;
    public int ClipSize;
    public int ClipCount;
    public float ReloadTime;

    public float Weight;

    public IAPid SKU;

    public string Description;
}
