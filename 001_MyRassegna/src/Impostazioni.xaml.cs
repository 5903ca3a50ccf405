/*
 * A settings page that shows four colour codes, each with a preview swatch, plus a volume slider
 * and the push token, all read from a Models.Impostazioni record. Every save handler builds a
 * fresh Models.Impostazioni, calls Load, changes one field and calls Save, so the other fields
 * come from the latest load and not from a copy kept by the page. Tapping a swatch passes the
 * current colour and its entry to a ColorPicker modal. Each entry's TextChanged handler repaints
 * its swatch at once, but a colour is stored only when its c*_Clicked button is pressed.
 */
using MyRassegna.Models;

using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace MyRassegna
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Impostazioni : ContentPage
    {
        public Impostazioni ()
		{
			InitializeComponent ();

            // On iOS this keeps the page's content inside the safe area, clear of the notch and
            // the home indicator.
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            Token.Text = App.PushToken;

            // The stored values fill each entry, and the same hex string colours the matching
            // swatch, so the two start out in step.
            Models.Impostazioni i = new Models.Impostazioni();
            i.Load();

            tGray.Text = i.ColorGray;
            pGray.BackgroundColor = Color.FromHex(i.ColorGray);
            tTitle.Text = i.ColorTitle;
            pTitle.BackgroundColor = Color.FromHex(i.ColorTitle);
            tText.Text = i.ColorText;
            pText.BackgroundColor = Color.FromHex(i.ColorText);
            tBack.Text = i.ColorBack;
            pBack.BackgroundColor = Color.FromHex(i.ColorBack);
            slVolume.Value = i.Volume;
        }

        /// <summary>
        /// Scales each channel from 0–1 to 0–255, truncates it and writes two uppercase hex digits,
        /// with no '#' and no alpha; for example R=1, G=0.5, B=0 gives 255, 127, 0 and so "FF7F00".
        /// </summary>
        private String GetHexString(Color color)
        {
            int r = (int)(color.R * 255f);
            int g = (int)(color.G * 255f);
            int b = (int)(color.B * 255f);

            return String.Format("{0:X2}{1:X2}{2:X2}", r, g, b);
        }

        private void Elimina_Clicked(object sender, EventArgs e)
        {
            // Deletes the database through App.db, then shows a confirmation without awaiting it.
            App.db.DeleteDB();
            DisplayAlert("Avviso", "Impostazioni ripristinate!", "Ok");
        }

        private void cGray_Clicked(object sender, EventArgs e)
        {
            Models.Impostazioni i = new Models.Impostazioni();
            i.Load();

            // The entry text is stored as typed and is also used to paint the swatch.
            i.ColorGray = tGray.Text;
            pGray.BackgroundColor = Color.FromHex(i.ColorGray);
            i.Save();
        }

        private void cTitle_Clicked(object sender, EventArgs e)
        {
            Models.Impostazioni i = new Models.Impostazioni();
            i.Load();

            i.ColorTitle = tTitle.Text;
            pTitle.BackgroundColor = Color.FromHex(i.ColorTitle);

            i.Save();
        }

        private void cText_Clicked(object sender, EventArgs e)
        {
            Models.Impostazioni i = new Models.Impostazioni();
            i.Load();

            i.ColorText = tText.Text;
            pText.BackgroundColor = Color.FromHex(i.ColorText);

            i.Save();
        }

        private void cBack_Clicked(object sender, EventArgs e)
        {
            Models.Impostazioni i = new Models.Impostazioni();
            i.Load();

            i.ColorBack = tBack.Text;
            pBack.BackgroundColor = Color.FromHex(i.ColorBack);

            i.Save();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            Models.Impostazioni i = new Models.Impostazioni();
            i.Load();

            // After ResetColori, the entries and swatches are refilled from the reset values so
            // the page shows what the model now holds.
            i.ResetColori();

            tGray.Text = i.ColorGray;
            pGray.BackgroundColor = Color.FromHex(i.ColorGray);
            tTitle.Text = i.ColorTitle;
            pTitle.BackgroundColor = Color.FromHex(i.ColorTitle);
            tText.Text = i.ColorText;
            pText.BackgroundColor = Color.FromHex(i.ColorText);
            tBack.Text = i.ColorBack;
            pBack.BackgroundColor = Color.FromHex(i.ColorBack);
        }

        private void slVolume_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            Models.Impostazioni i = new Models.Impostazioni();
            i.Load();

            // Runs on every slider move, so each change does its own Load and Save.
            i.Volume = slVolume.Value;
            i.Save();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The picker gets the colour parsed from the entry and the entry itself; all four tap
            // handlers follow this pattern for their own entry.
            Navigation.PushModalAsync(new ColorPicker(Color.FromHex(tTitle.Text), tTitle));
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new ColorPicker(Color.FromHex(tText.Text), tText));
        }

        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new ColorPicker(Color.FromHex(tBack.Text), tBack));
        }

        private void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new ColorPicker(Color.FromHex(tGray.Text), tGray));
        }

        private void tGray_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Fires on each edit, so partial hex text is parsed as it is typed; nothing is saved
            // here.
            pGray.BackgroundColor = Color.FromHex(tGray.Text);
        }

        private void tTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            pTitle.BackgroundColor = Color.FromHex(tTitle.Text);
        }

        private void tText_TextChanged(object sender, TextChangedEventArgs e)
        {
            pText.BackgroundColor = Color.FromHex(tText.Text);
        }

        private void tBack_TextChanged(object sender, TextChangedEventArgs e)
        {
            pBack.BackgroundColor = Color.FromHex(tBack.Text);
        }
    }
}
