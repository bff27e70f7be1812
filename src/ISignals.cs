using System;

/// <summary>
/// Named UI and game events, dispatched to every listener of the signal.
/// </summary>
public interface ISignals
{
    void AddListener(Signal signal, Action listener);

    void Dispatch(Signal signal);
}
