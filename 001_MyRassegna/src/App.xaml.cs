/*
 * Holds app-wide static state that pages share (the selected rassegna, monitoraggio, article,
 * tags, display flags, the database and a clMyRassegna client) and wires push notifications when
 * the app starts. The constructor builds the navigation root, takes the database singleton and
 * creates the client. OnStart subscribes to platform events: CrossPushNotification on Android,
 * CrossFirebaseCloudMessaging on iOS. On token refresh it loads saved settings and sends the
 * username with the new token through UpdateToken. When a notification is opened it resolves the
 * rassegna with DirectOpenRassegna, stores it in the statics and pushes ViewCapitoli, which reads
 * those statics.
 */
using Plugin.PushNotification;
using MyRassegna.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.FirebaseCloudMessaging;

namespace MyRassegna
{
    public partial class App : Application
    {
        public static int FontSize = 1;
        public static myItemRassegne SelRassegna { get; set; }



        public static bool bGray = false;
        public static bool ContrastoE = false;
        public static bool bTTS = false;

        /// <summary>
        /// Created in the constructor, which runs before OnStart, so the notification handlers can
        /// rely on it being set.
        /// </summary>
        public static clMyRassegna myRassegna;
        public static string SelMonitoraggio { get; set; }
        public static string SelMonitoraggioFull { get; set; }
        public static clItemMonitoraggio SelectedMonitoraggio { get; set; }
        public static string SelRassegnaDate { get; set; }
        public static MyRassegnaDB db;
        public static int SelIndexRassegna { get; set; }
        public static ItemRassegna SelArticolo { get; set; }
        public static string SearchText { get; set; }
        public static List<TagItem> SelectedTags  { get; set; }
        public static string selectedArgomento { get; set; }
        public static bool Ospite { get; set; }
        public static string PushToken { get; set; }

        public App()
        {
            
            InitializeComponent();
            // Wrapping MainPage in a NavigationPage is what lets the notification handlers cast
            // Application.Current.MainPage to NavigationPage and push onto it.
            MainPage = new NavigationPage(new MainPage()) { BarBackgroundColor = Color.FromHex("001ee3"), BarTextColor = Color.White };
            // MainPage is constructed before db and myRassegna are assigned, so its constructor
            // sees both still unset.
            db = MyRassegna.Models.MyRassegnaDB.Instance;
            myRassegna = new clMyRassegna();
        }

        protected override void OnStart()
        {
            if (Device.RuntimePlatform == "Android")
            {
                CrossPushNotification.Current.OnTokenRefresh += (s, p) =>
                {
                    // Android keeps the latest token in PushToken before sending it; the iOS
                    // handler sends the token without storing it.
                    PushToken = p.Token;

                    Models.Impostazioni imp = new Models.Impostazioni();
                    // Settings are loaded again on each refresh, so the username sent is whatever
                    // is saved at that moment.
                    imp.Load();
                    myRassegna.UpdateToken(imp.Username, PushToken);
                };

                CrossPushNotification.Current.OnNotificationReceived += (s, p) =>
                {
                };



                CrossPushNotification.Current.OnNotificationOpened += async (s, p) =>
                {
                    try
                    {
                        // A missing key leaves the value null, and casting null to string gives
                        // null. So both may be null when they reach DirectOpenRassegna.
                        p.Data.TryGetValue("click_action", out var myValue);

                        p.Data.TryGetValue("monitoraggio", out var myValue1);

                        // The "click_action" entry carries the rassegna id; an explicit cast
                        // throws InvalidCastException if the value is not a string, and here that
                        // lands in the catch.
                        string rassegna_id = (string)myValue;

                        string monitoraggio = (string)myValue1;

                        myItemRassegne mir = myRassegna.DirectOpenRassegna(monitoraggio, rassegna_id);

                        SelMonitoraggio = monitoraggio;

                        SelRassegna = mir;
                        // The date is the local time of opening in the current culture's format,
                        // not a value from the notification.
                        SelRassegnaDate = DateTime.Now.ToString();

                        // The push runs on the UI thread and is awaited, so a failure while
                        // pushing also reaches the catch.
                        await Device.InvokeOnMainThreadAsync(() => (Application.Current.MainPage as NavigationPage).PushAsync(new ViewCapitoli()));
                    }catch(Exception ex)
                    {
                        // The exception is absorbed here, so a bad notification does not escape
                        // the event handler.
                        string dd= ex.Message;
                    }
                };

                CrossPushNotification.Current.OnNotificationDeleted += (s, p) =>
                {
                };
            }

            if (Device.RuntimePlatform == "iOS")
            {
                CrossFirebaseCloudMessaging.Current.OnTokenRefresh += (s, p) =>
                {

                    Models.Impostazioni imp = new Models.Impostazioni();
                    imp.Load();
                    myRassegna.UpdateToken(imp.Username, p.Token);
                };

                CrossFirebaseCloudMessaging.Current.OnNotificationOpened += (s, p) =>
                {

                    // Same keys and the same sequence as the Android handler, but the ViewCapitoli
                    // push is called directly rather than through InvokeOnMainThreadAsync.
                    p.Data.TryGetValue("click_action", out var myValue);

                    p.Data.TryGetValue("monitoraggio", out var myValue1);

                    string rassegna_id = (string)myValue;

                    string monitoraggio = (string)myValue1;

                    myItemRassegne mir = myRassegna.DirectOpenRassegna(monitoraggio, rassegna_id);

                    SelMonitoraggio = monitoraggio;

                    SelRassegna = mir;
                    SelRassegnaDate = DateTime.Now.ToString();

                    (Application.Current.MainPage as NavigationPage).PushAsync(new ViewCapitoli());
                };
            }
        }



        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
