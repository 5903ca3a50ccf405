// Stand-in for Plugin.FirebaseCloudMessaging (the iOS push path): only what the app calls. Nothing raises its
// events on this Android host.
using System;
using System.Collections.Generic;
using Plugin.FirebaseCloudMessaging.Abstractions;

namespace Plugin.FirebaseCloudMessaging.Abstractions
{
    public class FCMNotificationTokenEventArgs : EventArgs
    {
        public FCMNotificationTokenEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class FCMNotificationResponseEventArgs : EventArgs
    {
        public FCMNotificationResponseEventArgs(IDictionary<string, object> data) { Data = data; }
        public IDictionary<string, object> Data { get; }
    }

    public interface IFirebaseCloudMessaging
    {
        string Token { get; }
        event EventHandler<FCMNotificationTokenEventArgs> OnTokenRefresh;
        event EventHandler<FCMNotificationResponseEventArgs> OnNotificationOpened;
    }
}

namespace Plugin.FirebaseCloudMessaging
{
    public static class CrossFirebaseCloudMessaging
    {
        public static IFirebaseCloudMessaging Current { get; } = new FirebaseCloudMessagingManager();
    }

    sealed class FirebaseCloudMessagingManager : IFirebaseCloudMessaging
    {
        /// <summary>
        /// Token is always null and both events drop their handlers, so no app handler ever runs
        /// here, unlike the plugin, which raises them.
        /// </summary>
        public string Token => null;
        public event EventHandler<FCMNotificationTokenEventArgs> OnTokenRefresh { add { } remove { } }
        public event EventHandler<FCMNotificationResponseEventArgs> OnNotificationOpened { add { } remove { } }
    }
}
