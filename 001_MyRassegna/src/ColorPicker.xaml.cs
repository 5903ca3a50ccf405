/*
 * Modal page that edits a colour with three sliders and, on save, writes it as hex into the Entry
 * supplied by the caller. The constructor seeds the sliders from defColor, keeps the entry, and
 * calls the red handler once to fill the preview and hex label. All three slider handlers run the
 * same code, rebuilding the colour from all sliders at once. Save copies the hex text and closes
 * the modal; cancel closes it without touching the entry.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MyRassegna
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorPicker : ContentPage
    {

        public ColorPicker(Color defColor, Entry entry)
        {
            InitializeComponent();
            // Binding to the page itself lets the XAML bindings resolve against this page's
            // members.
            this.BindingContext = this;
            cColor = defColor;
            // Color components are doubles from 0 to 1, and the handlers multiply slider values by
            // 255, so they assume that range.
            rSlider.Value = defColor.R;
            gSlider.Value = defColor.G;
            bSlider.Value = defColor.B;
            _Entry = entry;
            // Called with null arguments, which the handler never reads, just to draw the first
            // preview and hex text.
            rSlider_ValueChanged(null,null);
        }

        Color cColor { get; set; }
        Entry _Entry { get; set; }
        

        void rSlider_ValueChanged(System.Object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            cColor = Color.FromRgb(rSlider.Value, gSlider.Value, bSlider.Value);
            previewBox.BackgroundColor = cColor;
            // Truncation, not rounding: 0.5 × 255 = 127.5 becomes 127, shown as "7F"; X2 pads, so
            // 10 becomes "0A", giving six digits with no '#'.
            int r = (int)(rSlider.Value * 255);
            int g = (int)(gSlider.Value * 255);
            int b = (int)(bSlider.Value * 255);
            hexColor.Text = String.Format("{0:X2}{1:X2}{2:X2}", r, g, b);
        }

        void gSlider_ValueChanged(System.Object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            cColor = Color.FromRgb(rSlider.Value, gSlider.Value, bSlider.Value);
            previewBox.BackgroundColor = cColor;
            int r = (int)(rSlider.Value * 255);
            int g = (int)(gSlider.Value * 255);
            int b = (int)(bSlider.Value * 255);
            hexColor.Text = String.Format("{0:X2}{1:X2}{2:X2}", r, g, b);
        }

        void bSlider_ValueChanged(System.Object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            cColor = Color.FromRgb(rSlider.Value, gSlider.Value, bSlider.Value);
            previewBox.BackgroundColor = cColor;
            int r = (int)(rSlider.Value * 255);
            int g = (int)(gSlider.Value * 255);
            int b = (int)(bSlider.Value * 255);
            hexColor.Text = String.Format("{0:X2}{1:X2}{2:X2}", r, g, b);
        }

     
        void Salva_Clicked(System.Object sender, System.EventArgs e)
        {
            _Entry.Text = hexColor.Text;
            // The page must have been shown with PushModalAsync for this pop to close it.
            Navigation.PopModalAsync();
        }
        void Annull_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

    }
}
