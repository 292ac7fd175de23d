// Stand-in for the mobile plug-ins' ads (interstitials and banner), local notifications, share
// sheet and native message box. Loading an interstitial reports it loaded a frame later and
// showing one reports it closed; notifications are kept in a list; shares write the picture into
// the data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum GADBannerSize { SMART_BANNER }

public class GoogleMobileAdBanner
{
    public int id;
    public Action<GoogleMobileAdBanner> OnOpenedAction;
    public void Hide() { Debug.Log("Ads: banner " + id + " hidden"); }
}

public static class GoogleMobileAd
{
    private static UnionAssets.FLE.EventDispatcher events;
    private static int bannerCount;

    /// <summary>Starts the ad service afresh, with no listeners.</summary>
    public static void Init()
    {
        events = new GameObject("GoogleMobileAd").AddComponent<UnionAssets.FLE.EventDispatcher>();
    }

    public static void AddTestDevice(string deviceId) { }
    public static void TagForChildDirectedTreatment(bool tag) { }

    public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
    {
        Debug.Log("Ads: banner " + size + " at " + anchor);
        return new GoogleMobileAdBanner { id = ++bannerCount };
    }

    public static void DestroyBanner(int id) { Debug.Log("Ads: banner " + id + " destroyed"); }

    public static void addEventListener(string eventName, Action listener) { events.addEventListener(eventName, listener); }

    /// <summary>The ad arrives a frame later, as from a real ad service.</summary>
    public static void LoadInterstitialAd() { events.StartCoroutine(ReportLoaded()); }

    private static IEnumerator ReportLoaded()
    {
        yield return null;
        events.dispatch("on_interstitial_ad_loaded", null);
    }

    public static void ShowInterstitialAd()
    {
        Debug.Log("Ads: interstitial shown");
        events.dispatch("on_interstitial_ad_closed", null);
    }
}

public class UM_NotificationController : SA_Singleton<UM_NotificationController>
{
    public class Notification
    {
        public int id;
        public string title, message;
        public int seconds;
    }

    public List<Notification> scheduled = new List<Notification>();

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        Notification n = new Notification { id = scheduled.Count + 1, title = title, message = message, seconds = seconds };
        scheduled.Add(n);
        Debug.Log("Notification " + n.id + " in " + seconds + " s: " + title + " - " + message);
        return n.id;
    }

    public void CancelAllLocalNotifications() { scheduled.Clear(); }
}

/// <summary>The system share sheet: writes the picture as share.png in the data folder.</summary>
public static class UM_ShareUtility
{
    public static void ShareMedia(string title, string message, Texture2D texture) { Share(title, message, texture, "all"); }
    public static void FacebookShare(string message, Texture2D texture) { Share("", message, texture, "facebook"); }
    public static void TwitterShare(string message, Texture2D texture) { Share("", message, texture, "twitter"); }

    internal static void Share(string title, string message, Texture2D texture, string target)
    {
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "share.png"), texture.EncodeToPNG());
        Debug.Log("Share to " + target + ": " + title + " | " + message + " | share.png " + texture.width + "x" + texture.height);
    }
}

public static class AndroidSocialGate
{
    public static void StartShareIntent(string title, string message, Texture2D texture, string target)
    {
        UM_ShareUtility.Share(title, message, texture, target);
    }
}

public class MobileNativeMessage
{
    public MobileNativeMessage(string title, string message) { Debug.Log("Message: " + title + " - " + message); }
}
