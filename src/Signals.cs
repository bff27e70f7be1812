using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The signal hub of a scene. Listeners are never removed; they go with the scene's instance.
/// </summary>
public class Signals : MonoBehaviour, ISignals
{
    readonly Dictionary<Signal, Action> _listeners = new Dictionary<Signal, Action>();

    /// <summary>
    /// A listener already held for the signal (same target and method) is not added again, since
    /// callers register on every enable.
    /// </summary>
    public void AddListener(Signal signal, Action listener)
    {
        Action listeners;
        if (!_listeners.TryGetValue(signal, out listeners))
        {
            _listeners[signal] = listener;
        }
        else if (Array.IndexOf(listeners.GetInvocationList(), listener) < 0)
        {
            _listeners[signal] = listeners + listener;
        }
    }

    /// <summary>
    /// Calls the signal's listeners in the order they were added, skipping those whose object has
    /// been destroyed.
    /// </summary>
    public void Dispatch(Signal signal)
    {
        Action listeners;
        if (!_listeners.TryGetValue(signal, out listeners))
        {
            return;
        }
        foreach (Action listener in listeners.GetInvocationList())
        {
            if (listener.Target is Object target && target == null)
            {
                continue;
            }
            listener();
        }
    }
}
