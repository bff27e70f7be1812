/*
 * An IAnalytics singleton whose Init writes a tagged line through the dispatcher's logger. The
 * view and event methods have empty bodies, and GetID returns a constant tracking id string.
 */
using UnityEngine;

public class AndroidAnalyticsByGoogle : Singleton<AndroidAnalyticsByGoogle>, IAnalytics
{
    private const string TAG = "Google Analytics ";

    public AndroidAnalyticsByGoogle()
    {
    }

    string GetID()
    {
        return "YOUR_GOOGLE_ANALYTICS_TRACKING_ID";
    }

    public void Init()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog(TAG, "Init analytics");
    }

    public void SendView(string viewName)
    {
    }

    public void SendEvent(string category, string action)
    {
    }

    public void SendEvent(string category, string action, string label)
    {
    }
}
