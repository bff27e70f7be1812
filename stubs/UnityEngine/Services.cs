// Stand-in for the Unity services the scripts call: Unity Analytics (UnityEngine.Analytics), which logs every event it
// is sent and keeps the list, and Unity Ads (UnityEngine.Advertisements), which is always ready, shows nothing and
// reports each ad finished. Unity IAP (UnityEngine.Purchasing) lives with the shop, not here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0 }

    public static class Analytics
    {
        /// <summary>Every event sent, in order: its name and its data (null when sent without).</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Sent = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, null); }

        /// <summary>Logs "Analytics: name {key=value, ...}" and keeps the event in Sent.</summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            lock (Sent) Sent.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            string data = eventData == null ? "" : " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}";
            Debug.Log("Analytics: " + customEventName + data);
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        /// <summary>Called with the outcome once the ad is over.</summary>
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Always true: the stand-in shows its (empty) ad at once.</summary>
        public static bool IsReady() { return true; }
        public static bool IsReady(string placementId) { return true; }

        public static void Show() { Show(null, null); }

        /// <summary>Shows nothing, logs the placement and reports the ad watched to the end (ShowResult.Finished) at once.</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Advertisement: " + (placementId ?? "default placement") + " shown");
            if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Finished);
        }
    }
}
