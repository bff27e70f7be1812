/*
 * Shotgun-style weapon that fires BrustRays raycasts per trigger pull and reloads one shell at a
 * time. FireNow spends one round through AnimateStatAmmo, adds to the look controller's deltaFire,
 * then casts every ray. ReloadAnimation only enters "ReloadStart". After that, each
 * ReloadOneBullet call loads one shell and either enters "ReloadLoop" for another pass or, through
 * ReloadOneCheck, enters "ReloadFinish" once the clip is full or the reserve is spent.
 * ReloadWholeClip is a separate public path that fills the clip in one step.
 */
using UnityEngine;

public class WeaponBrust : Weapon
{
    /// <summary>
    /// Rays per shot, and also the divisor of BaseDamage, so damage is split across the rays.
    /// </summary>
    protected const int BrustRays = 15;
    public AudioClip PumpPullSound;
    public AudioClip PumpPushSound;
    public AudioClip AmmoInSound;
    public AudioClip ClipOutSound;
    public AudioClip ClipInSound;

    protected override void Init()
    {

    }

    public override void CalculateWeaponParameters()
    {
        // Example: Caliber plus ProjectileWeight of 30 gives (int)(30 / 15) = 2 damage per ray.
        BaseDamage = (int)((Caliber + ProjectileWeight) / BrustRays);

        // Example: Caliber 12 and FireRate 120 give a spread of 12 + 2 = 14.
        Spread = Caliber + (FireRate / 60);
        CalculateExtraParameters();
    }



    protected override void ReloadAnimation()
    {
        AnimatorChange("ReloadStart");
    }

    protected override void FireNow()
    {
        SingletonTemporary<CharacterMoveAndLook>.GetInstance().deltaFire+= 20;

        AnimateStatAmmo();
        GetLocalDirections();
        // hit ORs together every ray's result, so Hits rises by at most one per shot when any ray
        // connects. All 15 rays still run, because |= does not short-circuit.
        bool hit = false;
        for (int i = 0; i < BrustRays; i++)
            hit |= RaycastShot();

        if (hit)
            Singleton<StatisticsManager>.GetInstance().Hits++;
    }

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
        // A request larger than the clip's free room is cut to it, and the ammo taken is capped to
        // match.
        if (Clip + count > ClipSize)
        {
            count = ClipSize - Clip;
            AmmoDecrement = Mathf.Min(count, AmmoDecrement);
        }

        Clip += count;
        Ammo -= AmmoDecrement;

		// With AutoFire off, any round in the clip clears Reloading. With AutoFire on, Reloading
		// is left as it was.
		if (!PlayerBinaryDataManager.SettingsData.AutoFire && Clip > 0)
			Reloading = false;

    }

    protected override void ReloadIfEmpty()
    {
       if (Clip==0 && !Reloading)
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

    protected void ReloadLoop()
    {
        AnimatorChange("ReloadLoop");
    }

    public void ReloadOneBullet()
    {
        // Checked before loading, so a full clip, or an empty reserve on a weapon with a
        // collectable ammo type, ends the reload at once.
        if (ReloadOneCheck()) return;

        // With no collectable ammo type, a shell is added without drawing from Ammo.
        if (CollectableClipID == AmmoType.None)
        {
            LoadAmmoIntoClip(1,0);
            if (ReloadOneCheck()) return;
            ReloadLoop();
            return;
        }

        // Ammo at 0 with a collectable type never gets here, because ReloadOneCheck above has
        // already finished the reload.
        if (Ammo > 0)
        {
            LoadAmmoIntoClip(1, 1);
            if (ReloadOneCheck()) return;
            ReloadLoop();
            return;
        }
    }

    public void ReloadWholeClip()
    {
        // Requests a full clip when the reserve covers it, otherwise whatever Ammo remains.
        // LoadAmmoIntoClip then trims the request: Clip 3, ClipSize 8, Ammo 20 loads 5 and takes
        // 5.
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

    /// <summary>
    /// Returns true, after starting the finish animation, when loading should stop: the clip is
    /// full, or the reserve is empty on a weapon with a collectable ammo type.
    /// </summary>
    bool ReloadOneCheck()
    {
        if (Clip == ClipSize)
        {
            ReloadFinish();
            return true;
        }
        if (Ammo == 0 && CollectableClipID != AmmoType.None)
        {
            ReloadFinish();
            return true;
        }

        return false;
    }

    public void ReloadFinish()
    {
        AnimatorChange("ReloadFinish");
    }

    public void PlayPumpPullSound()
    {
        PlaySound(PumpPullSound);
    }

    public void PlayPumpPushSound()
    {
        PlaySound(PumpPushSound);
    }

    public void PlayAmmoInSound()
    {
        PlaySound(AmmoInSound);
    }

    public void PlayClipInSound()
    {
        PlaySound(ClipInSound);
    }

    public void PlayClipOutSound()
    {
        PlaySound(ClipOutSound);
    }
}
