/*
 * Covers sharing and push notifications. Sharing with no article toggled alerts. With one article
 * toggled, sharing starts a chooser around a plain-text SEND intent holding the title and link.
 * The Dettaglio page shares the link, the title and the body. The push tests check that a saved
 * user's token reaches the server and the Impostazioni page. They also check that notification
 * extras open the chapters of the named review, both at launch and through a new intent while the
 * app runs.
 */
using System.IO;
using System.Linq;
using Android.Content;
using Plugin.PushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MyRassegna.Tests
{
    public class ShareAndPushTests
    {
        [Fact]
        public void Share_CheckedArticlesAndDettaglio_ReachShareSheet()
        {
            using var app = new AppRun();
            ReadingTests.OpenRassegna(app, "Giunta");
            app.TapImage("share");
            // No Switch is toggled yet, so sharing stops at this alert.
            app.WaitForLine("[alert] Avviso: Selezionare almeno un articolo! [Ok]");

            var list = ReadingTests.List(app);
            var article = app.Items<myItemRassegna>(list).Single();
            // Toggles the only Switch inside the article's cell, which marks it for sharing.
            app.Ui(() => AppRun.All<Switch>(app.Cell(list, article).View).Single().IsToggled = true);
            app.TapImage("share");
            // The last screen line records the launched activity: a chooser titled Condividi
            // wrapping the text intent, whose text is the title, a colon and the link.
            Assert.Equal("[activity] android.intent.action.CHOOSER\n  android.intent.extra.TITLE=Condividi\nandroid.intent.action.SEND type=text/plain\n"
                + "  android.intent.extra.TEXT=Bilancio, il sindaco difende i tagli: https://news.example/sindaco-tagli\n\n", Screen.Lines.Last());

            // Selecting the row opens Dettaglio, whose Share puts the link first, then the title,
            // then the body HTML.
            app.Select(list, article);
            app.WaitFor<Dettaglio>();
            app.Click("Share");
            Assert.Contains("android.intent.extra.TEXT=https://news.example/sindaco-tagli\n\nBilancio, il sindaco difende i tagli\n\n<p>Il sindaco difende il Bilancio", Screen.Lines.Last());
        }

        [Fact]
        public void PushToken_SentForSavedUser_ShownInImpostazioni()
        {
            // Credentials are written before start, so the app has a saved user to register the
            // token for.
            using var app = new AppRun(folder => File.WriteAllText(Path.Combine(folder, "settings.ini"), "{\"Username\":\"giulia.verdi@example.org\",\"Password\":\"Verdi-2026\"}"));
            app.WaitUntil(() => CrossPushNotification.Current.Token != null, "token");
            var token = CrossPushNotification.Current.Token;
            // Server.Tokens is keyed by username, and the test waits until the entry equals the
            // device token.
            app.WaitUntil(() => AppRun.Server.Tokens.TryGetValue("giulia.verdi@example.org", out var sent) && sent == token, "token sent");
            app.Toolbar("Impostazioni");
            app.WaitFor<Impostazioni>();
            Assert.Equal(token, app.Find<Entry>("Token").Text);
        }

        [Fact]
        public void Notification_AtStartAndWhileRunning_OpensChaptersOfReview()
        {
            // The extra arguments act as notification data at launch: monitoraggio names the topic
            // and click_action the review id.
            using var app = new AppRun(folder => File.WriteAllText(Path.Combine(folder, "settings.ini"), "{\"Username\":\"" + AppRun.User + "\",\"Password\":\"" + AppRun.Password + "\"}"),
                "monitoraggio=comune-demo", "click_action=102");
            app.WaitFor<ViewCapitoli>();
            // Per-chapter counts for review 102. They differ from those for review 100 below,
            // which shows the second intent opened a different review.
            Assert.Equal(new[] { "(0)", "(1)", "(1)", "(0)", "(1)", "(0)" }, app.Items<Models.clCapitolo>(ReadingTests.List(app)).Select(c => c.sNumero));

            app.Back();
            app.WaitFor<MainPage>();
            // Delivering a new intent to the running activity stands for a notification tap while
            // the app is open.
            app.Activity.DeliverNewIntent(new Intent().PutExtra("monitoraggio", "comune-demo").PutExtra("click_action", "100"));
            app.WaitFor<ViewCapitoli>();
            Assert.Equal(new[] { "(0)", "(0)", "(1)", "(0)", "(0)", "(0)" }, app.Items<Models.clCapitolo>(ReadingTests.List(app)).Select(c => c.sNumero));
        }
    }
}
