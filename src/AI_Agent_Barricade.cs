/*
 * Lets a barricade draw enemies while it still has health: an enemy agent entering its trigger is
 * retargeted onto it. Die disables interaction and starts the barricade's cooldown.
 */
using UnityEngine;

public class AI_Agent_Barricade : AI_Agent
{
    private InteractionTarget_Barricade Barricade;
    private AI_Agent aiagent;
    public override void Init()
    {
        Barricade = Barricade ?? GetComponent<InteractionTarget_Barricade>();
    }

    public override void TakeDamage(int DamageValue)
    {
        Health -= DamageValue;
    }
    void Hit(int DamageValue)
    {
        Health -= DamageValue;
    }

    public override void Die()
    {
        Barricade.Interactable = false;
        Barricade.CoolDown();
    }

    protected override void TriggerEnterAction(Collider other)
    {
        if (Health <= 0) return;
        if (!other.CompareTag("Enemy")) return;
        aiagent = other.GetComponent<AI_Agent>();
        // The inequality check avoids reassigning an enemy already aimed here, which would resend
        // hasTargeted and OnTargetChanged.
        if (aiagent is AI_Agent_Enemy && aiagent.CurrentTarget != gameObject)
            aiagent.CurrentTarget = gameObject;
    }
}
