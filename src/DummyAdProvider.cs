/*
 * Implements IAdProvider by writing one log line per call through the dispatcher's logger. Neither
 * ShowAD nor ShowRewardedAD invokes its callbacks, so callers waiting on onclose or a reward get
 * no call. Both loading flags are always false.
 */
using System;
using UnityEngine;

public class DummyAdProvider : Singleton<DummyAdProvider>, IAdProvider
{
    #region IAd

    public void InitAD()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog("AD Inited");
    }

    public void LoadAD()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog("Load AD");
    }

    public void ShowAD(Action onclose)
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog("ShowAD");
    }
    public void ShowRewardedAD(Action onclose, Action rewardCallback)
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog("ShowRewardedAD");
    }

    public bool isAdLoading { get { return false; } }

    public bool isRewardedAdLoading { get { return false; } }

    #endregion
}
