using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Android.OS;
using MyRassegna.Droid;
using MyRassegna.Server;
using Plugin.PushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

// Xamarin.Forms state is global: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyRassegna.Tests
{
    /// <summary>
    /// One run of the app as the launcher starts it, in its own home folder, against the backend stand-in that
    /// the tests start on a free loopback port. Pages are driven the way the platform passes on a user's taps,
    /// on the UI thread.
    /// </summary>
    public sealed class AppRun : IDisposable
    {
        public const string User = "mario.rossi@example.org", Password = "Rossi-2026";
        public static readonly Backend Server;

        /// <summary>Every request of the app goes to the backend stand-in, from the first start on.</summary>
        static AppRun() { Server = StartServer(); }

        public string Home { get; }
        public MainActivity Activity { get; private set; }

        static Backend StartServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var backend = new Backend("http://127.0.0.1:" + port + "/", Backend.DefaultDataFile);
            Environment.SetEnvironmentVariable("MYRASSEGNA_SERVER", backend.Url);
            return backend;
        }

        /// <param name="prepare">Writes files into the app's folder before the start.</param>
        public AppRun(Action<string> prepare = null, params string[] extras)
        {
            Home = Directory.CreateTempSubdirectory("myrassegna").FullName;
            Environment.SetEnvironmentVariable("HOME", Home);
            Directory.CreateDirectory(AppFolder);
            prepare?.Invoke(AppFolder);
            Launch(extras);
        }

        public string AppFolder => Path.Combine(Home, "Documents");

        /// <summary>A new start of the app in the same folder, as a new process would be.</summary>
        public void Launch(params string[] extras)
        {
            Looper.MainLooper?.Quit();
            ResetStatics(typeof(App));
            ResetStatics(typeof(Models.MyRassegnaDB));
            foreach (var field in CrossPushNotification.Current.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (!field.IsInitOnly) field.SetValue(CrossPushNotification.Current, null);
            ((System.Collections.IList)CrossPushNotification.Current.GetType().GetField("held", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CrossPushNotification.Current)).Clear();
            Activity = Launcher.Start(extras);
        }

        /// <summary>The statics as a new process has them.</summary>
        static void ResetStatics(Type type)
        {
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsLiteral) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            type.TypeInitializer?.Invoke(null, null);
        }

        public T Ui<T>(Func<T> function) => Looper.MainLooper.Invoke(function);
        public void Ui(Action action) => Looper.MainLooper.Invoke(action);

        /// <summary>Waits until the condition holds on the UI thread.</summary>
        public void WaitUntil(Func<bool> condition, string what)
        {
            var end = DateTime.UtcNow.AddSeconds(15);
            while (!Ui(condition))
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("Waited for " + what + "; screen:\n" + string.Join("\n", Screen.Lines));
                Thread.Sleep(20);
            }
            Thread.Sleep(50);
        }

        public TPage WaitFor<TPage>() where TPage : Page
        {
            WaitUntil(() => Screen.CurrentPage is TPage, typeof(TPage).Name);
            return (TPage)Screen.CurrentPage;
        }

        public void WaitForLine(string line) => WaitUntil(() => Screen.Lines.Contains(line), line);

        public static IEnumerable<T> All<T>(Element root) =>
            root is T self ? new[] { self }.Concat(Children<T>(root)) : Children<T>(root);

        static IEnumerable<T> Children<T>(Element root) =>
            ((IElementController)root).LogicalChildren.SelectMany(All<T>);

        public T Find<T>(string name) where T : Element => Ui(() => Screen.CurrentPage.FindByName<T>(name));

        public void Click(Button button) => Ui(() => ((IButtonController)button).SendClicked());
        public void Click(string button) => Click(Find<Button>(button));

        /// <summary>A tap on a view with a tap gesture.</summary>
        public void Tap(View view) => Ui(() => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view));

        /// <summary>A tap on the image showing the named picture.</summary>
        public void TapImage(string source) => Tap(Ui(() => All<Image>(Screen.CurrentPage).First(i => i.Source is FileImageSource f && f.File == source)));

        public void Toolbar(string name) => Ui(() => ((IMenuItemController)Screen.CurrentPage.ToolbarItems.First(t => t.Text == name || t.IconImageSource is FileImageSource f && f.File == name)).Activate());

        /// <summary>The back button, as Android's platform passes it to the main page.</summary>
        public void Back() => Ui(() => Application.Current.MainPage.SendBackButtonPressed());

        public void Select(ListView list, object item) => Ui(() => list.SelectedItem = item);

        /// <summary>The cell the platform would create for the item.</summary>
        public ViewCell Cell(ListView list, object item) => Ui(() =>
        {
            var cell = (ViewCell)list.ItemTemplate.CreateContent();
            cell.Parent = list;
            cell.BindingContext = item;
            return cell;
        });

        /// <summary>The items the list shows.</summary>
        public List<T> Items<T>(ListView list) => Ui(() => list.ItemsSource.Cast<T>().ToList());

        public void Dispose()
        {
            Looper.MainLooper?.Quit();
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
