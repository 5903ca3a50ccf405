/*
 * Tests of the favourites: an article is added from a Rassegna row's context action or from
 * Dettaglio's toolbar, then listed, opened and deleted on the Preferiti page. Context actions come
 * from a cell built with the list's item template, as the platform would, and are activated on the
 * UI thread. A deletion is expected to bring a new Preferiti page, told apart from the old one by
 * reference.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MyRassegna.Tests
{
    public class PreferitiTests
    {
        static void Activate(MenuItem item, AppRun app) => app.Ui(() => ((IMenuItemController)item).Activate());

        static Preferiti WaitForPreferiti(AppRun app)
        {
            var page = app.WaitFor<Preferiti>();
            // Items would throw while ItemsSource is still null.
            app.WaitUntil(() => ReadingTests.List(app).ItemsSource != null, "favourites");
            return page;
        }

        [Fact]
        public void Preferiti_AddFromRassegnaAndDettaglio_ListOpenAndDelete()
        {
            using var app = new AppRun();
            ReadingTests.OpenRassegna(app, "Giunta");
            var list = ReadingTests.List(app);
            var article = app.Items<myItemRassegna>(list).Single();
            Activate(app.Ui(() => app.Cell(list, article).ContextActions.Single(m => m.Text == "Aggiungi a preferiti")), app);

            // After searching mozione the single row is the mozione article, not the Giunta one,
            // so the search reaches past the chapter filter.
            app.Ui(() => AppRun.All<Models.CustomEntry>(Screen.CurrentPage).Single().Text = "mozione");
            app.Select(list, app.Items<myItemRassegna>(list).Single());
            app.WaitFor<Dettaglio>();
            app.Toolbar("Preferiti");
            app.WaitForLine("[alert] Preferiti: Articolo aggiunto a Preferiti! [Ok]");

            app.Toolbar("ViewPreferiti");
            WaitForPreferiti(app);
            list = ReadingTests.List(app);
            var saved = app.Items<myItemRassegna>(list);
            // Favourites are expected in the order they were added.
            Assert.Equal(new[] { "Bilancio, il sindaco difende i tagli", "Il consiglio vota la mozione sul verde" }, saved.Select(a => a.titolo));

            app.Select(list, saved[0]);
            app.WaitFor<Dettaglio>();
            Assert.Equal("Bilancio, il sindaco difende i tagli", app.Find<Label>("titolo").Text);
            app.Back();

            var page = WaitForPreferiti(app);
            list = ReadingTests.List(app);
            Activate(app.Ui(() => app.Cell(list, app.Items<myItemRassegna>(list)[0]).ContextActions.Single(m => m.Text == "Elimina")), app);
            // Only 1022, the second one added, remains.
            app.WaitUntil(() => Screen.CurrentPage is Preferiti p && p != page && ReadingTests.List(app).ItemsSource != null, "favourites again");
            Assert.Equal(new[] { 1022 }, app.Items<myItemRassegna>(ReadingTests.List(app)).Select(a => a.id));
        }

        [Fact]
        public void Preferiti_DeleteButton_OnlyAfterSi()
        {
            using var app = new AppRun();
            ReadingTests.OpenRassegna(app, "Giunta");
            var list = ReadingTests.List(app);
            // A Rassegna cell has one context action, the add one; the Preferiti toolbar item here
            // opens the list.
            Activate(app.Ui(() => app.Cell(list, app.Items<myItemRassegna>(list).Single()).ContextActions.Single()), app);
            app.Toolbar("Preferiti");
            var page = WaitForPreferiti(app);
            list = ReadingTests.List(app);
            // Each favourite cell holds one button, the delete one.
            var delete = app.Ui(() => AppRun.All<Button>(app.Cell(list, app.Items<myItemRassegna>(list).Single()).View).Single());

            app.Click(delete);
            app.WaitForLine("[alert] Avviso: Vuoi eliminare l'articolo da preferiti ? [Si / No]");
            // No keeps the same page and the stored favourite.
            Screen.Answer(false);
            Assert.Same(page, Screen.CurrentPage);
            Assert.Single(app.Ui(() => App.db.getPreferiti()));

            app.Click(delete);
            // Yes deletes it and is expected to show a new, empty Preferiti page.
            Screen.Answer(true);
            app.WaitUntil(() => Screen.CurrentPage is Preferiti p && p != page && ReadingTests.List(app).ItemsSource != null, "favourites again");
            Assert.Empty(app.Items<myItemRassegna>(ReadingTests.List(app)));
            Assert.Empty(app.Ui(() => App.db.getPreferiti()));
        }
    }
}
