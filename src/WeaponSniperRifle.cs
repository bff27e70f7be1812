/*
 * Sniper rifle weapon. Each FireNow spends one round, adds 20 to the look controller's deltaFire,
 * casts one ray and counts a hit. Every shot also zooms the view out, unless GoogleIAPKey is
 * weapon_sr_sr25. Reloading runs through "ReloadEmpty", then ReloadDone, then LoadAmmoIntoClip,
 * which ends the reload.
 */
using UnityEngine;

public class WeaponSniperRifle : Weapon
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
        // Ten times Caliber plus ProjectileWeight: 8 + 12 gives 200.
        BaseDamage = (int)((Caliber + ProjectileWeight)*10);
        // Truncated to whole units, so a FireRate below 600 yields 0. Example: FireRate 900 gives
        // 0.05 * 30 = 1.5, then 1.
        Spread = (int)(0.05f * (FireRate / 30));
        CalculateExtraParameters();
    }

    protected override void ReloadAnimation()
    {
        AnimatorChange("ReloadEmpty");
    }

    protected override void FireNow()
    {
        SingletonTemporary<CharacterMoveAndLook>.GetInstance().deltaFire += 20;

        AnimateStatAmmo();
        GetLocalDirections();
        if (RaycastShot())
            Singleton<StatisticsManager>.GetInstance().Hits++;
    }

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
        if (Clip > 0)
        {
            // Only a partly filled clip is trimmed to its free room, with the ammo taken capped to
            // match. From an empty clip, count is applied as given.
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

        // Zooms out after the shot on every weapon of this class except the one whose GoogleIAPKey
        // is weapon_sr_sr25.
        if(GoogleIAPKey!=IAPid.weapon_sr_sr25)
            SingletonTemporary<ZoomControl>.GetInstance().ZoomOut();
    }

    public void ReloadDone()
    {
        // With no collectable ammo type, the clip refills for free. Otherwise it takes ClipSize,
        // or the whole reserve when Ammo is smaller.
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
