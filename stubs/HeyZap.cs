// Stand-in for the HeyZap ads SDK: a video fetched for a tag is available until shown; showing
// prints what would be shown. No ad service is called.
using System.Collections.Generic;
using UnityEngine;

public static class HZVideoAd
{
    private static readonly HashSet<string> fetched = new HashSet<string>();

    public static void fetch(string tag) => fetched.Add(tag);

    public static bool isAvailable(string tag) => fetched.Contains(tag);

    public static void show(string tag)
    {
        fetched.Remove(tag);
        Debug.Log("[ad] video " + tag);
    }
}

public static class HZInterstitialAd
{
    public static void show(string tag) => Debug.Log("[ad] interstitial " + tag);
}
