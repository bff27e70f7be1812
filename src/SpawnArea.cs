using UnityEngine;

// PLACEHOLDER (compile only) — to be written for real under issue #7.
public class SpawnArea : MonoBehaviour
{
    public SpawnPoint GetRandomPoint()
    {
        return null;
    }
}
