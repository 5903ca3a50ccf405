/*
 * Tests of the accessibility modal, each on a fresh AppRun: a row of the modal, opened from a
 * page's toolbar, is tapped, then the test checks App statics, control colours, the saved
 * accessibility.ini or the [tts] lines of the screen log. Menu waits until the modal is gone, so
 * later lookups, which search the current page, read the page underneath.
 */
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MyRassegna.Tests
{
    public class AccessibilityTests
    {
        /// <summary>Opens the modal from MainPage's toolbar and taps the row with the given text.</summary>
        static void TapRow(AppRun app, string text)
        {
            app.WaitFor<MainPage>();
            Menu(app, text);
        }

        /// <summary>Opens the modal from the current page's toolbar and taps the row with the given text.</summary>
        static void Menu(AppRun app, string text)
        {
            app.Toolbar("Accessibility");
            TapRowOfModal(app, text);
            app.WaitUntil(() => !(Screen.CurrentPage is Accessibility), "modal closed");
        }

        static void TapRowOfModal(AppRun app, string text)
        {
            var page = app.WaitFor<Accessibility>();
            // The tap goes to the label's parent, so the row, not the label, must carry a
            // TapGestureRecognizer; Single fails unless exactly one label shows the text.
            app.Tap(app.Ui(() => (View)AppRun.All<Label>(page).Single(l => l.Text == text).Parent));
        }

        [Fact]
        public void GreyAndContrast_AreExclusive_ChangeColours_SavedForNextStart()
        {
            using var app = new AppRun();
            TapRow(app, "Contrasto elevato");
            Assert.True(App.ContrastoE);
            Assert.Equal(Color.FromHex("000000"), app.Find<Grid>("myGrid").BackgroundColor);
            Assert.Equal(Color.FromHex("0080FF"), app.Find<Button>("Entra").TextColor);

            // Grey scale is expected to switch contrast off.
            TapRow(app, "Scala di grigi");
            Assert.True(App.bGray);
            Assert.False(App.ContrastoE);
            Assert.Equal(Color.FromHex("aaaaaa"), app.Find<Button>("Entra").BackgroundColor);
            Assert.True(app.Find<Image>("Logo1").IsVisible);

            // Contrast switches grey off, and a second tap on its row toggles contrast itself off,
            // leaving both false.
            TapRow(app, "Contrasto elevato");
            Assert.False(App.bGray);
            TapRow(app, "Contrasto elevato");
            Assert.False(App.ContrastoE);
            Assert.False(App.bGray);

            // The modal is reopened after the row tap so its save button can write the choice; the
            // file check then looks for the JSON flag.
            TapRow(app, "Scala di grigi");
            app.Toolbar("Accessibility");
            app.WaitFor<Accessibility>();
            app.Click("btnSalva");
            app.Click("btnClose");
            app.WaitFor<MainPage>();
            Assert.Contains("\"bGray\":true", File.ReadAllText(Path.Combine(app.AppFolder, "accessibility.ini")));
            // Launch resets App's statics as a new process has them, so bGray can only come back
            // true from the saved file.
            app.Launch();
            app.WaitFor<MainPage>();
            Assert.True(App.bGray);
        }

        [Fact]
        public void HighContrast_PagesUseSavedColours()
        {
            using var app = new AppRun();
            app.WaitFor<MainPage>();
            app.Toolbar("Impostazioni");
            app.WaitFor<Impostazioni>();
            // High contrast is expected to use the text colour applied via cText.
            app.Ui(() => app.Find<Entry>("tText").Text = "FF0000");
            app.Click("cText");
            app.Back();
            TapRow(app, "Contrasto elevato");
            Assert.Equal(Color.FromHex("FF0000"), app.Find<Button>("Entra").TextColor);
            ReadingTests.OpenRassegna(app, "Giunta");
            Assert.All(app.Items<myItemRassegna>(ReadingTests.List(app)), a => Assert.Equal(Color.FromHex("FF0000"), a.TextColor));
            Assert.Equal(Color.FromHex("79A236"), ((NavigationPage)Application.Current.MainPage).BarTextColor);
        }

        [Fact]
        public void Leggi_NextPageSpeaks_TerminaLetturaStops()
        {
            using var app = new AppRun();
            // Leggi is expected to speak the page shown after the modal closes as one line,
            // without leaving bTTS set.
            TapRow(app, "Leggi");
            app.WaitForLine("[tts] MyRassegna. Entra. Entra come Ospite");
            Assert.False(App.bTTS);

            app.Toolbar("Accessibility");
            TapRowOfModal(app, "Termina Lettura");
            app.WaitForLine("[tts] stopped");
            app.WaitFor<MainPage>();
        }

        [Fact]
        public void Leggi_ReadingPagesSpeakTheirContent()
        {
            using var app = new AppRun();
            ReadingTests.Login(app);
            // Menu, unlike TapRow, opens the modal from the current reading page; Leggi is
            // expected to speak that page's list texts joined with full stops.
            Menu(app, "Leggi");
            app.WaitForLine("[tts] Monitoraggi.Comune di Demo.Monitor del web.");

            var list = ReadingTests.List(app);
            app.Select(list, app.Items<Models.clItemMonitoraggio>(list).First());
            ReadingTests.WaitForRassegne(app);
            Menu(app, "Leggi");
            app.WaitForLine("[tts] Rassegna del 10/12/2026.Rassegna del 09/12/2026.Rassegna del 08/12/2026.");

            ReadingTests.OpenChapter(app, "Giunta");
            Menu(app, "Leggi");
            // An article without author gives two full stops in a row; all three articles are
            // spoken though the list below holds one row.
            app.WaitForLine("[tts] Bilancio, il sindaco difende i tagli. di Anna Neri.10/12/2026.Il consiglio vota la mozione sul verde. di Sara Galli.10/12/2026.Cassa integrazione per duecento operai..10/12/2026.");

            list = ReadingTests.List(app);
            app.Select(list, app.Items<myItemRassegna>(list).Single());
            app.WaitFor<Dettaglio>();
            Menu(app, "Leggi");
            app.WaitForLine("[tts] <p>Il sindaco difende il Bilancio: i tagli riguardano solo le spese correnti del bilancio.</p>");
        }

        [Fact]
        public void HighContrast_FromViewCapitoliMenu_RecoloursRassegne()
        {
            using var app = new AppRun();
            ReadingTests.OpenRassegne(app);
            ReadingTests.OpenCapitoli(app);
            Menu(app, "Contrasto elevato");
            // The modal returns to ViewCapitoli; the Rassegne page under it must already show the
            // contrast colours after Back.
            app.WaitFor<ViewCapitoli>();
            app.Back();
            ReadingTests.WaitForRassegne(app);
            Assert.Equal(Color.FromHex("000000"), app.Find<Grid>("myGrid").BackgroundColor);
            Assert.All(app.Items<myItemRassegne>(ReadingTests.List(app)), r => Assert.Equal(Color.FromHex("0080FF"), r.TextColor));
        }
    }
}
