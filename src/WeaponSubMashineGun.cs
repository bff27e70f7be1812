/*
 * Submachine gun that can fire one-handed or, with TwoHands set, from both hands at once. Each
 * FireNow adds 3 to the look controller's deltaFire, spends rounds through AnimateStatAmmo and
 * casts one ray per hand. ReloadAnimation plays "ReloadEmpty". ReloadDone then picks the count to
 * load, and LoadAmmoIntoClip applies it and calls ReloadEnd.
 */
using UnityEngine;

public class WeaponSubMashineGun : Weapon
{
    public AudioClip ClipOutSound;
    public AudioClip ClipInSound;
    public AudioClip SlidePullSound;
    public AudioClip SlideReleaseSound;

    [Space(10)]
    public bool TwoHands;


    public Transform SecondaryMuzzle;

    protected override void Init()
    {
     
    }

    public override void CalculateWeaponParameters()
    {
        BaseDamage = (int)((Caliber + ProjectileWeight) / 4);

        // FireRate plays no part here. Example: BaseDamage 5 and ClipSize 40 give (int)10 = 10,
        // which the next line halves to 5.
        Spread = (int)(BaseDamage * 2f * (ClipSize / 40));
        Spread = (int)(Spread * 0.5f);
        CalculateExtraParameters();
    }

    protected override void ReloadAnimation()
    {
        AnimatorChange("ReloadEmpty");
    }

    protected override void FireNow()
    {
        SingletonTemporary<CharacterMoveAndLook>.GetInstance().deltaFire+= 3;


        AnimateStatAmmo();
        GetLocalDirections();
        if (RaycastShot())
                Singleton<StatisticsManager>.GetInstance().Hits +=1;

        // The second ray runs only when TwoHands is set, because && short-circuits. Each ray that
        // connects adds its own hit, so one shot can add two.
        if (TwoHands && RaycastShot())
            Singleton<StatisticsManager>.GetInstance().Hits += 1;

    }

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
        // A partly filled clip takes only its free room, and the ammo taken is capped to match.
        // From an empty clip, count is applied as given.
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

       
        if (TwoHands)
            MuzzleFlashShow(SecondaryMuzzle);

        AnimatorChange("Fire");

      
        // Two-handed fire spends two rounds yet counts one shot; with one round left, only that
        // one is spent, so Clip stops at 0.
        Clip--;
        if(TwoHands && Clip > 0)
            Clip--;

        Singleton<StatisticsManager>.GetInstance().Shots++;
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
