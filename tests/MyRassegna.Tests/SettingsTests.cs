/*
 * Drives the Impostazioni settings page and checks what it writes to settings.ini in the app
 * folder. It covers the push token display, the colour entries with their preview boxes, the
 * volume slider and the reset of default colours. It also covers the ColorPicker round trip
 * through Salva and Annulla. The "Elimina" reset must empty the local review store, so the next
 * visit fetches from the server again.
 */
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MyRassegna.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The toolbar item is pressed from MainPage, so the helper waits for that page first and
        /// returns the Impostazioni page once it shows.
        /// </summary>
        static Impostazioni OpenImpostazioni(AppRun app)
        {
            app.WaitFor<MainPage>();
            app.Toolbar("Impostazioni");
            return app.WaitFor<Impostazioni>();
        }

        /// <summary>
        /// Reads the file again on every call, so each assertion sees what the app has written up
        /// to that point.
        /// </summary>
        static string Settings(AppRun app) => File.ReadAllText(Path.Combine(app.AppFolder, "settings.ini"));

        [Fact]
        public void Impostazioni_Token_Colours_Volume_Defaults()
        {
            using var app = new AppRun();
            // The token arrives asynchronously, so the test waits for it before comparing it with
            // the Token entry.
            app.WaitUntil(() => App.PushToken != null, "push token");
            OpenImpostazioni(app);
            Assert.Equal(App.PushToken, app.Find<Entry>("Token").Text);
            Assert.Equal("0080FF", app.Find<Entry>("tText").Text);

            app.Ui(() => app.Find<Entry>("tText").Text = "FF0000");
            // The preview box follows the entry at once, while the file is checked only after the
            // cText button is clicked.
            Assert.Equal(Color.FromHex("FF0000"), app.Find<BoxView>("pText").BackgroundColor);
            app.Click("cText");
            Assert.Contains("\"ColorText\":\"FF0000\"", Settings(app));

            // The file is read with no click in between, so a slider change is expected to be
            // saved directly.
            app.Ui(() => app.Find<Slider>("slVolume").Value = 0.25);
            Assert.Contains("\"Volume\":0.25", Settings(app));

            // The reset button is found by its text. It restores the text colour to 0080FF but
            // leaves Volume at 0.25, so it affects colours only.
            app.Click(app.Ui(() => AppRun.All<Button>(Screen.CurrentPage).Single(b => b.Text == "Reimposta Colori Default")));
            Assert.Equal("0080FF", app.Find<Entry>("tText").Text);
            Assert.Contains("\"ColorText\":\"0080FF\"", Settings(app));
            Assert.Contains("\"Volume\":0.25", Settings(app));
        }

        [Fact]
        public void ColorPicker_SalvaWritesHex_AnnullaLeavesEntry()
        {
            using var app = new AppRun();
            var page = OpenImpostazioni(app);
            app.Tap(app.Find<BoxView>("pTitle"));
            app.WaitFor<ColorPicker>();
            // The picker opens on the current title colour.
            Assert.Equal("79A236", app.Find<Entry>("hexColor").Text);
            // Slider values map to hex components: 1 gives FF, 0 gives 00, and 0.5 (127.5 of 255)
            // gives 7F, so FF7F00.
            app.Ui(() => { app.Find<Slider>("rSlider").Value = 1; app.Find<Slider>("gSlider").Value = 0.5; app.Find<Slider>("bSlider").Value = 0; });
            Assert.Equal("FF7F00", app.Find<Entry>("hexColor").Text);
            app.Click("Salva");
            app.WaitFor<Impostazioni>();
            Assert.Equal("FF7F00", app.Find<Entry>("tTitle").Text);
            Assert.Equal(Color.FromHex("FF7F00"), app.Find<BoxView>("pTitle").BackgroundColor);

            app.Tap(app.Find<BoxView>("pBack"));
            app.WaitFor<ColorPicker>();
            app.Ui(() => app.Find<Slider>("rSlider").Value = 1);
            // Annulla discards the slider change, so tBack keeps 000000.
            app.Click("Annulla");
            app.WaitFor<Impostazioni>();
            Assert.Equal("000000", app.Find<Entry>("tBack").Text);
        }

        [Fact]
        public void RipristinaImpostazioni_EmptiesLocalCopy_NextVisitFetchesAgain()
        {
            using var app = new AppRun();
            ReadingTests.OpenRassegna(app, "Giunta");
            // Four Back steps lead from the article list back to MainPage, where the toolbar is
            // reached.
            for (int i = 0; i < 4; i++) app.Back();
            OpenImpostazioni(app);
            app.Click("Elimina");
            app.WaitForLine("[alert] Avviso: Impostazioni ripristinate! [Ok]");
            // The store is queried inside app.Ui right after the reset and must hold no reviews
            // for the topic.
            Assert.Empty(app.Ui(() => App.db.getRassegne("comune-demo")));
            app.Back();
            // The request count is taken before entering again, so the +1 check proves exactly one
            // new "rassegna" fetch.
            var fetched = AppRun.Server.Requests.Count(r => r == "rassegna");
            app.Click("Entra");
            app.WaitFor<Monitoraggi>();
            var list = ReadingTests.List(app);
            // Opens the first monitoring entry to get back to the chapters.
            app.Select(list, app.Items<Models.clItemMonitoraggio>(list).First());
            ReadingTests.OpenChapter(app, "Giunta");
            Assert.Equal(fetched + 1, AppRun.Server.Requests.Count(r => r == "rassegna"));
        }
    }
}
