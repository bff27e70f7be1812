/// <summary>
/// Calls into the host platform: app identity and native message boxes.
/// </summary>
public interface INativeWrapper
{
    string AppName { get; }

    string AppCode { get; }

    void RequestAppiInfo();

    void ShowMessage(string title, string message);
}
