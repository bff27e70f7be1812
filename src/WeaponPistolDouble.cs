using UnityEngine;

/// <summary>
/// Dual pistols that alternate hands. Each shot plays the sound, flashes the main muzzle or
/// SecondaryMuzzle, plays "FireRight" or "FireLeft", spends one round and flips FireLeft. FireNow
/// then casts one ray and counts a hit if it connects. Reloading runs through "ReloadEmpty", then
/// ReloadDone, then LoadAmmoIntoClip, which ends the reload.
/// </summary>
public class WeaponPistolDouble : Weapon
{
    /// <summary>
    /// Starts false, so the first shot uses the main muzzle with "FireRight", and the next uses
    /// SecondaryMuzzle with "FireLeft".
    /// </summary>
    bool FireLeft;

    public Transform SecondaryMuzzle;

    public AudioClip ClipOutSound;
    public AudioClip ClipInSound;
    public AudioClip SlidePullSound;
    public AudioClip SlideReleaseSound;

    protected override void Init()
    {

    }

    public override void CalculateWeaponParameters()
    {
        BaseDamage = (int)((Caliber + ProjectileWeight) / 4);

        // Any ClipSize below 40 makes the product 0. At ClipSize 40, BaseDamage 4 and FireRate 300
        // give 1.2, which the next line scales by 4 and truncates to 4.
        Spread =  (BaseDamage * (FireRate / 1000) * (ClipSize / 40));
        Spread = (int)(Spread * 4f);
        CalculateExtraParameters();
    }

    protected override void ReloadAnimation()
    {
        AnimatorChange("ReloadEmpty");
    }

    protected override void FireNow()
    {
        SingletonTemporary<CharacterMoveAndLook>.GetInstance().deltaFire+= 5;

        AnimateStatAmmo();
        GetLocalDirections();
        if (RaycastShot())
            Singleton<StatisticsManager>.GetInstance().Hits++;
    }

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
        // A partly filled clip takes only its free room, and the ammo taken is capped to the same
        // amount. From an empty clip, count is applied as given.
        if (Clip > 0)
        {
            count = Mathf.Min(count, ClipSize - Clip);
            AmmoDecrement = Mathf.Min(count, AmmoDecrement);
        }

        Clip += count;
        Ammo -= AmmoDecrement;

        ReloadEnd();
    }

    protected override void ReloadIfEmpty()
    {
        if (Clip == 0 && !Reloading)
            Reload();
    }

    protected override void AnimateStatAmmo()
    {
        PlayRandomShotSound();

        if (!FireLeft)
            MuzzleFlashShow();
        else
            MuzzleFlashShow(SecondaryMuzzle);

        if(FireLeft)
            AnimatorChange("FireLeft");
        else
            AnimatorChange("FireRight");

        Clip--;
        Singleton<StatisticsManager>.GetInstance().Shots++;

        FireLeft = !FireLeft;
    }

    public void ReloadDone()
    {
        // With no collectable ammo type, the clip refills at no cost. Otherwise it draws ClipSize
        // from Ammo, or all of Ammo when less remains.
        if (CollectableClipID == AmmoType.None)
        {
            LoadAmmoIntoClip(ClipSize, 0);
            return;
        }

        if (Ammo >= ClipSize)
        {
            LoadAmmoIntoClip(ClipSize, ClipSize);
            return;
        }

        if (Ammo < ClipSize)
        {
            LoadAmmoIntoClip(Ammo, Ammo);
            return;
        }
    }

    public void PlayClipInSound()
    {
        PlaySound(ClipInSound);
    }

    public void PlayClipOutSound()
    {
        PlaySound(ClipOutSound);
    }

    public void PlaySlidePullSound()
    {
        PlaySound(SlidePullSound);
    }

    public void PlaySlideReleaseSound()
    {
        PlaySound(SlideReleaseSound);
    }
}
