using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Both bounds are inclusive: (0, 2) gives 0, 1 or 2.
    /// </summary>
    public static int RandomRange(int min, int max)
    {
        return Random.Range(min, max + 1);
    }

    public static bool HasNavMeshPath(Vector3 from, Vector3 to)
    {
        var path = new NavMeshPath();
        NavMesh.CalculatePath(from, to, NavMesh.AllAreas, path);
        return path.status == NavMeshPathStatus.PathComplete;
    }

    /// <summary>
    /// The squared length of the navmesh path between the points; 0 when there is none.
    /// </summary>
    public static float NavMeshDistance(Vector3 from, Vector3 to)
    {
        var path = new NavMeshPath();
        NavMesh.CalculatePath(from, to, NavMesh.AllAreas, path);
        return Vector3Extension.sqrMagnitude(path.corners);
    }

    /// <summary>
    /// True when something lies on the line from one point to the other; hit tells what.
    /// </summary>
    public static bool Raycast(Vector3 from, Vector3 to, ref RaycastHit hit)
    {
        return Physics.Linecast(from, to, out hit);
    }

    /// <summary>
    /// Keeps the first of equal items, in order.
    /// </summary>
    public static void RemoveDuplicates<T>(ref List<T> list)
    {
        list = list.Distinct().ToList();
    }

    public static void Shuffle<T>(ref List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T item = list[i];
            list[i] = list[j];
            list[j] = item;
        }
    }

    /// <summary>
    /// Reports a build the platform cannot confirm as genuine, the way tampering is reported.
    /// Player data is kept.
    /// </summary>
    public static void GenuineCheck()
    {
        if (!Application.genuine)
        {
            Singleton<Dispather>.GetInstance().Native.ShowMessage("Not genuine", "This copy of the game could not be verified.");
            Singleton<Dispather>.GetInstance().Analytics.SendEvent("Misc", "Genuine");
        }
    }
}
