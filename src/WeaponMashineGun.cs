/*
 * Automatic rifle weapon. Each FireNow spends one round, adds 10 to the look controller's
 * deltaFire, casts one ray and counts a hit if it connects. ReloadAnimation plays "ReloadEmpty".
 * ReloadDone then picks how many rounds to load, and LoadAmmoIntoClip applies them and calls
 * ReloadEnd. Each Play*Sound method plays one assigned clip.
 */
using UnityEngine;

public class WeaponMashineGun : Weapon
{


    public AudioClip ClipOutSound;
    public AudioClip ClipInSound;
    public AudioClip SlidePullSound;
    public AudioClip SlideReleaseSound;
    public AudioClip Open;
    public AudioClip Close;
    

    protected override void Init()
    {

    }

    public override void CalculateWeaponParameters()
    {
        // Example: Caliber 7 plus ProjectileWeight 9 gives BaseDamage 8.
        BaseDamage = (int)((Caliber + ProjectileWeight) / 2);
        // ClipSize / 80 is integer division, so a ClipSize under 80 makes spread 0; FireRate is a
        // float and divides exactly.
        Spread = (BaseDamage * (FireRate / 1000) * (ClipSize / 80));
        // Scaled by 1.5, then truncated. Example: BaseDamage 8, FireRate 600, ClipSize 100 gives 8
        // * 0.6 * 1 = 4.8, then (int)7.2 = 7.
        Spread = (int)(Spread * 1.5f);
        CalculateExtraParameters();
    }

    protected override void ReloadAnimation()
    {
        AnimatorChange("ReloadEmpty");
    }

    protected override void FireNow()
    {
        SingletonTemporary<CharacterMoveAndLook>.GetInstance().deltaFire+= 10;

        AnimateStatAmmo();
        GetLocalDirections();
        if (RaycastShot())
            Singleton<StatisticsManager>.GetInstance().Hits++;
    }

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
        // A partly filled clip takes only its free room, and the ammo taken is capped to match:
        // Clip 10, ClipSize 30, count 30 loads 20 and takes 20. From an empty clip, count is
        // applied as given.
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
        MuzzleFlashShow();
        AnimatorChange("Fire");
        Clip--;
        Singleton<StatisticsManager>.GetInstance().Shots++;
    }

    public void ReloadDone()
    {
        // With no collectable ammo type, the clip refills to ClipSize without touching Ammo.
        // Otherwise it takes ClipSize from the reserve, or all of Ammo when less remains.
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

    public void PlayOpenSound()
    {
        PlaySound(Open);
    }

    public void PlayCloseSound()
    {
        PlaySound(Close);
    }
}
