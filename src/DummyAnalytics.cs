/*
 * Implements IAnalytics by writing each call to the Unity console with Debug.Log. Category, action
 * and label are joined into one line; for example, action "buy" in category "shop" logs "Analytics
 * send event buy in shop".
 */
using UnityEngine;

public class DummyAnalytics : Singleton<DummyAnalytics>, IAnalytics
{
    public void Init()
    {
        Debug.Log("Analytics inited");
    }

    public void SendView(string viewName)
    {
        Debug.Log("Analytics send view " + viewName);
    }

    public void SendEvent(string category, string action)
    {
        Debug.Log("Analytics send event " + action + " in " + category);
    }
    public void SendEvent(string category, string action, string label)
    {
        Debug.Log("Analytics send event " + action + " in " + category + " with " + label);
    }
}
