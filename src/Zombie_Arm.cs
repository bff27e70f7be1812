/*
 * A hit zone on a zombie's arm. Each hit may blow the arm off under the shared shoot-off rules,
 * then always passes the damage to the owning agent and counts an arm shot. Blowing the arm off
 * spawns two effects and shrinks it to near-zero scale.
 */
using UnityEngine;

public class Zombie_Arm: Zombie_Damager
{

    const int BaseChanse = 30;
    const int DamageMultiplier = 1;

    public PhysicMaterial ShootOffEffect;

    public PhysicMaterial Blow;

    public override void Hit(int damage)
    {
        if (GetShootOff(damage * DamageMultiplier, this))
        {
            ArmBlow();
        }

        Agent.TakeDamage(damage * DamageMultiplier);
        Singleton<StatisticsManager>.GetInstance().ArmShots++;
    }

    public override void Explosion(Vector3 position)
    {
        transform.localScale = Epsilon;
    }

    void ArmBlow()
    {
        Singleton<EffectManager>.GetInstance().InstantiateEffect(ShootOffEffect, transform.position - transform.up * 0.2f, transform.up, transform.parent);
        Singleton<EffectManager>.GetInstance().InstantiateEffect(Blow, transform.position, transform.up, null);
        // The arm is shrunk rather than disabled; the base OnEnable restores the cached scale when
        // the part is enabled again.
        transform.localScale = Epsilon;
    }
}
