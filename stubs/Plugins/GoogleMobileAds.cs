// Stand-in for the Google Mobile Ads SDK: a banner that loads and shows as printed lines.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum Gender { Male }

    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder SetGender(Gender gender) { return this; }
            public Builder AddKeyword(string keyword) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        string unitId;
        AdPosition position;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            unitId = adUnitId;
            this.position = position;
        }

        /// <summary>
        /// Only prints a line. The SDK instead requests an ad over the network and raises load
        /// events.
        /// </summary>
        public void LoadAd(AdRequest request) { Debug.Log("Banner " + unitId + " loads"); }

        public void Show() { Debug.Log("Banner " + unitId + " shows at the " + position); }
    }

    public class InterstitialAd { }
}
