/*
 * Thrown weapon that holds one grenade in the clip at a time. FireNow spends it through
 * AnimateStatAmmo, which plays "Throw" and refreshes the UI, then ends firing. The projectile
 * itself spawns only when ThrowProjectile is called. ReloadAnimation loads immediately, with no
 * animation.
 */
using UnityEngine;

public class WeaponGrenade :Weapon 
{
    public AudioClip RingOutSound;
    public AudioClip ThrowSound;

    public PhysicMaterial Projectile;
    public Transform Emitter;

    protected override void Init()
    {

    }

    public override void CalculateWeaponParameters()
    {
       
    }

    protected override void ReloadAnimation()
    {
        if (Ammo == -1) //Infinity ammo, fast reload
            LoadAmmoIntoClip(1,0);
        else
            LoadAmmoIntoClip(1, 1);
        ReloadEnd();
    }

    protected override void FireNow()
    {
        AnimateStatAmmo();
        EndFire();
    }

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
        // Nothing here caps Clip against ClipSize, so each call adds count however full the clip
        // already is.
        Clip += count;
        Ammo -= AmmoDecrement;
    }

    protected override void ReloadIfEmpty()
    {
        if (Clip == 0 && !Reloading)
            Reload();
    }

    protected override void AnimateStatAmmo()
    {
        AnimatorChange("Throw");

        Clip--;
        Singleton<StatisticsManager>.GetInstance().Shots++;
        // The UI is refreshed on each throw, and again in OnAmmoCollected when grenades are picked
        // up.
        PlayerBinaryDataManager.UpdateUI.Invoke();
    }

    protected override void OnAmmoCollected()
    {
        PlayerBinaryDataManager.UpdateUI.Invoke();
    }

    public void ThrowProjectile()
    {
        // Spawns the projectile effect one unit ahead of Emitter, along the weapon's forward axis,
        // and aims it the same way.
        Singleton<EffectManager>.GetInstance().InstantiateEffect(Projectile, Emitter.position + transform.forward, transform.forward,null, 1.5f);
    }

    public void PlayRingOutSound()
    {
        PlaySound(RingOutSound);
    }

    public void PlayThrowSound()
    {
        PlaySound(ThrowSound);
    }
}
