/*
 * Sends ad calls to two concrete providers. Init and load go to both the AdMob and Unity
 * singletons, and interstitials alternate between them by a call counter. Rewarded ads and their
 * readiness come only from the Unity provider, and the interstitial loading flag reflects only the
 * AdMob side.
 */
using System;
using UnityEngine;

public class AdMediator : Singleton<AdMediator>, IAdProvider
{
    private int counter;

    #region IAd

    public void InitAD()
    {
        Singleton<NativeAdmobProvider>.GetInstance().InitAD();
        Singleton<UnityAdProvider>.GetInstance().InitAD();
    }

    public void LoadAD()
    {
        Singleton<NativeAdmobProvider>.GetInstance().LoadAD();
        Singleton<UnityAdProvider>.GetInstance().LoadAD();
    }

    /// <summary>
    /// Every fourth call goes to Unity and resets the counter. For example, calls 1, 2 and 3 go to
    /// AdMob, call 4 goes to Unity, and call 5 goes to AdMob again.
    /// </summary>
    public void ShowAD(Action onclose)
    {
        counter++;
        if (counter == 4)
        {
            Singleton<UnityAdProvider>.GetInstance().ShowAD(onclose);
            counter = 0;
        }
        else
            Singleton<NativeAdmobProvider>.GetInstance().ShowAD(onclose);
    }

    public void ShowRewardedAD(Action onclose, Action rewardCallback)
    {
            Singleton<UnityAdProvider>.GetInstance().ShowRewardedAD(onclose, rewardCallback);
    }

    public bool isAdLoading
    {
        get { return Singleton<NativeAdmobProvider>.GetInstance().isAdLoading; }
    }

    public bool isRewardedAdLoading
    {
        get
        {
            return Singleton<UnityAdProvider>.GetInstance().isRewardedAdLoading;
        }
    }

    #endregion
}
