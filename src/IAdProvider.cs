using System;

/// <summary>
/// Interstitial and rewarded ads.
/// </summary>
public interface IAdProvider
{
    void LoadAD();

    void ShowAD(Action onclose);

    /// <summary>
    /// rewardCallback runs only when the ad was watched to the end.
    /// </summary>
    void ShowRewardedAD(Action onclose, Action rewardCallback);

    bool isAdLoading { get; }
}
