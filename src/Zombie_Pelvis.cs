/*
 * A pelvis hit zone that never severs. Hits pass their damage through unchanged, and an explosion
 * deals the agent's full remaining health.
 */
using UnityEngine;

public class Zombie_Pelvis : Zombie_Damager
{
    public override void Hit(int damage)
    {
        Agent.TakeDamage(damage);
    }

    public override void Explosion(Vector3 position)
    {
        Agent.TakeDamage(Agent.Health);
    }
}
