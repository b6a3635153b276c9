// Stand-ins for the outside services: UTNotifications (keeps what is scheduled; received or
// clicked notifications are raised by a call), GameAnalyticsSDK (records each event and logs it),
// AdinCube (loads a banner once started, records banner and interstitial calls; a rewarded
// video that is shown completes at once) and UniShare (the callback the game subscribes to).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class ReceivedNotification
    {
        public string title;
        public string text;
        public int id;
    }

    public class ScheduledNotification
    {
        public DateTime time;
        public string title;
        public string text;
        public int id;
    }

    public class Manager
    {
        public static Manager Instance { get; internal set; } = new Manager();
        public bool enabled;
        public readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();
        public event Action<IList<ReceivedNotification>> OnNotificationsReceived;
        public event Action<ReceivedNotification> OnNotificationClicked;

        /// <summary>
        /// Ignores its arguments and reports success.
        /// </summary>
        public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId) { return true; }
        public void SetNotificationsEnabled(bool value) { enabled = value; }

        /// <summary>
        /// The repeat interval, user data, profile and badge number are ignored. A new notification
        /// with an id already scheduled replaces the old one.
        /// </summary>
        public void ScheduleNotificationRepeating(DateTime triggerDateTime, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile, int badgeNumber)
        {
            scheduled.RemoveAll(n => n.id == id);
            scheduled.Add(new ScheduledNotification { time = triggerDateTime, title = title, text = text, id = id });
        }

        /// <summary>Raised by a test or the start: the scheduled notification with this id arrives.</summary>
        public void Receive(int id) { OnNotificationsReceived?.Invoke(new List<ReceivedNotification> { Received(id) }); }

        /// <summary>Raised by a test or the start: the player clicks the notification with this id.</summary>
        public void Click(int id) { OnNotificationClicked?.Invoke(Received(id)); }

        ReceivedNotification Received(int id)
        {
            ScheduledNotification n = scheduled.Find(s => s.id == id);
            return new ReceivedNotification { id = id, title = n?.title, text = n?.text };
        }
    }
}

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType { Source, Sink }
    public enum GAProgressionStatus { Start, Complete, Fail }
    public enum GAErrorSeverity { Debug, Info, Warning, Error, Critical }

    public static class GameAnalytics
    {
        public static readonly List<string> events = new List<string>();

        static void Record(string e)
        {
            events.Add(e);
            Debug.Log("Analytics " + e);
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType) { Record("business:" + currency + ":" + amount + ":" + itemType + ":" + itemId + ":" + cartType); }
        public static void NewResourceEvent(GAResourceFlowType flow, string currency, float amount, string itemType, string itemId) { Record("resource:" + flow + ":" + currency + ":" + amount + ":" + itemType + ":" + itemId); }
        public static void NewProgressionEvent(GAProgressionStatus status, string progression) { Record("progression:" + status + ":" + progression); }
        public static void NewErrorEvent(GAErrorSeverity severity, string message) { Record("error:" + severity + ":" + message); }
        public static void NewDesignEvent(string eventName) { Record("design:" + eventName); }
        public static void NewDesignEvent(string eventName, float value) { Record("design:" + eventName + ":" + value); }
    }
}

public static class AdinCube
{
    public static readonly List<string> calls = new List<string>();

    static void Record(string call)
    {
        calls.Add(call);
        Debug.Log("AdinCube " + call);
    }

    /// <summary>The network starts: a banner is loaded by the end of the next frame.</summary>
    public static void SetAndroidAppKey(string key)
    {
        // The key is ignored, and no network is contacted.
        Record("SetAndroidAppKey");
        Engine.Defer(AdinCubeBannerEventManager.RaiseLoaded);
    }

    public static class Interstitial
    {
        static bool ready;
        public static void Init() { ready = true; }
        public static bool IsReady() { return ready; }
        public static void Show() { Record("Interstitial.Show"); }
    }

    public static class Rewarded
    {
        static bool ready;
        public static void Fetch() { ready = true; AdinCubeRewardedEventManager.RaiseFetched(); }
        public static bool IsReady() { return ready; }

        public static void Show()
        {
            Record("Rewarded.Show");
            ready = false;
            AdinCubeRewardedEventManager.RaiseCompleted();
        }
    }

    public static class Banner
    {
        public enum Size { BANNER }
        public enum Position { BOTTOM }
        /// <summary>
        /// Size and position are ignored.
        /// </summary>
        public static void Show(Size size, Position position) { Record("Banner.Show"); }
        public static void Hide() { Record("Banner.Hide"); }
    }
}

public static class AdinCubeRewardedEventManager
{
    public static event Action OnAdCompleted;
    public static event Action OnAdFetched;
    internal static void Reset() { OnAdCompleted = null; OnAdFetched = null; AdinCubeBannerEventManager.Reset(); AdinCube.calls.Clear(); }
    internal static void RaiseCompleted() { OnAdCompleted?.Invoke(); }
    internal static void RaiseFetched() { OnAdFetched?.Invoke(); }
}

public static class AdinCubeBannerEventManager
{
    public static event Action OnAdLoaded;
    internal static void Reset() { OnAdLoaded = null; }
    internal static void RaiseLoaded() { OnAdLoaded?.Invoke(); }
}

public class UniShare : MonoBehaviour
{
    public Action callback;
}
