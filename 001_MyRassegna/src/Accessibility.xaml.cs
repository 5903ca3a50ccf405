/*
 * Modal page that paints its stack, buttons and menu from saved theme colours and the app-wide
 * gray and high-contrast flags, and lets taps change those flags, the font size and
 * text-to-speech. Each tap handler updates the static App state and then closes the modal, so the
 * caller sees the change in whatever it redraws afterwards. Only the save button writes the state
 * to storage, and it leaves the page open.
 */
using System;
using Xamarin.Forms;
using Plugin.TextToSpeech;

namespace MyRassegna
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Accessibility : ContentPage
    {
        /// <summary>
        /// Parsed from the hex strings in the saved settings and used only when gray or
        /// high-contrast mode is on.
        /// </summary>
        Color ColorGray;
        Color ColorTitle;
        Color ColorText;
        Color ColorBack;

        public Accessibility()
        {
            InitializeComponent();
            // On platforms without text-to-speech the speech option is hidden, so the tap that
            // enables it can't be reached.
            if (!CrossTextToSpeech.IsSupported)
                stkSpeech.IsVisible = false;
            // colors and fonts
            Models.Impostazioni impo = new Models.Impostazioni();
            impo.Load();
            ColorGray = Color.FromHex(impo.ColorGray);
            ColorTitle = Color.FromHex(impo.ColorTitle);
            ColorText = Color.FromHex(impo.ColorText);
            ColorBack = Color.FromHex(impo.ColorBack);
            // Gray mode takes the gray background, high contrast overrides any earlier choice and
            // returns, and with neither flag set the stock gray and light-gray scheme is applied.
            if (App.bGray)
            {
                myStk.BackgroundColor = ColorGray;
                btnClose.BackgroundColor = ColorBack;
                btnClose.TextColor = ColorTitle;
                btnSalva.BackgroundColor = ColorBack;
                btnSalva.TextColor = ColorTitle;
                menu.TextColor = ColorTitle;
            }
            else if (!App.ContrastoE)// normal
            {
                myStk.BackgroundColor = Color.Gray;
                btnClose.BackgroundColor = Color.LightGray;
                btnClose.TextColor = Color.Black;
                btnSalva.BackgroundColor = Color.LightGray;
                btnSalva.TextColor = Color.Black;
                menu.TextColor = Color.White;
            }
            if (App.ContrastoE)
            {
                myStk.BackgroundColor = ColorBack;
                btnClose.BackgroundColor = ColorBack;
                btnClose.TextColor = ColorTitle;
                btnSalva.BackgroundColor = ColorBack;
                btnSalva.TextColor = ColorTitle;
                menu.TextColor = ColorTitle;
                return;
            }
            if (!App.bGray)// normal
            {
                myStk.BackgroundColor = Color.Gray;
                btnClose.BackgroundColor = Color.LightGray;
                btnClose.TextColor = Color.Black;
                btnSalva.BackgroundColor = Color.LightGray;
                btnSalva.TextColor = Color.Black;
                menu.TextColor = Color.White;
            }
        }
        async void Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            App.FontSize *= 2;
            await Navigation.PopModalAsync();
        }

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // The guard stops halving once the size is 1 or less, e.g. 4 → 2 → 1, and further taps
            // leave it at 1.
            if (App.FontSize > 1) App.FontSize /= 2;
            await Navigation.PopModalAsync();
        }

        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            // Gray and high contrast are mutually exclusive: turning one on clears the other,
            // while turning it off leaves the other as it was.
            App.bGray = !App.bGray;
            if (App.bGray)
                App.ContrastoE = false;
            await Navigation.PopModalAsync();
        }

        private async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            App.ContrastoE = !App.ContrastoE;
            if (App.ContrastoE)
                App.bGray = false;
            await Navigation.PopModalAsync();
        }

        private async void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {
            // The flag is set only where speech is supported, but the page closes either way.
            if (CrossTextToSpeech.IsSupported)
            {
                App.bTTS = true;
            }
            await Navigation.PopModalAsync();
        }

        private void TapGestureRecognizer_Tapped_5(object sender, EventArgs e)
        {
            // Any exception from releasing the speech engine is ignored so that the page still
            // closes.
            try
            {
                CrossTextToSpeech.Dispose();
            }
            catch (Exception)
            {}
            Navigation.PopModalAsync();
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            // Saves the current App flags and font size; unlike the tap handlers, this does not
            // close the page.
            new Models.Accessibility
            {
                bGray = App.bGray,
                bContrastoE = App.ContrastoE,
                FontSize = App.FontSize
            }.Save();
        }
    }
}
