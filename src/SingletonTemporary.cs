using UnityEngine;

/// <summary>
/// The T of the current scene: found there, never kept across scene loads, and null when the scene
/// has none. Only Signals, which no scene places, is created on demand.
/// </summary>
public class SingletonTemporary<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;

    /// <summary>
    /// A cached instance destroyed with its scene compares equal to null and is looked up again.
    /// </summary>
    public static T GetInstance()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<T>();
            if (_instance == null && typeof(T) == typeof(Signals))
            {
                _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
        }
        return _instance;
    }

    /// <summary>
    /// The first instance is cached and has its InitOnAwake called.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
        }
        if (ReferenceEquals(_instance, this))
        {
            Singleton<MonoBehaviour>.CallInitOnAwake(this);
        }
    }
}
