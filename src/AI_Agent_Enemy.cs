/*
 * Handles an enemy agent's per-spawn setup and its death. Init prepares physics, colliders and
 * registration with NewAI, while InitOnEnable randomizes the face and blood tint on its materials.
 * CheckDie watches health changes and calls Die at zero or below. Die disables collisions and runs
 * a coroutine that counts the kill, burns the materials away and hands the object back to the
 * respawner. Material and collider lists are filled once and reused across respawns.
 */
using Smooth.Pools;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI_Agent_Enemy : AI_Agent
{

    public int NewAIid;
    public PhysicMaterial FireSparks;
    bool DieState;
    public Pool<GameObject> pool;
    Animator Animator;
    public List<Material> ZombieMaterials;
    List<Material> HairMaterials = new List<Material>();
    List<Collider> Colliders = new List<Collider>();
    Rigidbody rb;
    protected override void InitOnEnable()
    {
        // Only the first two skinned mesh renderers are read. Reading .material gives each
        // renderer its own material instance, so the per-spawn settings below do not touch other
        // enemies.
        if (ZombieMaterials.Count <= 0)
        {
            ZombieMaterials.Add(GetComponentsInChildren<SkinnedMeshRenderer>(true)[0].material);
            ZombieMaterials.Add(GetComponentsInChildren<SkinnedMeshRenderer>(true)[1].material);
        }
        if (HairMaterials.Count <= 0)
        {
            if (transform.Find("master/Reference/Hips/Spine/Spine1/Spine2/Neck/Head/Hairs") != null)
            {
                // Female variants carry three hair meshes under the head; a pumpkin mesh is added
                // whenever one is present.
                if (transform.name.Contains("Female"))
                {
                    HairMaterials.Add(transform.Find("master/Reference/Hips/Spine/Spine1/Spine2/Neck/Head/Hairs/Hair_1").GetComponent<MeshRenderer>().material);
                    HairMaterials.Add(transform.Find("master/Reference/Hips/Spine/Spine1/Spine2/Neck/Head/Hairs/Hair_2").GetComponent<MeshRenderer>().material);
                    HairMaterials.Add(transform.Find("master/Reference/Hips/Spine/Spine1/Spine2/Neck/Head/Hairs/Hair_3").GetComponent<MeshRenderer>().material);
                }
                if (transform.Find("master/Reference/Hips/Spine/Spine1/Spine2/Neck/Head/Hairs/pumpkin/Sphere001")!=null)
                {
                    HairMaterials.Add(transform.Find("master/Reference/Hips/Spine/Spine1/Spine2/Neck/Head/Hairs/pumpkin/Sphere001").GetComponent<MeshRenderer>().material);
                }
            }
        }
        int face = Utils.RandomRange(0, 7);
        Vector4 Blood = new Vector4(UnityEngine.Random.Range(0f, 0.5f), 1f, UnityEngine.Random.Range(0f, 1f), 1f);
        foreach (var item in ZombieMaterials)
        {
            // _Value is reset to 0 here because the death coroutine drives it up to 1, and a
            // re-enabled object keeps the same materials.
            item.SetInt("_Value", 0);
            item.SetInt("_Face", face);
            item.SetVector("_BloodColor", Blood);
        }

        foreach (var item in HairMaterials)
        {
            item.SetFloat("_Value", 0f);
        }
        
    }
    public override void Init()
    {

        rb = gameObject.GetComponent<Rigidbody>();
        if (rb == null)
            rb = gameObject.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        if (Colliders.Count == 0)
        {
            Colliders.AddRange(GetComponentsInChildren<Collider>(true));
        }
        root_bone = root_bone ?? GetComponentsInChildren<SkinnedMeshRenderer>(true)[0].rootBone.gameObject;
        if (Animator == null)
        {
            Animator = GetComponent<Animator>();
        }
        AIType = _AI_Type.Enemy_AI;
        gameObject.tag = "Enemy";
        GetComponent<CapsuleCollider>().enabled = true;
        CurrentTarget = null;
        // Health is set before CheckDie is subscribed, so this assignment cannot trigger Die.
        Health = 25;
        SetColliders(true);
        DieState = false;
        OnHealthChanged += CheckDie;
        // A negative id means the object has not been registered yet; otherwise the existing NewAI
        // unit at that index is reinitialized.
        if (NewAIid < 0)
            NewAIid = Singleton<NewAI>.GetInstance().RegisterEnemyUnit(gameObject);
        else
            Singleton<NewAI>.GetInstance().AIUnits[NewAIid].Init();
    }
    void CheckDie()
    {
        if (Health <= 0)
            Die();
    }
    public override void TakeDamage(int DamageValue)
    {
        Health -= DamageValue;
    }

    public SpawnPoint point;
    public override void Die()
    {
        // DieState is raised before Health is set to 0 because that assignment fires CheckDie,
        // which re-enters Die and returns here.
        if (DieState) return;
        DieState = true;
        Health = 0;
        if (point != null)
            point.Spawned.Remove(this);
        point = null;
        SetColliders(false);
        GetComponent<CapsuleCollider>().enabled = false;
        // Unity cannot start a coroutine on an inactive object, so an inactive enemy skips the
        // burn and despawn sequence.
        if (isActiveAndEnabled)
            StartCoroutine(DieEnemy());
    }
    IEnumerator DieEnemy()
    {


        Singleton<StatisticsManager>.GetInstance().Kills += 1;
        yield return new WaitForSeconds(1f);
        float Burn = 0f;
        Singleton<EffectManager>.GetInstance().InstantiateEffect(FireSparks, root_bone.transform.position, root_bone.transform.up);
        // Burn rises by twice the frame time, so the dissolve takes about half a second. At 60
        // frames per second each step adds about 0.033, and Burn reaches 1 after about 30 frames.
        while (Burn < 1f)
        {
            ZombieMaterials[0].SetFloat("_Value", Mathf.Clamp(Burn, 0f, 1f));
            ZombieMaterials[1].SetFloat("_Value", Mathf.Clamp(Burn, 0f, 1f));
            if (HairMaterials != null)
                for (int i = 0; i < HairMaterials.Count; i++)
                {
                    HairMaterials[i].SetFloat("_Value", Mathf.Clamp(Burn, 0f, 1f));
                }
            yield return null;
            Burn += Time.deltaTime * 2f;
        }
        Singleton<Dispather>.GetInstance().Respawner.Despawn(this);
        OnHealthChanged -= CheckDie;
    }
    void SetColliders(bool isOn)
    {
        foreach (Collider c in Colliders)
        {
            c.enabled = isOn;
        }
    }
    public NewAI.AIUnit GetUnit()
    {
        return Singleton<NewAI>.GetInstance().AIUnits[NewAIid];
    }


    public bool isDoctor, isWorker, isOffice, isSport, isMilitary, isCivillian, isPolice;
}
