// Stand-in for Android (Mono.Android): the types and members 002_MyRassegnaDroid calls, on a plain host.
// One UI thread (Android.OS.Looper) runs the activity, the app and the continuations of its awaits;
// what a screen would show (started activities among it) goes through Xamarin.Forms.Platform.Android.Screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v : null;
        public ICollection<string> KeySet() => values.Keys;
    }

    public enum BuildVersionCodes { O = 26, R = 30 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    /// <summary>The main thread's message loop: every posted action runs on its one thread, in order.</summary>
    public sealed class Looper
    {
        public static Looper MainLooper { get; private set; }

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        Looper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        }

        /// <summary>Starts a new main thread; the previous one, if any, is quit.</summary>
        public static Looper PrepareMainLooper()
        {
            MainLooper?.Quit();
            var looper = new Looper();
            MainLooper = looper;
            looper.thread.Start();
            return looper;
        }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        public void Post(Action action)
        {
            try { queue.Add(action); }
            catch (InvalidOperationException) { } // the loop has ended: the app is gone
        }

        /// <summary>Runs the function on the main thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrentThread) return function();
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try { done.SetResult(function()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke(() => { action(); return true; });

        public void Quit() => queue.CompleteAdding();

        /// <summary>Waits until the loop has ended (after Quit, or never).</summary>
        public void Join() => thread.Join();

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Xamarin.Forms.Platform.Android.Screen.Crash(e); }
            }
        }

        sealed class LooperContext : SynchronizationContext
        {
            readonly Looper looper;
            public LooperContext(Looper looper) { this.looper = looper; }
            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => looper.Invoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Resource ids are fixed at build time here: nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Content
{
    public class Context
    {
        /// <summary>The host prints what a started activity would show (the share sheet).</summary>
        public virtual void StartActivity(Intent intent)
        {
            Xamarin.Forms.Platform.Android.Screen.Show("activity", intent.ToString());
        }
    }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly Bundle extras = new Bundle();
        Intent inner;

        public Intent() { }
        public Intent(string action) { Action = action; }

        public string Action { get; set; }
        public string Type { get; private set; }
        /// <summary>Null when the intent carries no extras, as on Android.</summary>
        public Bundle Extras => extras.KeySet().Count == 0 ? null : extras;

        public Intent PutExtra(string name, string value) { extras.PutString(name, value); return this; }
        public Intent SetType(string type) { Type = type; return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser) { inner = target };
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public override string ToString()
        {
            var text = Action + (Type != null ? " type=" + Type : "");
            foreach (var key in extras.KeySet()) text += "\n  " + key + "=" + extras.GetString(key);
            return inner == null ? text : text + "\n" + inner;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1 }
}

namespace Android.App
{
    public class Activity : Context
    {
        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnNewIntent(Intent intent) { }

        /// <summary>The host's part: creates the activity on the main thread and runs its OnCreate.</summary>
        public static T Launch<T>(Intent intent) where T : Activity, new()
        {
            // The app's own files folder (Environment.SpecialFolder.Personal), as Android gives every app one.
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            return Looper.MainLooper.Invoke(() =>
            {
                var activity = new T { Intent = intent };
                activity.OnCreate(null);
                return activity;
            });
        }

        /// <summary>The host's part: hands a new intent to the running (single top) activity.</summary>
        public void DeliverNewIntent(Intent intent)
        {
            Looper.MainLooper.Invoke(() => { Intent = intent; OnNewIntent(intent); });
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public int Argb { get; }
        Color(int argb) { Argb = argb; }

        /// <summary>Parses #RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            var hex = colorString.TrimStart('#');
            var value = Convert.ToUInt32(hex, 16);
            if (hex.Length == 6) value |= 0xFF000000;
            else if (hex.Length != 8) throw new ArgumentException("Unknown color", nameof(colorString));
            return new Color(unchecked((int)value));
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable { }
}

namespace Android.Widget
{
    public class TextView
    {
        public int MaxLines { get; private set; } = int.MaxValue;
        public Graphics.Color HintTextColor { get; private set; }
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        public void SetHintTextColor(Graphics.Color color) => HintTextColor = color;
    }

    public class EditText : TextView { }
}

namespace Android.Webkit
{
    public class WebView
    {
        WebViewClient client;
        public int ContentHeight { get; set; }
        public void SetWebViewClient(WebViewClient client) => this.client = client;
    }

    public class WebViewClient
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }
}
