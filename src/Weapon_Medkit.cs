/*
 * A Weapon subclass whose firing heals the carrying human instead of dealing damage. Each use
 * takes one charge from the clip, plays a sound and raises health. Reloading moves one unit from
 * ammo into the clip at once, with no animation.
 */
using UnityEngine;

public class Weapon_Medkit : Weapon
{
    private Agent_Human Player;

    protected override void Init()
    {
        Player = Player ?? GetComponentInParent<Agent_Human>();
        // BaseDamage serves as the heal amount in AnimateStatAmmo.
        BaseDamage = 100;
    }

    public override void CalculateWeaponParameters()
    {
        return;
    }

    protected override void ReloadAnimation()
    {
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
        Clip += count;
        Ammo -= AmmoDecrement;
    }

    protected override void ReloadIfEmpty()
    {
        if (Clip == 0 && !Reloading)
            Reload();

        return;
    }

    protected override void AnimateStatAmmo()
    {
        Clip--;
        // Player is resolved lazily here in case Init has not run yet.
        if (Player==null)
        Init();
        Camera.main.SendMessage("PlaySound", "Medkit_use");
        // At or above full health the heal is a flat +20 past the cap, with an overheal message.
        // Below full health, BaseDamage (100) is added and clamped to BaseHealth. Example with
        // BaseHealth 100: Health 40 becomes 100, and Health 100 becomes 120.
        if (Player.Health >= Player.BaseHealth)
        {
            Player.Health += 20;
            SingletonTemporary<MessageBox>.GetInstance().ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<Overheal>"), MessageBox.MessageType.Info, 2, 0.3f);
        }
        else
        {
            Player.Health = Mathf.Clamp(Player.Health + BaseDamage, 0, Player.BaseHealth);
        }
        PlayerBinaryDataManager.UpdateUI();
}

    protected override void OnAmmoCollected()
    {
        PlayerBinaryDataManager.UpdateUI();
    }
}
