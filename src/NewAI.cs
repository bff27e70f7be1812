using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The zombie brain, driven from Update. Each enemy unit rests and wanders (or walks its waypoints
/// when it patrols), hears beacons, hears the targets within its hearing radius and sees those in
/// its view cones, runs to its target with its NavMeshAgent and bites it within attack range, once
/// per swing of its attack clip. With no target it eats its eat target; in arena mode it hunts the
/// player wherever he is. The targets are the human and the civilians.
/// </summary>
public class NewAI : Singleton<NewAI>
{
    /// <summary>
    /// None while the unit is pooled. Units in Chase or Attack are busy, so the respawner does not
    /// despawn them.
    /// </summary>
    public enum AIUnitState { None, Idle, Walk, Eat, Dead, Chase, Attack }

    /// <summary>Seconds a unit rests before it wanders on.</summary>
    const float RestTime = 3f;
    /// <summary>Seconds a unit lies after losing its first leg, before it crawls.</summary>
    const float FallTime = 1f;
    const float WalkSpeed = 0.8f;
    const float RunSpeed = 2.5f;
    const float CrawlSpeed = 0.4f;
    /// <summary>How near, along the ground, a unit comes to its meal.</summary>
    const float EatRange = 1f;
    const float EyeHeight = 1.6f;
    /// <summary>Walls block the view; zombie parts (layer 11) and Ignore Raycast objects do not.</summary>
    const int SightMask = Physics.DefaultRaycastLayers & ~(1 << 11);

    /// <summary>Indexed by AI_Agent_Enemy.NewAIid.</summary>
    public List<AIUnit> AIUnits = new List<AIUnit>();

    List<GameObject> Targets = new List<GameObject>();
    GameObject Human;

    public int RegisterEnemyUnit(GameObject enemy)
    {
        AIUnits.Add(new AIUnit(enemy));
        return AIUnits.Count - 1;
    }

    /// <summary>
    /// The player's camera becomes a target, and the one hunted in arena mode.
    /// </summary>
    public void RegisterHuman(GameObject playerCamera)
    {
        Human = playerCamera;
        RegisterNeutralUnit(playerCamera);
    }

    public void RegisterNeutralUnit(GameObject unit)
    {
        if (!Targets.Contains(unit))
            Targets.Add(unit);
    }

    /// <summary>
    /// Removes a target, the human as well as a civilian.
    /// </summary>
    public void RemoveNeutralUnit(GameObject unit)
    {
        Targets.Remove(unit);
    }

    /// <summary>
    /// A noise heard within radius of position: units with no target go there at a run. A lure
    /// also draws the units that have a target.
    /// </summary>
    public void AddBeacon(Vector3 position, float radius, bool lure = false)
    {
        foreach (AIUnit unit in AIUnits)
            unit.Hear(position, radius, lure);
    }

    /// <summary>
    /// Every unit hunts the player from now on, until it respawns.
    /// </summary>
    public void Arena()
    {
        foreach (AIUnit unit in AIUnits)
            unit.Agent.ArenaMode = true;
    }

    void Update()
    {
        foreach (AIUnit unit in AIUnits)
            unit.Update(this);
    }

    /// <summary>
    /// The nearest living target the agent hears or sees (an eating agent only hears); in arena
    /// mode the human.
    /// </summary>
    GameObject Perceive(AI_Agent_Enemy agent)
    {
        if (agent.ArenaMode)
            return Alive(Human) ? Human : null;
        GameObject nearest = null;
        float best = float.MaxValue;
        foreach (GameObject target in Targets)
        {
            if (!Alive(target))
                continue;
            Vector3 to = target.transform.position - agent.transform.position;
            if (to.magnitude < best && Notices(agent, target, to, agent.EatTarget != null))
            {
                best = to.magnitude;
                nearest = target;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Within a hearing radius the target is noticed at any angle; within a view cone (Angle wide)
    /// only when no wall is in between.
    /// </summary>
    static bool Notices(AI_Agent_Enemy agent, GameObject target, Vector3 to, bool hearOnly)
    {
        float distance = to.magnitude;
        to.y = 0f;
        float angle = Vector3.Angle(agent.transform.forward, to);
        RaycastHit hit;
        foreach (AI_Agent.FOV fov in agent.FieldsOfView)
        {
            if (distance > fov.Distance)
                continue;
            if (fov.isHear)
                return true;
            if (!hearOnly && angle <= fov.Angle / 2f && (!Physics.Linecast(agent.transform.position + Vector3.up * EyeHeight, target.transform.position + Vector3.up * 0.5f, out hit, SightMask) || hit.transform.root == target.transform.root))
                return true;
        }
        return false;
    }

    static bool Alive(GameObject target)
    {
        return target != null && target.activeInHierarchy && target.GetComponent<AI_Agent>().Health > 0;
    }

    /// <summary>
    /// One enemy's state, moves and animation.
    /// </summary>
    public class AIUnit
    {
        internal readonly AI_Agent_Enemy Agent;
        readonly NavMeshAgent Nav;
        readonly Animator Animator;
        int legs;
        float rest, fall;
        int swings, waypoint;

        public AIUnitState State { get; private set; }

        internal AIUnit(GameObject enemy)
        {
            Agent = enemy.GetComponent<AI_Agent_Enemy>();
            Nav = enemy.GetComponent<NavMeshAgent>();
            Animator = enemy.GetComponent<Animator>();
            Init();
        }

        /// <summary>
        /// Legs left. Losing the first fells the unit; it lies for FallTime and then crawls.
        /// </summary>
        public int LegsCount
        {
            get { return legs; }
            set
            {
                if (legs == 2 && value < 2)
                {
                    fall = FallTime;
                    State = AIUnitState.Idle;
                    Stop("Fall");
                }
                legs = value;
            }
        }

        /// <summary>
        /// The second leg can only go once the unit lies crawling.
        /// </summary>
        public bool CanShootSecondLeg { get { return fall <= 0f; } }

        /// <summary>
        /// A fresh life for a pooled unit: both legs, no meal, resting.
        /// </summary>
        public void Init()
        {
            legs = 2;
            fall = 0f;
            rest = RestTime;
            Agent.EatTarget = null;
            State = AIUnitState.Idle;
            Stop("Idle");
        }

        /// <summary>
        /// Called once the agent's EatTarget is set; the unit walks to it and eats.
        /// </summary>
        public void SetEat()
        {
            State = AIUnitState.Eat;
        }

        internal void Hear(Vector3 position, float radius, bool lure)
        {
            if (!Agent.isActiveAndEnabled || Agent.Health <= 0 || fall > 0f || (Agent.CurrentTarget != null && !lure) || (Agent.transform.position - position).sqrMagnitude > radius * radius)
                return;
            if (Agent.CurrentTarget != null)
                Agent.CurrentTarget = null;
            Agent.EatTarget = null;
            Walk(position, RunSpeed, "Run");
        }

        internal void Update(NewAI ai)
        {
            if (!Agent.gameObject.activeInHierarchy)
            {
                State = AIUnitState.None;
                return;
            }
            if (Agent.Health <= 0)
            {
                if (State != AIUnitState.Dead)
                    Stop("Death");
                State = AIUnitState.Dead;
                return;
            }
            if (fall > 0f)
            {
                fall -= Time.deltaTime;
                return;
            }
            GameObject target = Agent.CurrentTarget;
            if (target != null && !Alive(target))
                target = Agent.CurrentTarget = null;
            else if (target != null && !Agent.ArenaMode && Vector3.Distance(Agent.transform.position, target.transform.position) > Agent.LostRange)
            {
                // A lost target is looked for where it was last.
                Agent.CurrentTarget = null;
                Walk(target.transform.position, RunSpeed, "Run");
                return;
            }
            if (target == null && (target = ai.Perceive(Agent)) != null)
            {
                Agent.EatTarget = null;
                Agent.CurrentTarget = target;
            }
            if (target != null)
                Hunt(target);
            else if (Agent.EatTarget != null)
                Eat(Agent.EatTarget.transform.position);
            else if (State != AIUnitState.Walk || Nav.remainingDistance < 0.5f)
                Rest();
        }

        /// <summary>
        /// Within AttackRange the unit stops and bites at each swing; once biting it keeps on while
        /// the target stays within AttackRange × AttackRangeTolerance. A bitten-dead target is let
        /// go at once, so the unit is free to eat it.
        /// </summary>
        void Hunt(GameObject target)
        {
            Vector3 to = target.transform.position - Agent.transform.position;
            if (to.magnitude < Agent.AttackRange || (State == AIUnitState.Attack && to.magnitude < Agent.AttackRange * Agent.AttackRangeTolerance))
            {
                to.y = 0f;
                Agent.transform.rotation = Quaternion.LookRotation(to);
                if (State != AIUnitState.Attack)
                {
                    State = AIUnitState.Attack;
                    swings = 0;
                    Nav.isStopped = true;
                    Animator.Play("Attack", 0, 0f);
                }
                else if ((int)Animator.GetCurrentAnimatorStateInfo(0).normalizedTime > swings)
                {
                    swings++;
                    Agent.Damage(0);
                    if (!Alive(target))
                        Agent.CurrentTarget = null;
                }
            }
            else
            {
                State = AIUnitState.Chase;
                MoveTo(target.transform.position, RunSpeed, "Run");
            }
        }

        void Eat(Vector3 meal)
        {
            State = AIUnitState.Eat;
            Vector3 to = meal - Agent.transform.position;
            to.y = 0f;
            if (to.magnitude > EatRange)
                MoveTo(meal, WalkSpeed, "Walk");
            else
                Stop("Eat");
        }

        /// <summary>
        /// Rests for RestTime, then walks to its next waypoint or to a random place within
        /// WanderRange.
        /// </summary>
        void Rest()
        {
            if (State != AIUnitState.Idle)
            {
                State = AIUnitState.Idle;
                rest = RestTime;
                Stop("Idle");
            }
            if ((rest -= Time.deltaTime) > 0f)
                return;
            rest = RestTime;
            NavMeshHit hit;
            if (Agent.Patrol && Agent.Waypoints.Count > 0)
                Walk(Agent.Waypoints[waypoint++ % Agent.Waypoints.Count].position, WalkSpeed, "Walk");
            else if (NavMesh.SamplePosition(Agent.transform.position + Random.insideUnitSphere * Agent.WanderRange, out hit, Agent.WanderRange, NavMesh.AllAreas))
                Walk(hit.position, WalkSpeed, "Walk");
        }

        void Walk(Vector3 position, float speed, string animation)
        {
            State = AIUnitState.Walk;
            MoveTo(position, speed, animation);
        }

        void MoveTo(Vector3 position, float speed, string animation)
        {
            Nav.speed = legs < 2 ? CrawlSpeed : speed;
            Nav.isStopped = false;
            Nav.SetDestination(position);
            Animator.Play(legs < 2 ? "Crawl" : animation);
        }

        void Stop(string animation)
        {
            Nav.isStopped = true;
            Animator.Play(animation);
        }
    }
}
