using Android.Content;
using MyRassegna.Droid;
using MyRassegna.Helpers;
using Xamarin.Forms;

[assembly: Dependency(typeof(ShareService))]
namespace MyRassegna.Droid
{
    /// <summary>
    /// Shares the text through Android's share sheet: an ACTION_SEND intent in a chooser, started from the
    /// activity the app runs in.
    /// </summary>
    public class ShareService : IShareService
    {
        public void SharePageLink(string link, object sender)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraText, link);
            Forms.Context.StartActivity(Intent.CreateChooser(intent, "Condividi"));
        }
    }
}
