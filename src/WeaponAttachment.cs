/*
 * Concrete Weapon whose every abstract hook is empty, so it keeps only the base class behaviour:
 * stat loading, attachments, audio setup, reload state and shared helpers.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class WeaponAttachment : Weapon
{



    protected override void Init()
    {

    }

    public override void CalculateWeaponParameters()
    {
    }

    protected override void ReloadAnimation()
    {
    }

    protected override void FireNow()
    {

    }



    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
    }

    protected override void ReloadIfEmpty()
    {
    }

    protected override void AnimateStatAmmo()
    {
    }
}
