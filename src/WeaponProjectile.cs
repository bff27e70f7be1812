using UnityEngine;

/// <summary>
/// Launcher whose shot is split in two. FireNow only plays "Fire". ThrowProjectile spawns the
/// projectile, plays the sound, spends the round, counts the shot and starts a reload if the clip
/// is now empty. No raycast is made here. Reloading plays "ReloadEmpty", then ReloadDone picks the
/// count and LoadAmmoIntoClip applies it and ends the reload.
/// </summary>
public class WeaponProjectile : Weapon
{
    public PhysicMaterial Projectile;
    public Transform Emitter;
    public AudioClip AmmoInSound;
    public AudioClip PullSound;

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
        // A partly filled clip only takes its free room, with the ammo taken capped to match. From
        // an empty clip, count is used unchanged.
        if (Clip > 0)
        {
            count = Mathf.Min(count, ClipSize - Clip);
            AmmoDecrement = Mathf.Min(count, AmmoDecrement);
        }

        Clip += count;
        Ammo -= AmmoDecrement;

        ReloadEnd();
    }

    protected override void Init()
    {
    }

    public override void CalculateWeaponParameters()
    {
        BaseDamage = 10;
        Spread = 0;
        CalculateExtraParameters();
    }

    protected override void AnimateStatAmmo()
    {
        AnimatorChange("Fire");
    }

    protected override void ReloadAnimation()
    {
        AnimatorChange("ReloadEmpty");
    }

    protected override void FireNow()
    {
        AnimateStatAmmo();
    }

    protected override void ReloadIfEmpty()
    {
        if (Clip == 0 && !Reloading)
            Reload();
    }

    public void ThrowProjectile()
    {
        // The spawn point is one unit in front of Pivot along the main camera's view, while the
        // direction passed is the weapon's own forward.
        Singleton<EffectManager>.GetInstance().InstantiateEffect(Projectile, Pivot.transform.position + Camera.main.transform.forward, transform.forward,null, 10);

        PlayRandomShotSound();

        Clip--;
        Singleton<StatisticsManager>.GetInstance().Shots++;

        // Checked right after spending, so an empty launcher starts reloading without another
        // trigger pull. ReloadIfEmpty skips this when a reload is already under way.
        ReloadIfEmpty();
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

    public void PlayAmmoInSound()
    {
        PlaySound(AmmoInSound);
    }

    public void PlayPullSound()
    {
        PlaySound(PullSound);
    }
}
