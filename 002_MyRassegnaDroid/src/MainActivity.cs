/*
 * Serves as the Android entry activity. It sets the toolbar and tab layouts, and sets up image
 * loading with a custom HttpClient. It then starts Xamarin.Forms and the shared App and configures
 * push notifications. Notification intents go to the push plugin both at launch and, because the
 * activity is SingleTop, through OnNewIntent when the app is already running.
 */
using System.Security.Cryptography.X509Certificates;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using Android.Widget;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Plugin.PushNotification;
using System.Net.Http;

namespace MyRassegna.Droid
{
    [Activity(Label = "MyRassegna", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, Exported = true, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Both layout resources must be set before base.OnCreate, which inflates them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            // Every image download goes through this client, whose handler sets
            // ClientCertificateOptions to Manual.
            var httpClientHandler = new HttpClientHandler()
            {
                ClientCertificateOptions = ClientCertificateOption.Manual
            };

            var httpClient = new System.Net.Http.HttpClient(httpClientHandler);

            FFImageLoading.ImageService.Instance.Initialize(new FFImageLoading.Config.Configuration() { HttpClient = httpClient });
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            FFImageLoading.Forms.Platform.CachedImageRenderer.InitImageViewHandler();



            // Forms.Init must run before LoadApplication creates the shared App and its pages.
            Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());

            // Notification channels exist only from Android 8.0 (API 26), so the default channel
            // name and id are set only there.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                PushNotificationManager.DefaultNotificationChannelId = "DefaultChannel";
                PushNotificationManager.DefaultNotificationChannelName = "General";
            }

            PushNotificationManager.Initialize(this, false, true, true);

            // Handle when your app starts
            PushNotificationManager.ProcessIntent(this, Intent, true);
        }

        /// <summary>
        /// With SingleTop, tapping a notification while this activity is on top arrives here
        /// instead of starting a new OnCreate, so the intent is passed to the plugin as well.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            PushNotificationManager.ProcessIntent(this, intent, true);
        }
    }
}
