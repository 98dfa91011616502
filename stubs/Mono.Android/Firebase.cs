// Stand-in for Firebase (Xamarin.Firebase.Common) and Plugin.FirebasePushNotification, not available here.
// No messages arrive from outside: a "notification" is an Intent whose extras a host hands to the activity, and
// ProcessIntent turns it into OnNotificationOpened / OnNotificationAction. The token is a random one per process.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Xamarin.Forms.Platform.Android;

namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp Instance { get; private set; }
        public static FirebaseApp InitializeApp(Context context) => Instance ??= new FirebaseApp();
    }
}

namespace Plugin.FirebasePushNotification
{
    public enum NotificationImportance { Unspecified = -1000, None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }
    public enum NotificationActionType { Default, AuthenticationRequired, Foreground, Destructive, Reply }

    public class NotificationUserAction
    {
        public NotificationUserAction(string id, string title, NotificationActionType type = NotificationActionType.Default, string icon = "")
        { Id = id; Title = title; Type = type; Icon = icon; }
        public string Id { get; }
        public string Title { get; }
        public NotificationActionType Type { get; }
        public string Icon { get; }
    }

    public class NotificationUserCategory
    {
        public NotificationUserCategory(string category, List<NotificationUserAction> actions) { Category = category; Actions = actions; }
        public string Category { get; }
        public List<NotificationUserAction> Actions { get; }
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "")
        { Data = data; Identifier = identifier; }
        public IDictionary<string, object> Data { get; }
        /// <summary>The tapped action's id ("" for a plain open).</summary>
        public string Identifier { get; }
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);
    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public interface IFirebasePushNotification
    {
        string Token { get; }
        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
        event FirebasePushNotificationResponseEventHandler OnNotificationAction;
        void RegisterForPushNotifications();
        void UnregisterForPushNotifications();
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current => FirebasePushNotificationManager.Instance;
    }

    public class FirebasePushNotificationManager : IFirebasePushNotification
    {
        /// <summary>The extra that names the tapped action button; with it an intent is an action, without it an open.</summary>
        public const string ActionIdentifierKey = "action_identifier";
        const string TAG = "FirebasePushNotification";

        internal static readonly FirebasePushNotificationManager Instance = new FirebasePushNotificationManager();
        static string token;
        static FirebasePushNotificationResponseEventArgs delayedOpen;

        public static string DefaultNotificationChannelId { get; set; } = "FirebasePushNotificationChannel";
        public static string DefaultNotificationChannelName { get; set; } = "General";
        public static NotificationImportance DefaultNotificationChannelImportance { get; set; } = NotificationImportance.Default;
        public static NotificationUserCategory[] Categories { get; private set; } = new NotificationUserCategory[0];

        /// <summary>Keeps the categories; with <paramref name="autoRegistration"/> it registers at once (a token and OnTokenRefresh).
        /// <paramref name="resetToken"/> drops the process's token first.</summary>
        public static void Initialize(Context context, NotificationUserCategory[] notificationCategories, bool resetToken,
            bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            Categories = notificationCategories ?? new NotificationUserCategory[0];
            if (resetToken) token = null;
            Log.Debug(TAG, $"Initialize: {Categories.Length} categories, channel {DefaultNotificationChannelId}");
            if (autoRegistration) Instance.RegisterForPushNotifications();
        }

        /// <summary>Raises OnNotificationAction (the intent has <see cref="ActionIdentifierKey"/>) or OnNotificationOpened, with every
        /// extra as Data. An intent without extras raises nothing. With <paramref name="enableDelayedResponse"/>, an open with no
        /// subscriber yet is kept and raised to the first one.</summary>
        public static void ProcessIntent(Android.App.Activity activity, Intent intent, bool enableDelayedResponse = true)
        {
            var extras = intent?.Extras;
            if (extras == null) return;
            var data = new Dictionary<string, object>();
            foreach (var key in extras.KeySet())
                if (extras.Get(key) != null) data[key] = extras.Get(key);
            var identifier = extras.GetString(ActionIdentifierKey) ?? "";
            var args = new FirebasePushNotificationResponseEventArgs(data, identifier);
            Log.Debug(TAG, $"ProcessIntent: {(identifier == "" ? "opened" : "action " + identifier)}, {data.Count} extras");
            if (identifier != "") Instance.onAction?.Invoke(Instance, args);
            else if (Instance.onOpened != null) Instance.onOpened(Instance, args);
            else if (enableDelayedResponse) delayedOpen = args;
        }

        public string Token => token;

        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        FirebasePushNotificationResponseEventHandler onOpened, onAction;

        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened
        {
            add
            {
                onOpened += value;
                var pending = delayedOpen;
                delayedOpen = null;
                if (pending != null) value(this, pending);
            }
            remove => onOpened -= value;
        }

        public event FirebasePushNotificationResponseEventHandler OnNotificationAction
        {
            add => onAction += value;
            remove => onAction -= value;
        }

        /// <summary>Gives the process its token (made once) and raises OnTokenRefresh (on the main loop when it runs).</summary>
        public void RegisterForPushNotifications()
        {
            token ??= Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            Log.Debug(TAG, "RegisterForPushNotifications: token " + token);
            var t = token;
            Action raise = () => OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(t));
            if (MainLoop.IsRunning) MainLoop.Post(raise); else raise();
        }

        public void UnregisterForPushNotifications() { token = null; }
    }
}
