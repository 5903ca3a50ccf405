// Stand-in for Plugin.PushNotification (Android push through Firebase): only what the app calls.
// The push service itself is not rebuilt: Initialize with auto-registration hands out a new token and raises
// OnTokenRefresh on the UI thread after the current work; ProcessIntent turns a notification's intent extras
// into Data and raises OnNotificationOpened, held until a handler subscribes when the delayed response is on.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;

namespace Plugin.PushNotification
{
    public class PushNotificationTokenEventArgs : EventArgs
    {
        public PushNotificationTokenEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class PushNotificationDataEventArgs : EventArgs
    {
        public PushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }
        public IDictionary<string, object> Data { get; }
    }

    public interface IPushNotification
    {
        string Token { get; }
        event EventHandler<PushNotificationTokenEventArgs> OnTokenRefresh;
        event EventHandler<PushNotificationDataEventArgs> OnNotificationReceived;
        event EventHandler<PushNotificationDataEventArgs> OnNotificationOpened;
        event EventHandler<PushNotificationDataEventArgs> OnNotificationDeleted;
    }

    public static class CrossPushNotification
    {
        public static IPushNotification Current { get; } = new PushNotificationManager();
    }

    public sealed class PushNotificationManager : IPushNotification
    {
        public static string DefaultNotificationChannelId { get; set; }
        public static string DefaultNotificationChannelName { get; set; }

        static PushNotificationManager Instance => (PushNotificationManager)CrossPushNotification.Current;

        EventHandler<PushNotificationDataEventArgs> opened;
        readonly List<PushNotificationDataEventArgs> held = new List<PushNotificationDataEventArgs>();
        bool delayed;

        public string Token { get; private set; }
        public event EventHandler<PushNotificationTokenEventArgs> OnTokenRefresh;
        // Nothing receives or deletes notifications on this host.
        public event EventHandler<PushNotificationDataEventArgs> OnNotificationReceived { add { } remove { } }
        public event EventHandler<PushNotificationDataEventArgs> OnNotificationDeleted { add { } remove { } }

        public event EventHandler<PushNotificationDataEventArgs> OnNotificationOpened
        {
            add
            {
                opened += value;
                foreach (var notification in held) value(this, notification);
                held.Clear();
            }
            remove { opened -= value; }
        }

        /// <summary>Registers the device with the push service; the new token arrives after the current work.</summary>
        public static void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            var manager = Instance;
            if (!autoRegistration || (manager.Token != null && !resetToken)) return;
            var token = Guid.NewGuid().ToString("N");
            var ui = SynchronizationContext.Current;
            void Refresh(object _)
            {
                manager.Token = token;
                manager.OnTokenRefresh?.Invoke(manager, new PushNotificationTokenEventArgs(token));
            }
            if (ui != null) ui.Post(Refresh, null); else Refresh(null);
        }

        /// <summary>A notification tapped by the user reaches the activity as an intent with its data in the extras.</summary>
        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true)
        {
            var extras = intent?.Extras;
            if (extras == null) return;
            var data = new Dictionary<string, object>();
            foreach (var key in extras.KeySet()) data[key] = extras.GetString(key);
            var manager = Instance;
            manager.delayed = enableDelayedResponse;
            var args = new PushNotificationDataEventArgs(data);
            if (manager.opened != null) manager.opened(manager, args);
            else if (manager.delayed) manager.held.Add(args);
        }
    }
}
