/*
 * Wraps a single Google Mobile Ads InterstitialAd. InitAD creates it for the fixed unit id, LoadAD
 * creates it on demand and requests an ad, and ShowAD displays it only once it is loaded. ShowAD
 * and isAdLoading read the interstitial directly, so LoadAD or InitAD must run first.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class NativeAdmobProvider : Singleton<NativeAdmobProvider>, IAdProvider
{

    private InterstitialAd interstitial;
    private string adUnitId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

    public NativeAdmobProvider()
    {
    }

    public void InitAD()
    {
        interstitial = new InterstitialAd(adUnitId);
    }

    public void LoadAD()
    {
        if (interstitial == null)
        {
            InitAD();
        }

        AdRequest request = new AdRequest.Builder().Build();


        // Load the interstitial with the request.
        interstitial.LoadAd(request);
    }

    /// <summary>
    /// When no ad is loaded, nothing is shown. onclose is not invoked in either branch.
    /// </summary>
    public void ShowAD(Action onclose)
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }

    public void ShowRewardedAD(Action onclose, Action rewardCallback)
    {}


    public bool isAdLoading{
        // Stays true until the interstitial reports that it has loaded.
        get { return !interstitial.IsLoaded(); } }

    public bool isRewardedAdLoading { get { return false; } }
}
