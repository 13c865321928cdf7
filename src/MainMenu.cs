/*
 * Runs a daily free-coins reward gated by a server clock and a rewarded video. freeCoinCheck
 * starts getTime, which compares the server time with the saved oldTime. It shows the freeCoins
 * button once 86400 seconds (24 hours) have passed, or when nothing is saved yet. claimCoins then
 * plays the video, grants the coins and stores the current time as the new oldTime.
 */
using UnityEngine;
using System.Collections;

public class MainMenu : MonoBehaviour {
    public string appId = "YOUR_ADCOLONY_ANDROID_APP_ID";
    public string zoneId = "YOUR_ADCOLONY_ANDROID_ZONE_ID";


    public GameObject freeCoins;
    // The time service answers this address with the current Unix time in seconds.
    public string timeAddress = "http://203.0.113.10/pixel_warfare/time.php";
    public bool loading = true;
    public int time = 0;
    public int oldTime = 0;
    public static GoogleMobileAds.Api.InterstitialAd interstitial;
    public bool canHave = false;
    // Use this for initialization
    void Start()
    {
        freeCoins.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { claimCoins(); });
    }

    void Update()
    {
        // Once a video is ready, the label in the button's third child is blanked.
        if (loading && canHave && AdColony.IsVideoAvailable(MyV4VC.instance.videoZone))
        {
            loading = false;
            freeCoins.transform.GetChild(2).GetComponent<UnityEngine.UI.Text>().text = string.Empty;
        }
    }

    public void freeCoinCheck()
    {
        StartCoroutine(getTime());
    }

    public void claimCoins()
    {
        if (AdColony.IsVideoAvailable(MyV4VC.instance.videoZone))
        {
            AdColony.ShowVideoAd(MyV4VC.instance.videoZone);
            Saving.incrementValue("coins", 15);
            // Saving time, the value fetched by getTime, restarts the 24-hour wait from this
            // claim.
            Saving.setValue("oldTime", string.Empty + time);

            if(Application.platform == RuntimePlatform.Android)
            {
                // Schedules a reminder for 86400 seconds later, on Android only.
                LocalNotification.SendNotification(2, 86400, "Pixel Warfare", "Your daily free coins are ready to be claimed!", new Color32(0xff, 0x44, 0x44, 255), true, true, true, "app_icon");
            }

            Saving.saveGame();
            freeCoins.SetActive(false);
            MenuHandler.instance.refreshInfo();
            Util.showMessage("More coins will be available in 24 hours!");
        }
    }

    IEnumerator getTime()
    {
        WWW req = new WWW(timeAddress);
        yield return req;
        Util.processMessage();

        if (req.error == null)
        {
            time = int.Parse(req.text);
            string oldTimeS = Saving.getValue("oldTime");

            if (!oldTimeS.Equals(string.Empty))
            {
                oldTime = int.Parse(oldTimeS);
                // Example: a saved value of 1000 and a server time of 87400 differ by exactly
                // 86400, which qualifies.
                if (time - oldTime >= 86400)
                {
                    freeCoins.SetActive(true);
                    canHave = true;
                }
            }
            else
            {
                // A first check stores the current time and offers the coins right away.
                oldTime = time;
                Saving.setValue("oldTime", string.Empty + oldTime);
                Saving.saveGame();
                freeCoins.SetActive(true);
                canHave = true;
            }
        }
        else
        {
            print("error: " + req.error);
        }
    }
}
