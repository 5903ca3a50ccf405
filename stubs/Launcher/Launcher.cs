// Stand-in for Android's launcher (the host's part of starting the app): builds the launch intent, whose
// key=value arguments become its extras as a tapped notification's data would, creates MainActivity on the
// UI thread, runs its OnCreate (which starts the app) and runs the UI thread until stopped.
using Android.App;
using Android.Content;
using Android.OS;
using MyRassegna.Droid;

public static class Launcher
{
    public static MainActivity Start(params string[] args)
    {
        var intent = new Intent(Intent.ActionMain);
        foreach (var arg in args)
        {
            var pair = arg.Split('=', 2);
            intent.PutExtra(pair[0], pair.Length > 1 ? pair[1] : "");
        }
        Looper.PrepareMainLooper();
        return Activity.Launch<MainActivity>(intent);
    }

    static void Main(string[] args)
    {
        Start(args);
        Looper.MainLooper.Join();
    }
}
