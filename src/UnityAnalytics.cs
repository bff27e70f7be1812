/*
 * Maps IAnalytics onto Unity Analytics custom events. Views and two-argument events send a bare
 * event named after the view or action, and the category is dropped. The three-argument form
 * attaches the label under a key equal to the action.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

public class UnityAnalytics : Singleton<UnityAnalytics>, IAnalytics
{
    public UnityAnalytics()
    {
    }

    public void Init()
    {
    }

    public void SendView(string viewName)
    {
        Analytics.CustomEvent(viewName);
    }

    public void SendEvent(string category, string action)
    {
        Analytics.CustomEvent(action);
    }

    public void SendEvent(string category, string action, string label)
    {
        var data = new Dictionary<string, object>();
        data.Add(action, label);
        Analytics.CustomEvent(action, data);
    }
}
