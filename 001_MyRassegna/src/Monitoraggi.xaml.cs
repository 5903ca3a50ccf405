/*
 * Shows the shared list of monitoring items and styles it from the stored accessibility settings.
 * Each time the page appears, the binding context is reset, which reloads the colours, sets every
 * item's font size and text colour, and colours the list and the navigation bar. If the App.bTTS
 * flag is set, the item names are also read aloud once. Tapping an item either opens its link or
 * stores it in App's static fields and opens the Rassegne page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MyRassegna.Models;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Plugin.TextToSpeech;

namespace MyRassegna
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Monitoraggi : ContentPage
    {
        /// <summary>
        /// Loaded from Impostazioni on each binding-context change and used for the list, the items
        /// and the navigation bar.
        /// </summary>
        Color ColorGray, ColorTitle, ColorText, ColorBack;

        public Monitoraggi()
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            BindingContext = App.myRassegna.monitoraggi;
            if (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                // In the dark system theme the list background is forced to white.
                listView.BackgroundColor = Color.White;
            }
        }

        protected override void OnAppearing()
        {
            // Invoked whenever the page is displayed.
            base.OnAppearing();

            // Assigning the same object again would not raise a change, so clearing it first makes
            // OnBindingContextChanged rerun and refresh styles whenever the page appears.
            BindingContext = null;
            BindingContext = App.myRassegna.monitoraggi;
        }

        /// <summary>
        /// The method is async void, so the speech await finishes after the method has already
        /// returned to its caller.
        /// </summary>
        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            ///////////// setto le impostazioni accessibilità dei font e colori /////////////////
            Models.Impostazioni imp = new Models.Impostazioni();
            imp.Load();
            ColorGray = Color.FromHex(imp.ColorGray);
            ColorTitle = Color.FromHex(imp.ColorTitle);
            ColorText = Color.FromHex(imp.ColorText);
            ColorBack = Color.FromHex(imp.ColorBack);

            foreach (clItemMonitoraggio item in App.myRassegna.monitoraggi.Items)
            {
                // App.FontSize scales the platform's small label size; for example, 1.5 times a
                // 14-point size gives 21.
                item.FontSize = App.FontSize * Device.GetNamedSize(NamedSize.Small, typeof(Label));
                if (App.ContrastoE) item.TextColor = ColorText;
                else item.TextColor = ColorBack;
            }
            // The second if chain runs after this one: ContrastoE overrides the gray bar with
            // ColorBack and ColorTitle, while gray without contrast keeps the ColorGray bar.
            if (App.bGray)
            {
                listView.BackgroundColor = Color.FromHex("FFFFFF");
                ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).BarBackgroundColor = ColorGray;
                ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).BarTextColor = Color.White;

            }
            else if (!App.ContrastoE)
            {
                listView.BackgroundColor = Color.FromHex("FFFFFF");
                ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).BarBackgroundColor = Color.FromHex("001ee3");
                ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).BarTextColor = Color.White;
            }
            if (App.ContrastoE)
            {
                listView.BackgroundColor = ColorBack;
                ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).BarBackgroundColor = ColorBack;
                ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).BarTextColor = ColorTitle;
            }
            else if (!App.bGray)
            {
                listView.BackgroundColor = Color.FromHex("FFFFFF");
                ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).BarBackgroundColor = Color.FromHex("001ee3");
                ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).BarTextColor = Color.FromHex("FFFFFF");
            }



            // una volta caricati i dati leggo la pagina se richiesto dall'utente
            if (App.bTTS)
            {
                // The flag is cleared before speaking, so later refreshes don't read the page
                // again.
                App.bTTS = false;

                string speakString = "Monitoraggi.";
                foreach (clItemMonitoraggio i in App.myRassegna.monitoraggi.Items)
                {
                    // Each item's full name is appended with a trailing period so the speech
                    // pauses between items.
                    speakString = speakString + i.full + ".";
                }
                await CrossTextToSpeech.Current.Speak(speakString);
            }


        }

        private void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with null, and this guard
            // ignores that second call.
            if (e.SelectedItem == null)
                return;
            clItemMonitoraggio i = (clItemMonitoraggio)e.SelectedItem;
            // Clearing the selection lets the same row be tapped again.
            listView.SelectedItem = null;
            if ((i.link != null) && (i.link != ""))
                Device.OpenUri(new Uri(i.link));
            else
            {
                // Rassegne is given the chosen item through these static fields, so they must be
                // set before the push.
                App.SelMonitoraggio = i.lower;
                App.SelMonitoraggioFull = i.full;
                App.SelectedMonitoraggio = i;
                Navigation.PushAsync(new Rassegne());
            }


        }
        private void Preferiti_Activated(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Preferiti());
        }

        private void LinkEsterno_Activated(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("http://updates.press-service.example/"));
        }

        private void Accessibility_Activated(object sender, EventArgs e)
        {
            // The accessibility settings open modally above the navigation stack.
            Navigation.PushModalAsync(new Accessibility());
        }
    }
}
