using UnityEngine;

public static class Vector3Extension
{
    /// <summary>
    /// The squared length of the path through the points, e.g. NavMeshPath.corners; callers take
    /// the square root for the distance. Fewer than two points give 0.
    /// </summary>
    public static float sqrMagnitude(this Vector3[] corners)
    {
        float length = 0;
        for (int i = 1; i < corners.Length; i++)
        {
            length += Vector3.Distance(corners[i - 1], corners[i]);
        }
        return length * length;
    }
}
