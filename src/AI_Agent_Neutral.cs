/*
 * Sets up a neutral character that enemies can feed on. On Init it registers with NewAI and starts
 * at BaseHealth. Any damage drops its health straight to zero, which enables its eat sphere
 * through EatTrigger.
 */
using UnityEngine;

public class AI_Agent_Neutral : AI_Agent
{
    Rigidbody rb;
    public override void Init()
    {
        rb = gameObject.GetComponent<Rigidbody>();
        if (rb == null)
            rb = gameObject.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        if (root_bone == null)
            root_bone = GetComponentInChildren<SkinnedMeshRenderer>().rootBone.gameObject;
        AIType = _AI_Type.Neutral_AI;
        OnHealthChanged += EatTrigger;
        Health = BaseHealth;
        Singleton<NewAI>.GetInstance().RegisterNeutralUnit(gameObject);
    }
    protected override void TriggerEnterAction(Collider other)
    {
        if (other.tag == "Enemy")
        {
            AI_Agent_Enemy enemy = other.GetComponentInParent<AI_Agent_Enemy>();
            // An enemy is diverted to eat only if it is alive and has neither a target nor an eat
            // target, so a busy enemy is not pulled away.
            if (enemy.Health > 0 && enemy.CurrentTarget == null&&enemy.EatTarget==null)

            {
                enemy.EatTarget = root_bone;
                enemy.GetUnit().SetEat();
            }
        }
    }
    public override void TakeDamage(int DamageValue)
    {
        Health = 0;
    }

    public override void Die()
    {
        GetComponent<NavMeshAgent>().enabled = false;
    }
    void OnDestroy()
    {
        if (Singleton<NewAI>.GetInstance() != null)
            Singleton<NewAI>.GetInstance().RemoveNeutralUnit(gameObject);
    }
}
