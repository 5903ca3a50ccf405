/*
 * Builds a modal page that lists App.SelectedTags as an indented outline below a red header label.
 * Tapping the header or any tappable tag stores the label's trimmed text in App.selectedArgomento,
 * closes the modal and sends a "Hi" message through MessagingCenter.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MyRassegna.Models;


namespace MyRassegna
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectArgomento : ContentPage
    {
        public SelectArgomento()
        {
            InitializeComponent ();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            Label _label = new Label();
            _label.Text = "Seleziona Argomento";
            _label.TextColor = Color.Red;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += SelectArgomento_Tapped;
            _label.GestureRecognizers.Add(tapGestureRecognizer);
            stl.Children.Add(_label);
            for (int i = 0; i < App.SelectedTags.Count; i++)
            {
                Label _labelargomento = new Label();
                MyRassegna.Models.TagItem n = App.SelectedTags[i];
                // The last tag is compared with itself, so its levels are equal and it always goes
                // to the tappable branch.
                TagItem j = (i < App.SelectedTags.Count - 1 ?  App.SelectedTags[i+1] : App.SelectedTags[i]);
                // A tag followed by a deeper one is drawn as a bold, untappable heading. For
                // levels 0,1,1 the first tag is a heading and the other two can be tapped.
                if (j.level> n.level)
                {
                    _labelargomento.TextColor = Color.Black;
                    _labelargomento.FontAttributes = FontAttributes.Bold;
                    _labelargomento.FontSize = App.FontSize *
                       Xamarin.Forms.Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                    string str = "";
                    // Padding an empty string gives one space per level, so a level-2 tag starts
                    // with two spaces.
                    _labelargomento.Text = str.PadLeft(n.level )  + n.tag ;
                }
                else
                {
                    string str = "";
                    _labelargomento.TextColor = Color.FromHex("001ee3");
                    _labelargomento.Text = str.PadLeft(n.level ) + n.tag ;
                    _labelargomento.FontSize = App.FontSize *
                    Xamarin.Forms.Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                    var tapGestureRecognizer2 = new TapGestureRecognizer();
                    tapGestureRecognizer2.Tapped += SelectArgomento_Tapped;
                    _labelargomento.GestureRecognizers.Add(tapGestureRecognizer2);
                }
                stl.Children.Add(_labelargomento);
            }
        }

        void SelectArgomento_Tapped(object sender, EventArgs e)
        {
            // Trim strips the indentation spaces, so only the tag text (or the header text) is
            // stored.
            App.selectedArgomento = ((Label)sender).Text.Trim() ;
            // PopModalAsync is not awaited, so the message below is sent while the page may still
            // be closing.
            Navigation.PopModalAsync();
            MessagingCenter.Send(this, "Hi");
        }

    }
}
