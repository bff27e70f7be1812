/*
 * An IAdProvider singleton whose rewarded-ad call only writes a log line through the dispatcher's
 * logger. The interstitial members have empty bodies, and the loading flags read a private field
 * or the constant false.
 */
using System;
using UnityEngine;

public class AndroidAdMobProvider : Singleton<AndroidAdMobProvider>, IAdProvider
{
    private const string TAG = "AdMobProvider ";

    private bool AdLoaded;

    private bool _isAdLoading;

    #region IAd
    public void ShowRewardedAD(Action onclose, Action rewardCallback)
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog("Not implemented in AndroidAdMobProvider");
    }

    /// <summary>
    /// Returns a constant ad unit id string.
    /// </summary>
    protected string GetInterstitialID()
    {
        return "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    }
    public void InitAD()
    {
    }

    public void LoadAD()
    {
    }

    void OnInterstisialsLoaded()
    {
    }

    public void ShowAD(Action onclose)
    {
    }

    public bool isAdLoading
    {
        get { return _isAdLoading; }
    }

    /// <summary>
    /// Rewarded ads are always reported as not loading.
    /// </summary>
    public bool isRewardedAdLoading {
        get { return false;
    }
    }

    #endregion
}
