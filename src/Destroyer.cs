/*
 * On Awake, destroys its object when DestroyOnAwake is set. It can also mark the object, and with
 * recursively each ancestor first, to survive scene loads.
 */
using UnityEngine;

public class Destroyer : MonoBehaviour
{
    public bool DestroyOnAwake = true;
    public bool DoNotDestroyOnLoad;
    public bool recursively;
    void Awake()
    {
        if (DestroyOnAwake)
        {
            Destroy(gameObject);
        }
        if (DoNotDestroyOnLoad)
        {
            DNDOL(transform);
        }
    }

    void DNDOL(Transform t)
    {
        if (t.parent != null && recursively)
            DNDOL(t.parent);
        DontDestroyOnLoad(t.gameObject);
    }

    void Destroy()
    {
        Destroy(gameObject);
    }
}
