/*
 * A torso hit zone. Each hit reddens every zombie material through its _BloodColor vector and
 * passes the damage to the agent. A non-melee hit that wins the shoot-off check, or any explosion,
 * blows the body apart and kills the agent.
 */
using UnityEngine;

public class Zombie_Body : Zombie_Damager
{
    const int BaseChanse = 3;
    const int DamageMultiplier = 1;

    
    public PhysicMaterial Blow;

    public override void Hit(int damage)
    {
        if (Player.CurrentWeapon.WeaponClass != Weapon.WeaponClassType.Melee && GetShootOff(damage * DamageMultiplier, this))
        {
            BodyBlow();
        }

        foreach (var material in Agent.ZombieMaterials)
        {
            Vector4 bloodColor = material.GetVector("_BloodColor");
            // Each hit adds damage / 10 to the red channel, capped at 1.07. For example, damage 5
            // on a value of 0.2 gives 0.7.
            bloodColor.x += damage / 10.0f;
            bloodColor.x = Mathf.Clamp(bloodColor.x, 0, 1.07f);
            material.SetVector("_BloodColor", bloodColor);
        }
        Agent.TakeDamage(damage * DamageMultiplier);
    }

    public override void Explosion(Vector3 position)
    {
        BodyBlow();
    }

    void BodyBlow()
    {
        Singleton<EffectManager>.GetInstance().InstantiateEffect(Blow, transform.position + transform.up*0.5f, transform.up, null);
        transform.localScale = Epsilon;
        Agent.Die();
    }
}
