// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init, the activity that
// loads the app, and the three renderer bases 002 derives from. It is a plain host: it shows pages by sending
// them Appearing / Disappearing as Android's platform does on push, pop, insert and modal push / pop, and it
// prints what a screen would show (the page shown, each alert, each opened URI, each started activity).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>Registers a renderer for an element type.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        /// <summary>The activity passed to Init.</summary>
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices(Looper.MainLooper);
            // The idiom is always Phone in this stub, whereas Xamarin.Forms chooses Tablet or
            // Phone from the screen's size.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>What a screen would show, printed and kept in order.</summary>
    public static class Screen
    {
        static readonly List<string> lines = new List<string>();
        static readonly List<AlertArguments> alerts = new List<AlertArguments>();

        /// <summary>Every line shown so far.</summary>
        public static IReadOnlyList<string> Lines { get { lock (lines) return lines.ToList(); } }

        /// <summary>The page on top: the last modal, else the navigation page's current page.</summary>
        public static Page CurrentPage { get; internal set; }

        public static void Show(string kind, string text)
        {
            var line = "[" + kind + "] " + text;
            lock (lines) lines.Add(line);
            Console.WriteLine(line);
        }

        internal static void Crash(Exception e) => Show("crash", e.ToString());

        internal static void Alert(AlertArguments alert)
        {
            lock (alerts) alerts.Add(alert);
            Show("alert", alert.Title + ": " + alert.Message + " [" + string.Join(" / ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)) + "]");
        }

        /// <summary>A tap on a button of the oldest open alert: true for the accept button.</summary>
        public static void Answer(bool accept)
        {
            AlertArguments alert;
            lock (alerts) { alert = alerts[0]; alerts.RemoveAt(0); }
            Looper.MainLooper.Invoke(() => alert.SetResult(accept));
        }

        /// <summary>Forgets what was shown (a new launch).</summary>
        public static void Clear()
        {
            lock (lines) lines.Clear();
            lock (alerts) alerts.Clear();
            CurrentPage = null;
        }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        Platform platform; // lives with the activity: MessagingCenter holds its subscribers weakly

        protected override void OnCreate(Bundle savedInstanceState) { }

        protected override void OnNewIntent(Intent intent) { }

        /// <summary>Shows the application's main page and starts the application.</summary>
        protected void LoadApplication(Application application)
        {
            Screen.Clear();
            platform = new Platform(application);
            application.SendStart();
        }
    }

    /// <summary>Shows the pages of one application: its main page, its navigation page's stack and its modals.</summary>
    sealed class Platform : INavigation
    {
        static Platform current;
        readonly List<Page> modals = new List<Page>();
        readonly Page root;

        public Platform(Application application)
        {
            if (current != null) MessagingCenter.Unsubscribe<Page, AlertArguments>(current, Page.AlertSignalName);
            current = this;
            application.NavigationProxy.Inner = this;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => Screen.Alert(alert));
            root = application.MainPage;
            if (root is INavigationPageController navigation)
            {
                navigation.PushRequested += (s, e) => e.Task = Later(navigation.Peek(1), e.Page);
                navigation.PopRequested += (s, e) => e.Task = Later(e.Page, navigation.Peek(1));
                navigation.PopToRootRequested += (s, e) => e.Task = Later(navigation.Peek(0), navigation.Pages.First());
                navigation.InsertPageBeforeRequested += (s, e) => e.Page.IsPlatformEnabled = true;
            }
            Show(root);
        }

        Page Top => modals.Count > 0 ? modals[modals.Count - 1] : root;

        /// <summary>As on Android, a page transition ends after the current work on the UI thread.</summary>
        static Task<bool> Later(Page hidden, Page shown)
        {
            var done = new TaskCompletionSource<bool>();
            Looper.MainLooper.Post(() =>
            {
                try { Switch(hidden, shown); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        static void Switch(Page hidden, Page shown)
        {
            hidden?.SendDisappearing();
            Show(shown);
        }

        static void Show(Page page)
        {
            page.IsPlatformEnabled = true;
            var shown = page;
            while (shown is IPageContainer<Page> container && container.CurrentPage != null) shown = container.CurrentPage;
            shown.IsPlatformEnabled = true;
            Screen.CurrentPage = shown;
            Screen.Show("page", shown.GetType().FullName + (string.IsNullOrEmpty(shown.Title) ? "" : " \"" + shown.Title + "\""));
            try { page.SendAppearing(); }
            catch (Exception e) { Screen.Crash(e); throw; } // an app that throws here is closed on Android
        }

        public IReadOnlyList<Page> ModalStack => modals;
        public IReadOnlyList<Page> NavigationStack => new Page[0];

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            var hidden = Top;
            modals.Add(page);
            return Later(hidden, page);
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            var page = Top;
            modals.Remove(page);
            return Later(page, Top).ContinueWith(t => page, TaskContinuationOptions.ExecuteSynchronously);
        }

        public void InsertPageBefore(Page page, Page before) => throw new InvalidOperationException("Use the NavigationPage's Navigation");
        public Task<Page> PopAsync() => throw new InvalidOperationException("Use the NavigationPage's Navigation");
        public Task<Page> PopAsync(bool animated) => PopAsync();
        public Task PopToRootAsync() => PopAsync();
        public Task PopToRootAsync(bool animated) => PopAsync();
        public Task PushAsync(Page page) => PopAsync();
        public Task PushAsync(Page page, bool animated) => PopAsync();
        public void RemovePage(Page page) => throw new InvalidOperationException("Use the NavigationPage's Navigation");
    }

    /// <summary>The application's own storage (image cache): a folder in the app's files folder.</summary>
    sealed class AppStorage : IIsolatedStorageFile
    {
        readonly string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), ".storage");

        string Full(string path) => Path.Combine(root, path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// This returns an empty dictionary, so keys such as the Device.Styles names find nothing
        /// here, unlike Xamarin.Forms, which fills them from the Android theme.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly Looper looper;

        public AndroidPlatformServices(Looper looper) { this.looper = looper; }

        public bool IsInvokeRequired => !looper.IsCurrentThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// This is always Light here, whereas Xamarin.Forms reads the system's night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => looper.Post(action);

        /// <summary>
        /// This throws here, unlike Xamarin.Forms, which returns an Android ticker, so animations
        /// that need a ticker fail on this host.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException("No animations on this host");

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>Android's named font sizes, in scaled pixels.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// This is always a zero size here, whereas Xamarin.Forms measures the native view within
        /// the given constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        /// <summary>
        /// The cancellation token is ignored here, unlike Xamarin.Forms, which passes it on to the
        /// request.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        /// <summary>
        /// This prints the URI instead of starting an Android activity to view it, as Xamarin.Forms
        /// does.
        /// </summary>
        public void OpenUriAction(Uri uri) => Screen.Show("open", uri.ToString());

        public void QuitApplication() => looper.Quit();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => looper.Post(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>Base of the renderers: the native control of the element shown. No native views exist on this host.</summary>
    public abstract class ViewRenderer<TElement, TNativeView> where TElement : View
    {
        public TNativeView Control { get; protected set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText> { }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView> { }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView> { }
}
