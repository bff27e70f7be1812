/*
 * Provides the shared base for the game's AI characters. OnEnable resets detection ranges, attack
 * range and base health, then calls the subclass hooks Init and InitOnEnable in that order. Health
 * and CurrentTarget are properties whose setters raise OnHealthChanged and OnTargetChanged, so
 * subclasses react to damage and retargeting by subscribing to these callbacks. Trigger contacts
 * are forwarded to TriggerEnterAction. Damage lets an agent hurt its current target by message
 * when that target is in range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AI_Agent : MonoBehaviour
{
    //---------------------------------------------
    // CONSTANTS //
    //---------------------------------------------
    private const float rad = 0.01745f;

    #region Variables
    //---------------------------------------------
    //INSPECTOR VARIABLES //
    //---------------------------------------------
    [Header("Arena")]
    public bool ArenaMode;
    [HideInInspector]public _AI_Type AIType;
    [HideInInspector]public FOV[] FieldsOfView;
    [HideInInspector]public float AttackRange;
    [HideInInspector]public float AttackRangeTolerance;
    [HideInInspector]public float WanderRange;
    [HideInInspector]public float LostRange;

    [HideInInspector]public int BaseHealth;

    public List<Transform> Waypoints = new List<Transform>();
    public bool ShowOnRadar = true;
    public bool Patrol;

    //---------------------------------------------
    //PRIVATE VARIBALES//
    //---------------------------------------------

    private GameObject Target;
    public GameObject CurrentTarget
    {
        get { return Target; }
        // Setting a target sends hasTargeted to the new target's object, so an agent that becomes
        // targeted raises its own OnTargeted. OnTargetChanged fires on every assignment, even for
        // null or an unchanged value.
        set
        {
            Target = value;
            if(Target != null)
                Target.SendMessage("hasTargeted",SendMessageOptions.DontRequireReceiver);
            if (OnTargetChanged != null)
                OnTargetChanged();
        }
    }
    public GameObject EatTarget { get; set; }
    private int _Health;
    public virtual int Health
    {
        get { return _Health; }
        set {
            _Health = value;
            ShowOnRadar = _Health > 0;
            if (OnHealthChanged != null)
            {
                OnHealthChanged();
            }
        }
    }
    //---------------------------------------------
    //AI STUFF //
    //---------------------------------------------

    #region INIT

    public abstract void Init();
    public abstract void Die();
    public abstract void TakeDamage(int DamageValue);

    #region ACTIONS
    public Action OnHealthChanged, OnTargetChanged, OnTargeted;
    #endregion
    #endregion INIT
    #region BIEGI
    void Awake()
    {
    }
    protected GameObject root_bone;
    protected virtual void InitOnEnable()
    {

    }
    protected virtual void TriggerEnterAction(Collider other)
    {

    }
    void OnEnable()
    {
        // These values are rebuilt on every enable, so a re-enabled agent starts fresh. Only the
        // last entry is marked isHear, and it has a zero angle.
        FieldsOfView = new FOV[]
        {
            new FOV(20f, 15f,false),
            new FOV(12f, 50f,false),
            new FOV(6f, 179f,false),
            new FOV(4f, 0f,true)
        };
        AttackRange = 4f;
        AttackRangeTolerance = 1.1f;
        WanderRange = 5f;
        LostRange = 20f;
        BaseHealth = 100;
        // The defaults must be set before Init, because a subclass may read them there, as the
        // neutral agent does with BaseHealth.
        Init();
        InitOnEnable();
    }
    void OnTriggerEnter(Collider other)
    {
        TriggerEnterAction(other);
    }

    #endregion BIEGI
    #region Util
    void hasTargeted()
    {
        if (OnTargeted != null)
            OnTargeted();
    }
    #endregion
    #region Enums
    public enum _AI_Type
    {
        Enemy_AI,
        Neutral_AI
    }
    [Serializable]
    public class FOV
    {
        [Range(1, 100)]
        public float Distance;
        [Range(1, 179)]
        public float Angle;
        public bool isHear;
        public FOV(float distance, float angle,bool ishear)
        {
            Distance = distance;
            Angle = angle;
            isHear = ishear;
        }
    }
    #endregion
    #endregion
    //---------------------------------------------
    //Public API//
    //---------------------------------------------
    public void Damage(int DamageValue)
    {
        if (DamageValue == 0) DamageValue = Utils.RandomRange(1, 10) + (Singleton<StatisticsManager>.GetInstance().PlayerLevel / 3);
        // Squared distances are compared to avoid a square root. With range 4 and tolerance 1.1
        // the limit is 4.4 squared, or 19.36. A target 4.3 away (18.49) is hit; one 4.5 away
        // (20.25) is not.
        if (CurrentTarget != null && (transform.position - CurrentTarget.transform.position).sqrMagnitude < (AttackRange*AttackRange) * AttackRangeTolerance*AttackRangeTolerance)
            CurrentTarget.transform.SendMessage("TakeDamage", DamageValue, SendMessageOptions.DontRequireReceiver);
    }
    protected void EatTrigger()
    {
        SphereCollider EatBox = gameObject.GetComponent<SphereCollider>();

        // The OR-assignment only ever turns the collider on. Once health reaches zero it is
        // enabled, and later health changes never disable it here.
        EatBox.enabled |= Health <= 0;
    }
}
