using UnityEngine;

/// <summary>
/// A group of spawn points (its children) that a horde can come from.
/// </summary>
public class SpawnArea : MonoBehaviour
{
    /// <summary>
    /// One of the active child points at random; null when there is none.
    /// </summary>
    public SpawnPoint GetRandomPoint()
    {
        SpawnPoint[] points = GetComponentsInChildren<SpawnPoint>();
        return points.Length > 0 ? points[Random.Range(0, points.Length)] : null;
    }
}
