/*
 * Plays short-lived effects taken from object pools and hands them back to their pool after a
 * delay. Start prewarms every pool in Pools.Effects.EffectPools. Each InstantiateEffect overload
 * that takes a surface finds a pool by the surface's name through GetPool and passes it to the
 * pool overload. That overload borrows an object, places it, aims it along the surface normal,
 * parents and activates it, and starts a PutBack coroutine. PutAllBack cancels every pending
 * PutBack and prewarms the pools again.
 */
using Smooth.Pools;
using System.Collections;
using UnityEngine;

public class EffectManager : Singleton<EffectManager>
{
    private const string Class = "EffectManager ";
    private void Start()
    {
        PrewarmEffects();
    }

    public void PrewarmEffects()
    {
        for (int i = 0; i < Pools.Effects.EffectPools.Length; i++)
        {
            Pools.Effects.EffectPools[i].ForcePrewarm();
        }
    }

    /// <summary>
    /// Waits RecycleTime seconds of scaled time and then one more frame before releasing. The Unity
    /// null check skips the release if the effect was destroyed in the meantime, for example along
    /// with its parent.
    /// </summary>
    IEnumerator PutBack(GameObject Effect, Pool<GameObject> pool, float RecycleTime)
    {             
        yield return new WaitForSeconds(RecycleTime);
        yield return null;
        if(Effect != null)
        pool.Release(Effect);
    }

    public void PutAllBack()
    {
        // This cancels every pending PutBack, so effects that are out at that moment are not
        // released by their coroutines.
        StopAllCoroutines();
        PrewarmEffects();
    }

    public void InstantiateEffect(PhysicMaterial surface, Vector3 position, Vector3 normal, Transform parent = null)
    {
        if (surface == null)
        {
            return;
        }
        InstantiateEffect(GetPool(surface.name), position, normal, parent);
    }

    public void InstantiateEffect(string surface, Vector3 position, Vector3 normal, Transform parent = null)
    {
        // Only an empty name returns early; a null string throws here on Length.
        if(surface.Length == 0)
        {
            return;
        }
        InstantiateEffect(GetPool(surface), position, normal, parent);
    }

    /// <summary>
    /// Same as the overload above, except that the caller chooses the recycle delay instead of the
    /// default of 3 seconds.
    /// </summary>
    public void InstantiateEffect(PhysicMaterial surface,Vector3 position, Vector3 normal, Transform parent,float RecycleTime)
    {
        if (surface == null)
        {
            return;
        }
        InstantiateEffect(GetPool(surface.name), position, normal, parent, RecycleTime);
    }

    public void InstantiateEffect(Pool<GameObject> pool, Vector3 position, Vector3 normal, Transform parent, float RecycleTime = 3)
    {
        if (pool == null)
        {
            return;
        }

        GameObject newEffect = pool.Borrow();
        newEffect.transform.position = position;
        // Looking at position plus normal points the effect's forward axis along the surface
        // normal, with world up as the roll reference.
        newEffect.transform.LookAt(normal + position, Vector3.up);
        newEffect.transform.SetParent(parent);
        newEffect.SetActive(true);

        // Coroutines can't start on an inactive or disabled behaviour, so an effect borrowed in
        // that state is never released by this manager.
        if (isActiveAndEnabled)
            StartCoroutine(PutBack(newEffect, pool, RecycleTime));
    }

    private Pool<GameObject> GetPool(string EffectName)
    {
        for (int i = 0; i < Pools.Effects.EffectPools.Length; i++)
        {
            // Matching is a substring test, and the first pool in array order that matches wins.
            // For example, a pool whose name contains "Metal" matches the surface name "Metal".
            // When nothing matches, the result is null and the caller returns without borrowing.
            if (Pools.Effects.EffectPools[i].name.Contains(EffectName))
            {
                return Pools.Effects.EffectPools[i];
            }            
        }
        return null;
    }
}
