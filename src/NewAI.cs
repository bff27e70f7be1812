using System.Collections.Generic;
using UnityEngine;

// PLACEHOLDER (compile only) — to be written for real under issue #7.
public class NewAI : Singleton<NewAI>
{
    public enum AIUnitState { None, Idle, Walk, Eat, Dead }

    public class AIUnit
    {
        public AIUnitState State;
        public int LegsCount = 2;
        public bool CanShootSecondLeg { get { return true; } }
        public void Init() { }
        public void SetEat() { }
    }

    public List<AIUnit> AIUnits = new List<AIUnit>();

    public int RegisterEnemyUnit(GameObject enemy) { AIUnits.Add(new AIUnit()); return AIUnits.Count - 1; }
    public void RegisterHuman(GameObject human) { }
    public void RegisterNeutralUnit(GameObject unit) { }
    public void RemoveNeutralUnit(GameObject unit) { }
    public void AddBeacon(Vector3 position, float radius, bool flag = false) { }
    public void Arena() { }
}
