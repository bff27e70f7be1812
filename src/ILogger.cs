/// <summary>
/// The game's log. Declared in the global namespace so that it, not UnityEngine.ILogger, is meant.
/// </summary>
public interface ILogger
{
    /// <summary>
    /// Writes the arguments as one entry, joined without a separator.
    /// </summary>
    void WriteLog(params object[] input);
}
