/*
 * A head hit zone. A shoot-off check may blow the head off with two effects. Then a non-projectile
 * hit kills the agent outright, while a projectile hit only deals damage, and every hit counts a
 * head shot. An explosion only shrinks the head.
 */
using UnityEngine;



public class Zombie_Head : Zombie_Damager
{
    const int BaseChanse = 80;
    const int DamageMultiplier = 1;
    
    public PhysicMaterial HeadBlowEffect;

    public PhysicMaterial ShootOffEffect;

    public override void Hit(int damage)
    {
        if (GetShootOff(damage * DamageMultiplier, this))
        {
            HeadBlow();
        }

        if (Player.CurrentWeapon.WeaponClass == Weapon.WeaponClassType.Projectile)
		Agent.TakeDamage(damage);
		else
		Agent.Die();
        Singleton<StatisticsManager>.GetInstance().HeadShots++;
    }

    public override void Explosion(Vector3 position)
    {
        transform.localScale = Epsilon;
    }

    void HeadBlow()
    {
        Singleton<EffectManager>.GetInstance().InstantiateEffect(ShootOffEffect, transform.position - transform.up * 0.2f, transform.up, transform.parent);
        Singleton<EffectManager>.GetInstance().InstantiateEffect(HeadBlowEffect, transform.position + transform.up * 0.2f, transform.up, null);
        transform.localScale = Epsilon;
    }
}
