/*
 * Chainsaw weapon with a fixed one-round clip that never empties, since AnimateStatAmmo and
 * LoadAmmoIntoClip do nothing. Init starts its particle effects, animator and idle sound, and sets
 * every ammo value to 1. Each FireNow casts one ray and, on a hit, counts it and flashes three
 * muzzles. A random attack animation is chosen only while the animated flag is clear;
 * AnimationDone clears the flag and returns to "IdleLoop".
 */
using UnityEngine;

public class WeaponChainsaw : Weapon
{
    public AudioSource idlesound;
    public ParticleSystem smoke;
    public ParticleSystem chain;

    public Transform Muzzle02;
    public Transform Muzzle03;

    /// <summary>
    /// Set when a Fire animation starts and blocks picking a new one until AnimationDone resets it.
    /// Repeated FireNow calls still raycast without restarting the animation.
    /// </summary>
    bool animated = false;

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
       
    }

    protected override void Init()
    {
        smoke.Play();
        chain.Play();
        animator.Play();
        idlesound.Play();

        CollectableClipID = AmmoType.None;

        // These values stay at 1 because no method here changes Clip or Ammo.
        Clip = 1;
        Ammo = 1;

        ClipSize = 1;
        MaxClips = 1;
    }

    public override void CalculateWeaponParameters()
    {
        BaseDamage = 10;

        Spread = 0;
        CalculateExtraParameters();
    }

    protected override void AnimateStatAmmo()
    {

    }

    protected override void ReloadAnimation()
    {
        // Reload completes at once: ReloadEnd runs, then ReloadDone reaches the empty
        // LoadAmmoIntoClip, so no counts change.
        ReloadEnd();
        ReloadDone();
    }

    protected override void FireNow()
    {
        if(!animated)
        {
            animated = true;

            PlayRandomShotSound();


            // Values 1 to 3 each map to a case; RandomRange includes its upper bound, so Fire03 can
            // be picked.
            switch (Utils.RandomRange(1, 3))
            {
                case 1:
                    AnimatorChange("Fire01");
                    break;

                case 2:
                    AnimatorChange("Fire02");
                    break;

                case 3:
                    AnimatorChange("Fire03");
                    break;
            }
        }

    
        GetLocalDirections();
        // The hit count and the flashes depend only on the ray, not on whether an animation was
        // just started.
        if (RaycastShot())
        {
            Singleton<StatisticsManager>.GetInstance().Hits++;

            MuzzleFlashShow();
            MuzzleFlashShow(Muzzle02);
            MuzzleFlashShow(Muzzle03);
        }
    }

    protected override void ReloadIfEmpty()
    {
        if (Clip == 0 && !Reloading)
            Reload();
    }


    public void ReloadDone()
    {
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

    public void AnimationDone()
    {
        AnimatorChange("IdleLoop");
        animated = false;
    }
}
