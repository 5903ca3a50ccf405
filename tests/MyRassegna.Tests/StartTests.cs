/*
 * Checks start-up behaviour. Saved settings.ini and accessibility.ini fill the login fields and
 * accessibility flags before MainPage shows. Entra with an empty password alerts, sends no
 * monitoraggi request and stays on MainPage.
 */
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MyRassegna.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_ShowsMainPageWithSavedUserAndAccessibility()
        {
            using var app = new AppRun(folder =>
            {
                File.WriteAllText(Path.Combine(folder, "settings.ini"), "{\"Username\":\"" + AppRun.User + "\",\"Password\":\"" + AppRun.Password + "\"}");
                // Written before launch so these values are read at start: gray on, high contrast
                // off, font size 2.0.
                File.WriteAllText(Path.Combine(folder, "accessibility.ini"), "{\"bGray\":true,\"bContrastoE\":false,\"FontSize\":2.0}");
            });
            app.WaitFor<MainPage>();
            Assert.Equal(AppRun.User, app.Find<Entry>("User").Text);
            Assert.Equal(AppRun.Password, app.Find<Entry>("Pass").Text);
            Assert.True(App.bGray);
            Assert.False(App.ContrastoE);
            Assert.True(app.Find<Image>("Logo1").IsVisible);
            // With FontSize 2.0 the Entra button shows a font size of 28.
            Assert.Equal(28, app.Find<Button>("Entra").FontSize);
        }

        [Fact]
        public void Entra_WithEmptyPassword_AlertsWithoutRequest()
        {
            using var app = new AppRun();
            app.WaitFor<MainPage>();
            // The count is taken first, so the final check proves no monitoraggi request was sent.
            var before = AppRun.Server.Requests.Count(r => r == "monitoraggi");
            // Only the user is filled in and the password stays empty.
            app.Ui(() => app.Find<Entry>("User").Text = AppRun.User);
            app.Click("Entra");
            app.WaitForLine("[alert] Errore: Inserire Nome utente e password [OK]");
            Assert.Equal(before, AppRun.Server.Requests.Count(r => r == "monitoraggi"));
            Assert.IsType<MainPage>(Screen.CurrentPage);
        }
    }
}
