using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One game-wide T, kept across scene loads. The first access takes the T in the scene, or creates
/// one on a new GameObject; a second copy that a reloaded scene brings is destroyed. Each adopted
/// instance has its InitOnAwake called once, after it is cached.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;

    /// <summary>
    /// Read and written through Singleton&lt;MonoBehaviour&gt;, so one flag covers every T.
    /// </summary>
    static bool _quitting;

    /// <summary>
    /// Null once the application is quitting. A live cached instance is returned without any
    /// engine lookup, so worker threads may call this once the instance exists.
    /// </summary>
    public static T GetInstance()
    {
        if (Singleton<MonoBehaviour>._quitting)
        {
            return null;
        }
        if (_instance == null)
        {
            T found = FindObjectOfType<T>();
            Adopt(found != null ? found : new GameObject(typeof(T).Name).AddComponent<T>());
        }
        return _instance;
    }

    /// <summary>
    /// Also reached from GetInstance, since a subclass that declares its own Awake hides this one.
    /// </summary>
    static void Adopt(T instance)
    {
        if (ReferenceEquals(_instance, instance))
        {
            return;
        }
        _instance = instance;
        DontDestroyOnLoad(instance.transform.root.gameObject);
        CallInitOnAwake(instance);
    }

    /// <summary>
    /// Calls the InitOnAwake that the instance's class declares, whatever its access.
    /// </summary>
    internal static void CallInitOnAwake(MonoBehaviour instance)
    {
        for (Type type = instance.GetType(); type != null; type = type.BaseType)
        {
            MethodInfo init = type.GetMethod("InitOnAwake", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (init != null)
            {
                ((Action) Delegate.CreateDelegate(typeof(Action), instance, init))();
                return;
            }
        }
    }

    private void Awake()
    {
        if (_instance != null && !ReferenceEquals(_instance, this))
        {
            Destroy(gameObject);
            return;
        }
        Adopt(this as T);
    }

    private void OnApplicationQuit()
    {
        Singleton<MonoBehaviour>._quitting = true;
    }
}
