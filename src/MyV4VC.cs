/*
 * Sets up AdColony callbacks and per-platform zones, and grants coins after a rewarded video.
 * Start runs Initialize and then publishes instance, whose videoZone MainMenu uses. OnV4VCResult
 * adds 2 coins on success, saves the game and refreshes the menu profile.
 */
using UnityEngine;

public class MyV4VC : MonoBehaviour
{
    public string zoneId = "YOUR_ADCOLONY_ANDROID_ZONE_ID";
    public string videoZone = "YOUR_ADCOLONY_ANDROID_VIDEO_ZONE_ID";
    public static MyV4VC instance;

    
    void Start()
    {
        Initialize();
        instance = this;
    }

    public void Initialize()
    {
        //ADCOLONY
        AdColony.OnVideoFinished = OnVideoFinished;
        AdColony.OnV4VCResult = OnV4VCResult;

        // Only Android and iOS configure AdColony; on other platforms the field defaults stay and
        // Configure is not called.
        if (Application.platform == RuntimePlatform.Android)
        {
            zoneId = "YOUR_ADCOLONY_ANDROID_ZONE_ID";
            videoZone = "YOUR_ADCOLONY_ANDROID_VIDEO_ZONE_ID";
            AdColony.Configure(Settings.VERSION, "YOUR_ADCOLONY_ANDROID_APP_ID", new string[] { zoneId, videoZone });
        }

        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            zoneId = "YOUR_ADCOLONY_IOS_ZONE_ID";
            videoZone = "YOUR_ADCOLONY_IOS_VIDEO_ZONE_ID";
            AdColony.Configure(Settings.VERSION, "YOUR_ADCOLONY_IOS_APP_ID", new string[] { zoneId, videoZone });
        }
    }

    public void PlayV4VCAd(string zoneID, bool prePopup, bool postPopup)
    {
        if (AdColony.IsV4VCAvailable(zoneID))
        {
            // With prePopup, AdColony's offer prompt is shown first; otherwise the video plays at
            // once, and postPopup is passed through either way.
            if (prePopup)
            {
                AdColony.OfferV4VC(postPopup, zoneID);
            }
            else
            {
                AdColony.ShowV4VC(postPopup, zoneID);
            }
        }
    }

    void OnVideoFinished(bool ad_was_shown)
    {
    }

    void OnV4VCResult(bool success, string name, int amount)
    {
        if (success)
        {
            Saving.incrementValue("coins", 2);
            Saving.saveGame();
            MenuHandler.instance.refreshInfo();
        }
    }
}
