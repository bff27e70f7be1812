using System.Collections.Generic;
using Smooth.Pools;
using UnityEngine;

/// <summary>
/// A place where enemies spawn. Its trigger sphere offers it to the respawner's spawn and mob
/// queues while the player is inside, and takes it back when he leaves.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class SpawnPoint : MonoBehaviour
{
    /// <summary>
    /// Path distance from the level's start, scaled to 0..1 over the level's points.
    /// </summary>
    public float DistanceFromStart;
    public float Hardness;
    public float MagnitudeFromStart;
    public int spawnlimit;
    public int spawned;
    public bool allowed = true;
    public List<AI_Agent_Enemy> Spawned = new List<AI_Agent_Enemy>();

    /// <summary>
    /// Pool name keywords this point spawns from, e.g. "Police"; the empty keyword allows every
    /// pool.
    /// </summary>
    public List<string> Categories = new List<string> { "" };

    public List<Pool<GameObject>> GetAllowedPools()
    {
        List<Pool<GameObject>> pools = new List<Pool<GameObject>>();
        foreach (string category in Categories)
            pools.AddRange(Pools.Enemies.GetEnemyPoolByName(category));
        return pools;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Singleton<Dispather>.GetInstance().Respawner.Spawn(this);
            Singleton<Dispather>.GetInstance().Respawner.MobQueueAdd(this);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Singleton<Dispather>.GetInstance().Respawner.SpawnRemove(this);
            Singleton<Dispather>.GetInstance().Respawner.MobQueueRemove(this);
        }
    }
}
