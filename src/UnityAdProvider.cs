/*
 * Shows Unity Ads: plain interstitials through the default placement and rewarded videos through
 * the "rewardedVideo" placement. For a rewarded video, the close and reward callbacks are stored
 * in fields, and a loader is shown and time paused. HandleShowResult then restores both and fires
 * the callbacks when the ad reports its result. InitAD and LoadAD only log.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdProvider : Singleton<UnityAdProvider>, IAdProvider
{
    private Action rewardCallback;
    private Action closeCallback;

    #region IAd

    public bool isAdLoading
    {
        get
        {
            return !Advertisement.IsReady();
        }
    }

    public bool isRewardedAdLoading
    {
        get
        {
            return !Advertisement.IsReady("rewardedVideo");
        }
    }

    public void InitAD()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog("Not implemented in UnityAdProvider");
    }

    public void LoadAD()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog("Not implemented in UnityAdProvider");
    }

    /// <summary>
    /// The loader is shown and hidden around Show within this one call. onclose runs when the ad
    /// closes, whatever its outcome, or at once when no ad is ready.
    /// </summary>
    public void ShowAD(Action onclose)
    {
        if (Advertisement.IsReady())
        {
            Singleton<PlayServices>.GetInstance().ShowLoader();
            Advertisement.Show(null, new ShowOptions { resultCallback = result => onclose() });
            Singleton<PlayServices>.GetInstance().HideLoader();
        }
        else
        {
            onclose();
        }
    }

    /// <summary>
    /// When the placement is not ready, nothing happens and neither callback runs. The callbacks
    /// are held in fields, so a second call before the first result arrives replaces them.
    /// </summary>
    public void ShowRewardedAD(Action onclose, Action callback)
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            rewardCallback = callback;
            closeCallback = onclose;
            Singleton<PlayServices>.GetInstance().ShowLoader();
            // Time scale 0 pauses the game while the video plays; HandleShowResult sets it back to
            // 1.
            Singleton<TimeController>.GetInstance().SetTimeScale(0, true);
            Advertisement.Show("rewardedVideo", options);
        }
    }

    /// <summary>
    /// Runs for every outcome. The close callback, hiding the loader and restoring time come first,
    /// and only a Finished result also grants the reward; Skipped and Failed just log. The stored
    /// callbacks are not cleared and stay set until the next rewarded call.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        if (closeCallback != null)
            closeCallback();
        Singleton<PlayServices>.GetInstance().HideLoader();
        Singleton<TimeController>.GetInstance().SetTimeScale(1, true);
        switch (result)
        {
            case ShowResult.Finished:

                Singleton<Dispather>.GetInstance().Logger.WriteLog("The ad was successfully shown.");
                if (rewardCallback != null)
                    rewardCallback();
                break;
            case ShowResult.Skipped:
                Singleton<Dispather>.GetInstance().Logger.WriteLog("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Singleton<Dispather>.GetInstance().Logger.WriteLog("The ad failed to be shown.");
                break;
        }
    }

    #endregion
}
