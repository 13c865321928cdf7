/*
 * Builds and loads one bottom banner ad the first time any Global starts, keeps it in static
 * fields, and shows that banner on every Start.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class Global : MonoBehaviour {
    public static AdRequest request;
    public static BannerView bannerView = null;
    public static bool started = false;
    void Start()
    {
        // The static started flag keeps later scene loads from building another banner; they only
        // show the existing one.
        if (!started)
        {
            bannerView = new BannerView("YOUR_AD_UNIT_ID",
                                         AdSize.Banner, AdPosition.Bottom);
            request = new AdRequest.Builder()
                .SetGender(Gender.Male)
                .AddKeyword("Minecraft")
                .AddKeyword("Game")
                .Build();
            bannerView.LoadAd(request);
            started = true;
        }
        bannerView.Show();
    }
    public static void reloadAd()
    {
        // A Global Start must have run first, or bannerView is still null.
        bannerView.Show();
    }
}
