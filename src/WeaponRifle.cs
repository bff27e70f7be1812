/*
 * Rifle weapon. Each FireNow spends one round, adds 5 to the look controller's deltaFire, casts
 * one ray and counts a hit if it connects. ReloadAnimation plays "ReloadEmpty". ReloadDone then
 * decides how many rounds to load, and LoadAmmoIntoClip applies them and calls ReloadEnd.
 */
using UnityEngine;

public class WeaponRifle : Weapon
{
    public AudioClip ClipOutSound;
    public AudioClip ClipInSound;
    public AudioClip SlidePullSound;
    public AudioClip SlideReleaseSound;

    protected override void Init()
    {

    }

    public override void CalculateWeaponParameters()
    {
        // Halved sum. Example: Caliber 12 plus ProjectileWeight 8 gives BaseDamage 10. With
        // FireRate 600 and ClipSize 40, the next line gives a spread of 10 * 0.6 * 1 = 6, with no
        // further scaling.
        BaseDamage = (int)((Caliber + ProjectileWeight) / 2);
        // ClipSize / 40 is integer division, so a ClipSize under 40 gives spread 0; FireRate is a
        // float and divides exactly.
        Spread = (BaseDamage * (FireRate / 1000) * (ClipSize / 40));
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
        // A partly filled clip takes only its free room, with the ammo taken capped to match: Clip
        // 25, ClipSize 30, count 30 loads 5 and takes 5. From an empty clip, count is applied as
        // given.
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
        // With no collectable ammo type, the clip refills without touching Ammo. Otherwise it
        // takes ClipSize from the reserve, or all of Ammo when less remains.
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
