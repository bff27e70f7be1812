// Stands in for Google Mobile Ads (GoogleMobileAds.Api): an interstitial that loads at once and, when
// shown, only logs; nothing is displayed.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Debug.Log("GoogleMobileAds: interstitial " + adUnitId + " shown (nothing is displayed)");
        }
    }
}
