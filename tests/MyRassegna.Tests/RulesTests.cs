using System.Linq;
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
            var review = AppRun.Server.Data.Topics.Single(t => t.Lower == "comune-demo").Reviews.Single(r => r.Id == 102);
            var (title, modified) = (review.Articles[0].Titolo, review.Modificato);
            try
            {
                review.Articles[0].Titolo = "Bilancio, il sindaco ritira i tagli";
                app.Back();
                app.Back();
                ReadingTests.OpenChapter(app, "Giunta");
                Assert.Equal(title, app.Items<myItemRassegna>(ReadingTests.List(app)).Single().titolo);

                review.Modificato = modified.AddHours(3);
                app.Back();
                app.Back();
                ReadingTests.OpenChapter(app, "Giunta");
                Assert.Equal("Bilancio, il sindaco ritira i tagli", app.Items<myItemRassegna>(ReadingTests.List(app)).Single().titolo);
            }
            finally
            {
                review.Articles[0].Titolo = title;
                review.Modificato = modified;
            }
        }
    }
}
