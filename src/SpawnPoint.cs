using System.Collections.Generic;
using Smooth.Pools;
using UnityEngine;

// PLACEHOLDER (compile only) — to be written for real under issue #7.
public class SpawnPoint : MonoBehaviour
{
    public float DistanceFromStart;
    public float Hardness;
    public float MagnitudeFromStart;
    public int spawnlimit;
    public int spawned;
    public bool allowed = true;
    public List<AI_Agent_Enemy> Spawned = new List<AI_Agent_Enemy>();

    public List<Pool<GameObject>> GetAllowedPools()
    {
        return new List<Pool<GameObject>>();
    }
}
