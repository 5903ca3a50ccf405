using System;
using System.IO;
using System.Linq;
using MyRassegna.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MyRassegna.Tests
{
    public class ReadingTests
    {
        /// <summary>Logs in with the password (the account's right one unless given) and waits for its topics.</summary>
        internal static Monitoraggi Login(AppRun app, string password = AppRun.Password)
        {
            app.WaitFor<MainPage>();
            app.Ui(() => { app.Find<Entry>("User").Text = AppRun.User; app.Find<Entry>("Pass").Text = password; });
            app.Click("Entra");
            // A refused login keeps MainPage, so this wait times out after AppRun's fifteen
            // seconds.
            return app.WaitFor<Monitoraggi>();
        }

        /// <summary>
        /// Find searches the current page, so this returns the list of whichever page is shown
        /// then, or null if it has none by that name.
        /// </summary>
        internal static ListView List(AppRun app) => app.Find<ListView>("listView");

        /// <summary>Logs in, opens the topic "Comune di Demo" and waits for its reviews.</summary>
        internal static Rassegne OpenRassegne(AppRun app, string password = AppRun.Password)
        {
            Login(app, password);
            return OpenTopic(app);
        }

        /// <summary>From the topics, opens "Comune di Demo" and waits for its reviews.</summary>
        internal static Rassegne OpenTopic(AppRun app)
        {
            var list = List(app);
            // Single fails unless exactly one topic has this key.
            app.Select(list, app.Items<clItemMonitoraggio>(list).Single(m => m.lower == "comune-demo"));
            return WaitForRassegne(app);
        }

        /// <summary>Waits for the reviews page and its reviews once loaded.</summary>
        internal static Rassegne WaitForRassegne(AppRun app)
        {
            var page = app.WaitFor<Rassegne>();
            // The loading label must be hidden and ItemsSource set; Items throws on a null source.
            app.WaitUntil(() => !app.Find<Label>("txtloading").IsVisible && List(app).ItemsSource != null, "reviews");
            return page;
        }

        /// <summary>From the reviews, opens the chapters of review 102 and then its articles of one chapter.</summary>
        internal static Rassegna OpenRassegna(AppRun app, string capitolo)
        {
            OpenRassegne(app);
            return OpenChapter(app, capitolo);
        }

        /// <summary>From the reviews once loaded, opens the chapters of review 102.</summary>
        internal static ViewCapitoli OpenCapitoli(AppRun app)
        {
            WaitForRassegne(app);
            var list = List(app);
            // Review 102 is picked by id, so filters or order do not change which review opens.
            app.Select(list, app.Items<myItemRassegne>(list).Single(r => r.id == 102));
            return app.WaitFor<ViewCapitoli>();
        }

        /// <summary>From the reviews once loaded, opens the chapters of review 102 and then the articles of one chapter.</summary>
        internal static Rassegna OpenChapter(AppRun app, string capitolo)
        {
            OpenCapitoli(app);
            var list = List(app);
            app.Select(list, app.Items<clCapitolo>(list).Single(c => c.capitolo == capitolo));
            var page = app.WaitFor<Rassegna>();
            app.WaitUntil(() => !app.Find<Label>("txtloading").IsVisible, "articles");
            return page;
        }

        [Fact]
        public void Entra_RightPassword_SavesCredentialsSendsTokenAndShowsTopics()
        {
            using var app = new AppRun();
            var page = Login(app);
            // Topics are expected in the account's order, by their full names.
            Assert.Equal(new[] { "Comune di Demo", "Monitor del web" }, app.Items<clItemMonitoraggio>(List(app)).Select(m => m.full));
            var settings = File.ReadAllText(Path.Combine(app.AppFolder, "settings.ini"));
            Assert.Contains(AppRun.User, settings);
            Assert.Equal(Plugin.PushNotification.CrossPushNotification.Current.Token, AppRun.Server.Tokens[AppRun.User]);
            // After a relaunch the user field is expected to be filled from settings.ini.
            app.Launch();
            app.WaitFor<MainPage>();
            Assert.Equal(AppRun.User, app.Find<Entry>("User").Text);
        }

        [Fact]
        public void Entra_PasswordWithFormCharacters_ReadsTheReview()
        {
            var account = AppRun.Server.Data.Accounts.Single(a => a.Email == AppRun.User);
            using var app = new AppRun();
            try
            {
                account.Password = "Rossi&2026+";
                OpenRassegne(app, account.Password);
                OpenChapter(app, "Giunta");
                // Each topic request logs in again, so getting 1021 shows the later requests
                // carried the password intact too.
                Assert.Equal(new[] { 1021 }, app.Items<myItemRassegna>(List(app)).Select(a => a.id));
            }
            finally { account.Password = AppRun.Password; }
        }

        [Fact]
        public void Entra_WrongPassword_Alerts()
        {
            using var app = new AppRun();
            app.WaitFor<MainPage>();
            app.Ui(() => { app.Find<Entry>("User").Text = AppRun.User; app.Find<Entry>("Pass").Text = "wrong"; });
            app.Click("Entra");
            app.WaitForLine("[alert] Errore: Nome Utente o Password errati! [Ok]");
            Assert.IsType<MainPage>(Screen.CurrentPage);
        }

        [Fact]
        public void Ospite_OpensNewestReviewOfFirstTopic()
        {
            using var app = new AppRun();
            app.WaitFor<MainPage>();
            app.Click("Ospite");
            // Guest entry skips the topics and opens the newest review of the first topic.
            var page = app.WaitFor<Rassegna>();
            Assert.Equal("Rassegna del 10/12/2026", page.Title);
            app.WaitUntil(() => !app.Find<Label>("txtloading").IsVisible, "articles");
            Assert.Equal(new[] { "Treni regionali, nuovo orario", "Un nuovo reparto di pediatria" }, app.Items<myItemRassegna>(List(app)).Select(a => a.titolo));
        }

        [Fact]
        public void Monitoraggi_TopicWithLinkOpensIt_ToolbarOpensLinkAndPreferiti()
        {
            using var app = new AppRun();
            var list = List(app);
            Login(app);
            list = List(app);
            // This topic has a link, so selecting it opens the link and stays on Monitoraggi.
            app.Select(list, app.Items<clItemMonitoraggio>(list).Single(m => m.lower == "monitor-web"));
            app.WaitForLine("[open] https://monitor.press-review.example/web");
            Assert.IsType<Monitoraggi>(Screen.CurrentPage);
            app.Toolbar("LinkEsterno");
            app.WaitForLine("[open] http://updates.press-service.example/");
            app.Toolbar("Preferiti");
            app.WaitFor<Preferiti>();
        }

        [Fact]
        public void Rassegne_NewestFirstOnceEach_DateFilterAndReset()
        {
            using var app = new AppRun();
            var page = OpenRassegne(app);
            var list = List(app);
            Assert.Equal("Comune di Demo", page.Title);
            Assert.Equal(new[] { "Rassegna del 10/12/2026", "Rassegna del 09/12/2026", "Rassegna del 08/12/2026" }, app.Items<myItemRassegne>(list).Select(r => r.publishingDate));
            // Both ends fall on the same day; al at 23:59 keeps a review dated later that day
            // inside.
            app.Ui(() => { app.Find<DatePicker>("dal").Date = new DateTime(2026, 12, 9); app.Find<DatePicker>("al").Date = new DateTime(2026, 12, 9, 23, 59, 0); });
            app.TapImage("search");
            // The same ListView is read again, so the filter must replace its ItemsSource in
            // place.
            Assert.Equal(new[] { 101 }, app.Items<myItemRassegne>(list).Select(r => r.id));
            app.TapImage("clear");
            Assert.Equal(3, app.Items<myItemRassegne>(list).Count);
            // Clearing is expected to set dal back to today, so this reads the machine's date.
            Assert.Equal(DateTime.Now.Date, app.Ui(() => app.Find<DatePicker>("dal").Date));
        }

        [Fact]
        public void ViewCapitoli_CountsGreyZeroAndStripes()
        {
            using var app = new AppRun();
            OpenRassegne(app);
            OpenCapitoli(app);
            var chapters = app.Items<clCapitolo>(List(app));
            // One chapter per tag in tag-tree order, each with the review's article count for that
            // tag.
            Assert.Equal(new[] { "Politica", "Giunta", "Consiglio comunale", "Economia", "Lavoro", "Sport" }, chapters.Select(c => c.capitolo));
            Assert.Equal(new[] { "(0)", "(1)", "(1)", "(0)", "(1)", "(0)" }, chapters.Select(c => c.sNumero));
            // Zero-count chapters are grey and the others black; row backgrounds alternate between
            // eeeeee and white.
            Assert.Equal(Color.Gray, chapters[0].frColor);
            Assert.Equal(Color.Black, chapters[1].frColor);
            Assert.Equal(Color.FromHex("eeeeee"), chapters[0].bgColor);
            Assert.Equal(Color.White, chapters[1].bgColor);
        }

        [Fact]
        public void Rassegna_ChapterFilter_TopicSelection_Source_Search()
        {
            using var app = new AppRun();
            OpenRassegna(app, "Giunta");
            var list = List(app);
            Assert.Equal(new[] { 1021 }, app.Items<myItemRassegna>(list).Select(a => a.id));
            Assert.Equal("Giunta", app.Find<Button>("btnArgomento").Text);

            app.Click("btnArgomento");
            var select = app.WaitFor<SelectArgomento>();
            var labels = app.Ui(() => AppRun.All<Label>(select).ToList());
            // A header, then the chapters indented by tree depth: top entries one space, their
            // children two.
            Assert.Equal(new[] { "Seleziona Argomento", " Politica", "  Giunta", "  Consiglio comunale", " Economia", "  Lavoro", " Sport" }, labels.Select(l => l.Text));
            // Politica, a top entry, has no tap gesture, so it can't be picked.
            Assert.Empty(app.Ui(() => labels[1].GestureRecognizers.ToList()));
            app.Tap(labels[5]);
            app.WaitFor<Rassegna>();
            // list is the ListView found before the chooser, so this also needs the same Rassegna
            // page back, now showing Lavoro's article.
            Assert.Equal(new[] { 1023 }, app.Items<myItemRassegna>(list).Select(a => a.id));
            Assert.Equal("Lavoro", app.Find<Button>("btnArgomento").Text);

            app.Click("btnArgomento");
            app.Tap(app.Ui(() => AppRun.All<Label>(app.WaitFor<SelectArgomento>()).First()));
            app.WaitFor<Rassegna>();
            Assert.Equal(3, app.Items<myItemRassegna>(list).Count);

            var fonte = app.Find<Picker>("fonte");
            // Entry 0 is the placeholder; index 2, Web, leaves article 1022.
            Assert.Equal(new[] { "Seleziona Fonte > ", "Stampa", "Web" }, app.Ui(() => fonte.ItemsSource.Cast<string>().ToList()));
            app.Ui(() => fonte.SelectedIndex = 2);
            Assert.Equal(new[] { 1022 }, app.Items<myItemRassegna>(list).Select(a => a.id));
            app.TapImage("clear");
            Assert.Equal(0, app.Ui(() => fonte.SelectedIndex));
            Assert.Equal(3, app.Items<myItemRassegna>(list).Count);

            var search = app.Ui(() => AppRun.All<CustomEntry>(Screen.CurrentPage).Single());
            // TAGLI matches the title with tagli, so the search ignores case, and testo_cerca
            // echoes the query.
            app.Ui(() => search.Text = "TAGLI");
            Assert.Equal(new[] { 1021 }, app.Items<myItemRassegna>(list).Select(a => a.id));
            Assert.Equal("Risultati ricerca: TAGLI", app.Find<Label>("testo_cerca").Text);
            app.Ui(() => search.Text = "");
            Assert.Equal(3, app.Items<myItemRassegna>(list).Count);
        }

        [Fact]
        public void RassegnaList_ListsArticlesAndOpensDettaglio()
        {
            using var app = new AppRun();
            OpenRassegna(app, "Giunta");
            // Lista is expected to show every article of the review in id order, despite the
            // Giunta filter set before.
            app.Toolbar("Lista");
            app.WaitFor<RassegnaList>();
            app.WaitUntil(() => List(app).ItemsSource is System.Collections.IEnumerable e && e.Cast<object>().Any(), "list");
            var items = app.Items<myItemRassegna>(List(app));
            Assert.Equal(new[] { 1021, 1022, 1023 }, items.Select(a => a.id));
            Assert.Equal("10/12/2026", items[0].publishingDate);
            app.Select(List(app), items[1]);
            app.WaitFor<Dettaglio>();
            Assert.Equal("Il consiglio vota la mozione sul verde", app.Find<Label>("titolo").Text);
        }

        [Fact]
        public void Dettaglio_HighlightsSearch_PrevNext_OpensLinks()
        {
            // accessibility.ini is written before launch, so the app starts with FontSize 2.0;
            // this is expected to give font-size: 36 in the detail HTML and 28 on the chapter
            // rows.
            using var app = new AppRun(folder => File.WriteAllText(Path.Combine(folder, "accessibility.ini"), "{\"FontSize\":2.0}"));
            OpenRassegna(app, "Giunta");
            var search = app.Ui(() => AppRun.All<CustomEntry>(Screen.CurrentPage).Single());
            app.Ui(() => search.Text = "bilancio");
            var list = List(app);
            app.Select(list, app.Items<myItemRassegna>(list).Single());
            app.WaitFor<Dettaglio>();
            var html = app.Ui(() => ((HtmlWebViewSource)app.Find<WebView>("web").Source).Html);
            // Both matches get a yellow span and keep their own case, Bilancio and bilancio, so
            // the highlight ignores case.
            Assert.Contains("Il sindaco difende il <span style='background-color: yellow'>Bilancio</span>: i tagli riguardano solo le spese correnti del <span style='background-color: yellow'>bilancio</span>.", html);
            Assert.Equal("Bilancio, il sindaco difende i tagli", app.Find<Label>("titolo").Text);
            Assert.Contains("font-size: 36", html);

            // The page's first button opens the article link; tapping the image opens the image
            // link.
            app.Click(app.Ui(() => AppRun.All<Button>(Screen.CurrentPage).First()));
            app.WaitForLine("[open] https://news.example/sindaco-tagli");
            app.Ui(() => app.Find<Image>("linkImmagine").GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(app.Find<Image>("linkImmagine")));
            app.WaitForLine("[open] https://news.example/img/sindaco.jpg");

            // Next reaches 1022, filtered out of the list by the search, and replaces the detail
            // page: one Dettaglio stays on the stack, and the font size carries over.
            app.Click("Next");
            app.WaitUntil(() => Screen.CurrentPage is Dettaglio d && d.FindByName<Label>("titolo").Text == "Il consiglio vota la mozione sul verde", "next article");
            Assert.Equal(1, app.Ui(() => Screen.CurrentPage.Navigation.NavigationStack.Count(p => p is Dettaglio)));
            Assert.Contains("font-size: 36", app.Ui(() => ((HtmlWebViewSource)app.Find<WebView>("web").Source).Html));
            app.Click("Prev");
            app.WaitUntil(() => Screen.CurrentPage is Dettaglio d && d.FindByName<Label>("titolo").Text == "Bilancio, il sindaco difende i tagli", "previous article");
            app.Click("Prev");
            app.WaitUntil(() => Screen.CurrentPage is Dettaglio d && d.FindByName<Label>("titolo").Text == "Bilancio, il sindaco difende i tagli", "first article kept");

            // Two Backs lead to ViewCapitoli, whose rows follow the saved font setting too.
            app.Back();
            app.WaitFor<Rassegna>();
            app.Back();
            app.WaitFor<ViewCapitoli>();
            Assert.All(app.Items<clCapitolo>(List(app)), c => Assert.Equal(28, c.FontSize));
        }
    }
}
