// Stand-in for the AdColony video ad SDK: configured zones are ready, and a video plays at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
    public delegate void VideoFinishedDelegate(bool adWasShown);
    public delegate void V4VCResultDelegate(bool success, string name, int amount);

    public static VideoFinishedDelegate OnVideoFinished;
    public static V4VCResultDelegate OnV4VCResult;
    static HashSet<string> zones = new HashSet<string>();

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        zones.UnionWith(zoneIds);
    }

    public static bool IsVideoAvailable(string zoneId) { return zones.Contains(zoneId); }

    public static bool IsV4VCAvailable(string zoneId) { return zones.Contains(zoneId); }

    /// <summary>The SDK calls back as a message of its own, so a script's exception is printed and stays there.</summary>
    public static void ShowVideoAd(string zoneId)
    {
        Debug.Log("Video ad plays in zone " + zoneId);
        EngineHost.Guard(() => OnVideoFinished(true));
    }

    /// <summary>A rewarded view: the video, then its result.</summary>
    public static void ShowV4VC(bool popupResult, string zoneId)
    {
        ShowVideoAd(zoneId);
        EngineHost.Guard(() => OnV4VCResult(true, "coins", 2));
    }

    public static void OfferV4VC(bool popupResult, string zoneId) { ShowV4VC(popupResult, zoneId); }
}
