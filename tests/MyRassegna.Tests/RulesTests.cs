/*
 * Checks reading rules against the shared test server's data. A review's cached articles are
 * replaced only when its modification time changes. A review with no articles lists nothing and
 * raises no alert. With the server unreachable, stored reviews are still listed and chapters come
 * back empty. Each test edits shared AppRun.Server data and restores it in a finally block, so
 * later tests read the original content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MyRassegna.Tests
{
    /// <summary>The rules the jobs rest on.</summary>
    public class RulesTests
    {
        [Fact]
        public void ModifiedReview_DropsItsCachedArticles_UnchangedKeepsThem()
        {
            using var app = new AppRun();
            ReadingTests.OpenRassegna(app, "Giunta");
            // Holds the server-side review object itself, so edits below change what the server
            // returns on its next request.
            var review = AppRun.Server.Data.Topics.Single(t => t.Lower == "comune-demo").Reviews.Single(r => r.Id == 102);
            // The original title and timestamp are kept so the finally block can put them back.
            var (title, modified) = (review.Articles[0].Titolo, review.Modificato);
            try
            {
                // Only the title changes here and Modificato stays the same, so reopening must
                // still show the old title, which proves the cached copy was used.
                review.Articles[0].Titolo = "Bilancio, il sindaco ritira i tagli";
                app.Back();
                app.Back();
                ReadingTests.OpenChapter(app, "Giunta");
                Assert.Equal(title, app.Items<myItemRassegna>(ReadingTests.List(app)).Single().titolo);

                // Moving Modificato three hours later marks the review as changed, so the cached
                // articles are dropped and the edited title is fetched.
                review.Modificato = modified.AddHours(3);
                app.Back();
                app.Back();
                ReadingTests.OpenChapter(app, "Giunta");
                Assert.Equal("Bilancio, il sindaco ritira i tagli", app.Items<myItemRassegna>(ReadingTests.List(app)).Single().titolo);
            }
            finally
            {
                // Restoring here runs even when an assertion fails, because other tests read this
                // same review.
                review.Articles[0].Titolo = title;
                review.Modificato = modified;
            }
        }

        [Fact]
        public void EmptyReview_ListsNoArticlesWithoutError()
        {
            var review = AppRun.Server.Data.Topics.Single(t => t.Lower == "comune-demo").Reviews.Single(r => r.Id == 102);
            var articles = review.Articles;
            using var app = new AppRun();
            try
            {
                // The list is emptied before the rassegna is first opened, so the first load
                // already sees no articles.
                review.Articles = new List<Server.Article>();
                ReadingTests.OpenRassegna(app, "Giunta");
                Assert.Empty(app.Items<myItemRassegna>(ReadingTests.List(app)));
                // Dialogs are recorded in Screen.Lines with an "[alert]" prefix, so no such line
                // may appear.
                Assert.DoesNotContain(Screen.Lines, l => l.StartsWith("[alert]"));
            }
            finally { review.Articles = articles; }
        }

        [Fact]
        public void Offline_StoredReviewsListed_ChaptersEmpty()
        {
            using var app = new AppRun();
            ReadingTests.OpenRassegne(app);
            app.Launch();
            ReadingTests.Login(app);
            // The current value is saved so the finally block can restore it for the other tests.
            var server = Environment.GetEnvironmentVariable("MYRASSEGNA_SERVER");
            try
            {
                // Port 1 on loopback refuses connections, so the steps that follow run with no
                // reachable server.
                Environment.SetEnvironmentVariable("MYRASSEGNA_SERVER", "http://127.0.0.1:1");
                ReadingTests.OpenTopic(app);
                // The reviews still appear from local storage, highest id first.
                Assert.Equal(new[] { 102, 101, 100 }, app.Items<myItemRassegne>(ReadingTests.List(app)).Select(r => r.id));
                ReadingTests.OpenCapitoli(app);
                // Chapters need the server, so the list is empty rather than failing.
                Assert.Empty(app.Items<Models.clCapitolo>(ReadingTests.List(app)));
            }
            finally { Environment.SetEnvironmentVariable("MYRASSEGNA_SERVER", server); }
        }
    }
}
