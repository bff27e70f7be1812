/*
 * A leg hit zone that triples incoming damage for both the shoot-off check and the agent, and
 * counts a leg shot. Severing looks up this zombie's NewAI unit by AIUnitId: the last remaining
 * leg is kept unless CanShootSecondLeg is set. Otherwise the leg count drops and the leg is blown
 * off with effects.
 */
using UnityEngine;

public class Zombie_Leg : Zombie_Damager
{
    const int BaseChanse = 30;
    const int DamageMultiplier = 3;

    public PhysicMaterial ShootOffEffect;

    public PhysicMaterial Blow;

    public override void Hit(int damage)
    {
        // Example: a hit of 10 is checked and dealt as 30.
        if (GetShootOff(damage * DamageMultiplier, this))
        {
            LegBlow();
        }

        Agent.TakeDamage(damage * DamageMultiplier);
        Singleton<StatisticsManager>.GetInstance().LegShots++;
    }

    public override void Explosion(Vector3 position)
    {
        transform.localScale = Epsilon;
    }

    void LegBlow()
    {
        if (Singleton<NewAI>.GetInstance().AIUnits[AIUnitId].LegsCount == 1 && !Singleton<NewAI>.GetInstance().AIUnits[AIUnitId].CanShootSecondLeg)
            return;
        Singleton<NewAI>.GetInstance().AIUnits[AIUnitId].LegsCount--;
       Singleton<EffectManager>.GetInstance().InstantiateEffect(ShootOffEffect, transform.position - transform.up * 0.2f, transform.up, transform.parent);
        Singleton<EffectManager>.GetInstance().InstantiateEffect(Blow, transform.position, transform.up, null);
        transform.localScale = Epsilon;
    }
}
