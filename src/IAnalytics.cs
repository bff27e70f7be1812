/// <summary>
/// Screen views and events sent to an analytics backend. Init runs before the first view.
/// </summary>
public interface IAnalytics
{
    void Init();

    void SendView(string viewName);

    void SendEvent(string category, string action);

    void SendEvent(string category, string action, string label);
}
