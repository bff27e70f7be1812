using UnityEngine;

/// <summary>
/// Melee weapon whose ammo values are fixed at 1 and never spent. FireNow only alternates between
/// the "FireLeft" and "FireRight" animations. Damage comes from DealDamage, which runs a sphere
/// cast and counts a hit if it connects.
/// </summary>
public class WeaponMelee : Weapon
{
    /// <summary>
    /// Flips after each FireNow. It starts false, so the first swing is "FireRight".
    /// </summary>
    bool FireLeft;

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {

    }

    protected override void Init()
    {

        CollectableClipID = AmmoType.None;

        Clip = 1;
        Ammo = 1;

        ClipSize = 1;
        MaxClips = 1;
    }

    public override void CalculateWeaponParameters()
    {
        BaseDamage = 10000;

        Spread = 0;
        CalculateExtraParameters();
    }

    protected override void AnimateStatAmmo()
    {

    }

    protected override void ReloadAnimation()
    {
        // There is no reload animation, so reloading ends immediately.
        ReloadEnd();
    }

    protected override void FireNow()
    {
        if (FireLeft)
            AnimatorChange("FireLeft");
        else
            AnimatorChange("FireRight");

        FireLeft = !FireLeft;
    }

    protected override void ReloadIfEmpty()
    {

    }

    public void DealDamage()
    {
        GetLocalDirections();
        if (SpherecastShot())
        {
            Singleton<StatisticsManager>.GetInstance().Hits++;
            MuzzleFlashShow();
            MuzzleFlashShow();
            MuzzleFlashShow();
        }
    }
}
