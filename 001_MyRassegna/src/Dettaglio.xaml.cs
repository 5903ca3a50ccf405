/*
 * Shows the article held in App.SelArticolo on a detail page. OnAppearing copies it into a bound
 * object, highlights App.SearchText in its HTML, chooses colours from the saved settings and the
 * gray and contrast flags, and loads the result into a WebView, reading the text aloud if
 * requested. The font, Prev and Next handlers rebuild the page by inserting a new Dettaglio before
 * this one and popping it. They rely on shared static App state: SelArticolo, SelIndexRassegna and
 * FontSize. openingFontSize carries the original scale across rebuilds, and bfont stops
 * OnDisappearing from undoing a font change.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MyRassegna.Models;
using System.Net.Http;
using FFImageLoading.Forms;
using Plugin.TextToSpeech;
using MyRassegna.Helpers;
using Plugin.PushNotification;
using System.Linq;

namespace MyRassegna
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Dettaglio : ContentPage
	{
		myArticolo art;

		public Dettaglio()
		{
			InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
        }

     
		/// <summary>
		/// Set only by the font handlers, so that popping this page for a rebuild keeps the new
		/// App.FontSize instead of restoring openingFontSize.
		/// </summary>
		bool bfont = false;
		/// <summary>
		/// The scale in force when the article was opened from a list. Leaving the page returns
		/// App.FontSize to it, and the pages that the font, Prev and Next handlers build keep it.
		/// </summary>
		int openingFontSize = App.FontSize;
        /// <summary>
        /// Loaded from Impostazioni on each appearance; the theme branches below may replace
        /// ColorText and ColorBack with black and white.
        /// </summary>
        Color ColorGray;
        Color ColorTitle;
        Color ColorText;
        Color ColorBack;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Models.Impostazioni imp = new Models.Impostazioni();
            imp.Load();

            ColorGray = Color.FromHex(imp.ColorGray);
            ColorTitle = Color.FromHex(imp.ColorTitle);
            ColorText = Color.FromHex(imp.ColorText);
            ColorBack = Color.FromHex(imp.ColorBack);

            // The publishing date is stored as text in dd/MM/yyyy form, and the settings colours
            // are copied for the binding.
            art = new myArticolo
            {
                id = App.SelArticolo.id,
                titolo = App.SelArticolo.titolo,
                link = App.SelArticolo.link,
                linkImmagine = App.SelArticolo.linkImmagine,
                completo = App.SelArticolo.completo,
                autore = App.SelArticolo.autore,
                publishingDate = App.SelArticolo.publishingDate.ToString("dd/MM/yyyy"),
                tag = App.SelArticolo.tag,
                tipoFonte = App.SelArticolo.tipoFonte,
                TextColor = ColorText,
                BackColor = ColorBack
            };

            this.BindingContext = art;

            this.Title = "Articolo";

            string html = art.completo;

            // Highlighting works on a copy of the HTML, so art.completo stays unmarked for speech.
            if (App.SearchText != "" && App.SearchText!=null)
            {
                int strIndex = 0;

                while (strIndex != -1)
                {
                    // The search resumes from strIndex, so text already wrapped is not scanned
                    // again. If the tag skip finds no later '>', strIndex becomes -1 and the loop
                    // ends.
                    strIndex = html.IndexOf(App.SearchText, strIndex, System.StringComparison.OrdinalIgnoreCase);

                    // A match inside a tag is skipped up to the tag's end, so the markup stays whole.
                    if (strIndex != -1 && html.LastIndexOf('<', strIndex) > html.LastIndexOf('>', strIndex))
                        strIndex = html.IndexOf('>', strIndex);
                    else if (strIndex != -1)
                    {
                        // The match is taken from the HTML rather than from SearchText, so its
                        // original casing is kept.
                        string found = html.Substring(strIndex, App.SearchText.Length);

                        var body = "<span style='background-color: yellow'>" + found + "</span>";

                        html = html.Substring(0, strIndex) + body + html.Substring(strIndex + found.Length);

                        // Jumps past the inserted span so the loop cannot match inside it. For
                        // example, with SearchText "rete" and html "La Rete", the match is at 3
                        // and "Rete" is wrapped; the search then resumes just after "</span>".
                        strIndex = strIndex + body.Length;
                    }
                }
            }

            // Gray mode forces black text on white and gray frames. With neither flag set, the
            // frames and bar use white and blue.
            if (App.bGray)
            {
                ColorText = Color.Black;
                ColorBack = Color.White;

                myGrid.BackgroundColor = ColorGray;
                myGrid1.BackgroundColor = ColorGray;
                myGrid2.BackgroundColor = ColorGray;

                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = ColorGray;
                ((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;
            }
            else if (!App.ContrastoE)
            {
                ColorText = Color.Black;
                ColorBack = Color.White;

                myGrid.BackgroundColor = Color.FromHex("FFFFFF");
                myGrid1.BackgroundColor = Color.FromHex("001ee3");
                myGrid2.BackgroundColor = Color.FromHex("001ee3");

                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("001ee3");
                ((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;
            }

            // This block runs after the first one. If both flags are set, the frames and bar take
            // ColorBack, which the gray branch has already set to white.
            if (App.ContrastoE)
            {
                myGrid.BackgroundColor = ColorBack;
                myGrid1.BackgroundColor = ColorBack;
                myGrid2.BackgroundColor = ColorBack;

                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = ColorBack;
                ((NavigationPage)Application.Current.MainPage).BarTextColor = ColorTitle;
            }
            else if(!App.bGray)
            {
                ColorText = Color.Black;
                ColorBack = Color.White;

                myGrid.BackgroundColor = Color.FromHex("FFFFFF");
                myGrid1.BackgroundColor = Color.FromHex("001ee3");
                myGrid2.BackgroundColor = Color.FromHex("001ee3");

                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("001ee3");
                ((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;
            }

            // ToHex yields #AARRGGBB, and the Replace drops an opaque alpha: white "#FFFFFFFF"
            // becomes "#FFFFFF". The font size is App.FontSize times 18 with no unit, so a scale
            // of 2 gives 36.
            HtmlWebViewSource evidenzia = new HtmlWebViewSource();
            evidenzia.Html =
                @"<html><body  style=""color:" + ColorText.ToHex().Replace("#FF", "#")
                + @"; background-color:" + ColorBack.ToHex().Replace("#FF", "#")
                + @"; text-align: justify; font-size: " + (App.FontSize * 18).ToString() + @"""" + string.Format(@"><p>{0}</p>", html)
                + "</body></html>";

            web.Source = evidenzia;

            // The flag is cleared before speaking, so only the first appearance after it was set
            // reads the text. The raw HTML in art.completo is what is spoken.
            if (App.bTTS)
            {
                App.bTTS = false;
                CrossTextToSpeech.Current.Speak(art.completo, volume: (float)imp.Volume);
            }


        }
		
		void Button_Clicked(object sender, EventArgs e)
		{
			Device.OpenUri(new Uri(App.SelArticolo.link));
		}
		
        private void Menu1_Activated(object sender, EventArgs e)
        {
            // The scale doubles on each press: 1, 2, 4 and so on. The new page inherits
            // openingFontSize, so leaving it still restores the scale the article opened with.
            App.FontSize = App.FontSize * 2;
            bfont = true;
            var newPage = new Dettaglio { openingFontSize = openingFontSize };
            // Inserting the new page before popping this one keeps a single detail page on the
            // stack.
            Navigation.InsertPageBefore(newPage, this);
            Navigation.PopAsync();
        }

        private void Menu2_Activated(object sender, EventArgs e)
        {
            // Integer halving stops at 1: 4 becomes 2, then 1, and 3 also becomes 1.
            if (App.FontSize > 1) App.FontSize = App.FontSize / 2;
            bfont = true;
            var newPage = new Dettaglio { openingFontSize = openingFontSize };
            Navigation.InsertPageBefore(newPage, this);
            Navigation.PopAsync();
        }

        private void Prev_Clicked(object sender, EventArgs e)
        {
            // At the first item the index stays at 0 and the same article is rebuilt. The default
            // openingFontSize of the new page reads App.FontSize after it has been reset here, so
            // the two agree.
            if (App.SelIndexRassegna > 0) App.SelIndexRassegna--;
            App.SelArticolo = App.myRassegna.rassegna.Items.ElementAt(App.SelIndexRassegna);
            App.FontSize = openingFontSize;
            var newPage = new Dettaglio();
            Navigation.InsertPageBefore(newPage, this);
            Navigation.PopAsync();
        }

        private void Next_Clicked(object sender, EventArgs e)
        {
            // At the last item the index does not move, and the current article is shown again.
            if (App.SelIndexRassegna < App.myRassegna.rassegna.Items.Count - 1) App.SelIndexRassegna++;
            App.SelArticolo = App.myRassegna.rassegna.Items.ElementAt(App.SelIndexRassegna);
            App.FontSize = openingFontSize;
            var newPage = new Dettaglio();
            Navigation.InsertPageBefore(newPage, this);
            Navigation.PopAsync();
        }

        private void Share_Clicked(object sender, EventArgs e)
        {
            // Shares the link, title and full text in one string, separated by blank lines.
            DependencyService.Get<IShareService>().SharePageLink(App.SelArticolo.link + "\n\n" + App.SelArticolo.titolo + "\n\n" + App.SelArticolo.completo, this.Content);
        }

        private void Preferiti_Activated(object sender, EventArgs e)
        {
            // The favourite is stored under the current App.SelMonitoraggio and App.SelRassegna id
            // together with the article fields.
            App.db.insertPreferiti(App.SelMonitoraggio, App.SelRassegna.id, App.SelArticolo.id, App.SelArticolo.titolo, App.SelArticolo.link, App.SelArticolo.linkImmagine,
                                   App.SelArticolo.completo, App.SelArticolo.autore, App.SelArticolo.tag, App.SelArticolo.tagId, App.SelArticolo.publishingDate, App.SelArticolo.tipoFonte);
            DisplayAlert("Preferiti", "Articolo aggiunto a Preferiti!", "Ok");
        }

        private void ViewPreferiti_Activated(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Preferiti());
        }

        private void Accessibility_Activated(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new Accessibility());
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(App.SelArticolo.linkImmagine));
        }


		protected override bool OnBackButtonPressed()
		{
			// Returning false lets the default back navigation proceed after the scale is
			// restored.
			App.FontSize = openingFontSize;
            return false;
		}


        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // A font rebuild skips this step, so the replacement page opens at the changed scale.
            if(!bfont) App.FontSize = openingFontSize;
        }
    }
}
