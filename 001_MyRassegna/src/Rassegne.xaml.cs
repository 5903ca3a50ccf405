/*
 * Shows a list of press reviews for the selected monitoring and lets the user filter it by date,
 * open a review's chapters, or go to favourites and accessibility pages. Each time the page
 * appears, load fetches the reviews off the UI thread, rebuilds mvd.Items, sorts them and binds
 * them. Binding then triggers OnBindingContextChanged, which applies font size, theme colours and
 * optional speech to those items. Selecting a row or the chapters item stores the chosen review in
 * App.SelRassegna for the next page.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using MyRassegna.Models;
using Newtonsoft.Json;

using Plugin.PushNotification;
using Plugin.FirebaseCloudMessaging;
using Plugin.FirebaseCloudMessaging.Abstractions;

using TextToSpeech = Plugin.TextToSpeech;

namespace MyRassegna
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Rassegne : ContentPage
    {
        /// <summary>
        /// Holds the full, unfiltered item list plus the search and clear commands that the page
        /// binds to.
        /// </summary>
        MVD_Rassegne mvd;

        /// <summary>
        /// Filled from the saved settings on every binding-context change, so changed settings take
        /// effect on the next appearance.
        /// </summary>
        Color ColorGray;
        Color ColorTitle;
        Color ColorText;
        Color ColorBack;

        public Rassegne()
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            mvd = new MVD_Rassegne();
            // The commands pass their parameter as the sender and an empty EventArgs, so the date
            // filter and reset also work from bindings.
            mvd.search = new Command(s => filtra_Clicked(s, EventArgs.Empty));
            mvd.clear = new Command(s => resetta_Clicked(s, EventArgs.Empty));

            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                listView.BackgroundColor = Color.White;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Clearing first means assigning mvd in load counts as a change even on later
            // appearances, so OnBindingContextChanged runs again over the freshly loaded items.
            BindingContext = null;

            load();
        }

        protected async override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            Models.Impostazioni impostazioni = new Models.Impostazioni();
            impostazioni.Load();

            // These hex strings come from settings; Color.FromHex parses them each time rather
            // than caching.
            ColorGray = Color.FromHex(impostazioni.ColorGray);
            ColorTitle = Color.FromHex(impostazioni.ColorTitle);
            ColorText = Color.FromHex(impostazioni.ColorText);
            ColorBack = Color.FromHex(impostazioni.ColorBack);

            foreach (myItemRassegne i in mvd.Items)
            {
                i.FontSize = App.FontSize * Device.GetNamedSize(NamedSize.Default, typeof(Label));

                if (App.ContrastoE)
                {
                    i.TextColor = ColorText;
                    i.bgColor = ColorBack;
                }
                else
                {
                    i.TextColor = Color.Black;
                    i.bgColor = Color.White;
                }
            }

            // This block and the next overlap: with both bGray and ContrastoE set, the contrast
            // colours below win, and with bGray set but ContrastoE off, the list background is
            // left as it was.
            if (App.bGray)
            {
                myGrid.BackgroundColor = ColorGray;
                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = ColorGray;
                ((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;
            }
            else if (!App.ContrastoE)
            {
                myGrid.BackgroundColor = Color.FromHex("001ee3");
                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("001ee3");
                ((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;
            }

            if (App.ContrastoE)
            {
                listView.BackgroundColor = ColorBack;
                myGrid.BackgroundColor = ColorBack;
                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = ColorBack;
                ((NavigationPage)Application.Current.MainPage).BarTextColor = ColorTitle;
            }
            else if (!App.bGray)
            {
                listView.BackgroundColor = Color.White;
                myGrid.BackgroundColor = Color.FromHex("001ee3");
                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("001ee3");
                ((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;
            }

            if (App.bTTS)
            {
                // Cleared before speaking, so the list is read aloud once per request and not on
                // every later binding change.
                App.bTTS = false;

                string tts = "";

                foreach (myItemRassegne i in mvd.Items)
                {
                    // Each item adds its "Rassegna del dd/MM/yyyy" label plus a period, giving one
                    // utterance with a pause between dates.
                    tts = tts + i.publishingDate + ".";
                }

                await TextToSpeech.CrossTextToSpeech.Current.Speak
                (
                    tts, 
                    null,
                    volume: ((float)impostazioni.Volume)
                );
            }
        }

        /// <summary>
        /// This runs from OnAppearing only, so each display fetches once and no review is stored
        /// twice.
        /// </summary>
        async void load()
        {
            loading.IsVisible = true;
            loading.IsRunning = true;
            txtloading.IsVisible = true;

            try
            {
                // The network fetch runs on a worker thread so the spinner stays animated while it
                // runs.
                await Task.Run(() =>
                {
                    App.myRassegna.getRassegne();
                });
            }
            catch (Exception ex)
            {
                // After an error the method still goes on and rebuilds the list from whatever
                // App.myRassegna.rassegne already holds.
                await DisplayAlert("Errore", ex.Message, "Ok");
            }

            loading.IsVisible = false;
            loading.IsRunning = false;
            txtloading.IsVisible = false;

            // Starts at now and falls to the earliest review date; with reviews of 03/05 and 01/05
            // it ends at 01/05, and with none the picker stays on today.
            DateTime minDal = DateTime.Now;

            mvd.Items.Clear();

            for (int i = 0; i < App.myRassegna.rassegne.Items.Count; i++)
            {
                mvd.Items.Add(new myItemRassegne()
                {
                    data = App.myRassegna.rassegne.Items.ElementAt(i).data,
                    id = App.myRassegna.rassegne.Items.ElementAt(i).id,
                    publishingDate = "Rassegna del " + App.myRassegna.rassegne.Items.ElementAt(i).data.ToString("dd/MM/yyyy")
                });

                if (App.myRassegna.rassegne.Items.ElementAt(i).data < minDal)
                    minDal = App.myRassegna.rassegne.Items.ElementAt(i).data;
            }

            // Sorting happens after minDal is found, so the picker's start date does not depend on
            // the sort order.
            mvd.Items.Sort(new MyOrderingClass());

            BindingContext = mvd;
            Title = App.SelMonitoraggioFull;

            dal.Date = minDal;
        }

        void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below fires this event again with null, which this check
            // ignores.
            if (e.SelectedItem == null)
                return;

            myItemRassegne itemRassegne = (myItemRassegne)e.SelectedItem;

            App.SelRassegna = itemRassegne;
            App.SelRassegnaDate = itemRassegne.publishingDate;

            // Deselecting lets the same row be tapped again to reopen it.
            listView.SelectedItem = null;
            Navigation.PushAsync(new ViewCapitoli());
        }

        void MenuItem_Clicked(object sender, EventArgs e)
        {

        }

        void Preferiti_Activated(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Preferiti());
        }

        /// <summary>
        /// Filters inclusively at both ends on full DateTime values and binds a lazy query, leaving
        /// mvd.Items untouched so reset can restore it.
        /// </summary>
        void filtra_Clicked(object sender, EventArgs e)
        {
            DateTime dt_dal = this.dal.Date;
            DateTime dt_al = this.al.Date;

            listView.BeginRefresh();
            listView.ItemsSource = mvd.Items.Where(i => (i.data.CompareTo(dt_dal) >= 0 && i.data.CompareTo(dt_al) <= 0));
            listView.EndRefresh();
        }

        void resetta_Clicked(object sender, EventArgs e)
        {
            // Puts both pickers back to today and rebinds the complete list.
            this.dal.Date = DateTime.Now;
            this.al.Date = DateTime.Now;

            listView.BeginRefresh();
            listView.ItemsSource = mvd.Items;
            listView.EndRefresh();
        }

        void LinkEsterno_Activated(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("http://news.example/"));
        }

        public void getCapitoli()
        {

            Models.Impostazioni impostazioni = new Models.Impostazioni();
            impostazioni.Load();

            string Utente;
            string Password;

            // Guest mode logs in with the separate guest credentials kept in settings.
            if (App.Ospite)
            {
                Utente = impostazioni.OUsername;
                Password = impostazioni.OPassword;
            }
            else
            {
                Utente = impostazioni.Username;
                Password = impostazioni.Password;
            }

            // NewInstance gives each call its own request object, so no state carries over between
            // calls.
            var request = DependencyService.Get<Helpers.ICustomWebRequest>(DependencyFetchTarget.NewInstance);

            request.Create("https://www.monitor-service.example/" + App.SelMonitoraggio + "/mobile.php", "application/x-www-form-urlencoded", "POST", -1);

            // This needs App.SelRassegna, which is set when a row is selected. The values go into
            // the form body URL-encoded.
            String postData = "user_email=" + WebUtility.UrlEncode(Utente) + "&user_password=" + WebUtility.UrlEncode(Password) + "&issue=" + App.SelRassegna.id + "&action=capitoli";
            byte[] byteArray = Encoding.UTF8.GetBytes(postData);

            request.WriteToStream(byteArray, 0, byteArray.Length);

            string result;

            // A failed response is treated as an empty JSON array, so capitoli becomes an empty
            // list instead of stale data.
            if (!request.GetResponse(out result)) result = "[]";

            App.SelRassegna.capitoli = JsonConvert.DeserializeObject<List<clCapitolo>>(result);
        }

        void Capitoli_Activated(object sender, EventArgs e)
        {
            // Runs synchronously, so the chapters are stored on App.SelRassegna before
            // ViewCapitoli is created.
            getCapitoli();
            Navigation.PushAsync(new ViewCapitoli());
        }

        void Accessibility_Activated(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new Accessibility());
        }
    }
}
