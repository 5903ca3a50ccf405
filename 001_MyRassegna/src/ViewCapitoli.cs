/*
 * Fetches the topic list for the issue in App.SelRassegna from the server, stores it back in
 * App.SelRassegna.capitoli, sets display properties on each item and binds the list to listView.
 * The constructor and OnAppearing run the same fetch-and-style steps, so the list is rebuilt every
 * time the page is shown. Tapping a row or a label stores a topic in App.selectedArgomento and
 * opens a Rassegna page. App.bGray picks the navigation bar colors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MyRassegna.Helpers;
using Plugin.TextToSpeech;
using MyRassegna.Models;

using Newtonsoft.Json;


namespace MyRassegna
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewCapitoli : ContentPage

    {
        /// <summary>
        /// Maps a label's text to the topic stored by SelectArgomento_Tapped; a missing key makes
        /// TryGetValue yield null.
        /// </summary>
        Dictionary<string, string> dict = new Dictionary<string, string>();


        public ViewCapitoli()
        {
            InitializeComponent();
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // The fetch runs synchronously and replaces App.SelRassegna.capitoli, so it must come
            // before the list is bound and styled below.
            getCapitoli();

            listView.ItemsSource = App.SelRassegna.capitoli;
            //for cell color dinamic
            for (int i = 0; i < App.SelRassegna.capitoli.Count; i++)
            {
                // App.FontSize scales the platform's default label size, e.g. 1.5 × 17 gives 25.5.
                App.SelRassegna.capitoli[i].FontSize = App.FontSize * Device.GetNamedSize(NamedSize.Default, typeof(Label));
                App.SelRassegna.capitoli[i].sNumero = "(" + App.SelRassegna.capitoli[i].numero.ToString() + ")";
                // A topic whose numero is 0 is drawn in gray; any other count is drawn in black.
                if (App.SelRassegna.capitoli[i].numero == 0)
                {
                    App.SelRassegna.capitoli[i].frColor = Color.Gray;
                }
                else
                {
                    App.SelRassegna.capitoli[i].frColor = Color.Black;
                }

                // Rows alternate by index: 0, 2, 4 get light gray and 1, 3, 5 get white.
                if ((i % 2 == 0)) {
                    App.SelRassegna.capitoli[i].bgColor = Color.FromHex("eeeeee");
                }
                else
                {
                    App.SelRassegna.capitoli[i].bgColor = Color.White;
                }

            }

            // The cast assumes the main page is a NavigationPage and throws InvalidCastException
            // otherwise.
            if (App.bGray)
            {
                ((NavigationPage)(Application.Current.MainPage)).BarBackgroundColor = Color.FromHex("aaaaaa");
                ((NavigationPage)(Application.Current.MainPage)).BarTextColor = Color.White;
            }
            else
            {
                ((NavigationPage)(Application.Current.MainPage)).BarBackgroundColor = Color.FromHex("001ee3");
                ((NavigationPage)(Application.Current.MainPage)).BarTextColor = Color.White;
            }


            //Is dark mode enable by OS
            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                // In the OS dark theme the list background is set to white, to match the white and
                // light-gray row colors set above.
                listView.BackgroundColor = Color.White;


            }
        }

        protected override void OnAppearing()
        {

            base.OnAppearing();
            // Fetching again here reloads the counts whenever the page returns to view, for
            // example after leaving Rassegna.
            getCapitoli();

            listView.ItemsSource = App.SelRassegna.capitoli;

            //for cell color dinamic
            for (int i = 0; i < App.SelRassegna.capitoli.Count; i++)
            {
                App.SelRassegna.capitoli[i].FontSize = App.FontSize * Device.GetNamedSize(NamedSize.Default, typeof(Label));
                App.SelRassegna.capitoli[i].sNumero = "(" + App.SelRassegna.capitoli[i].numero.ToString() +")";
                if (App.SelRassegna.capitoli[i].numero == 0)
                {
                    App.SelRassegna.capitoli[i].frColor = Color.Gray;
                }
                else
                {
                    App.SelRassegna.capitoli[i].frColor = Color.Black;
                }

                if ((i % 2 == 0)) {
                    App.SelRassegna.capitoli[i].bgColor = Color.FromHex("eeeeee");
                }
                else
                {
                    App.SelRassegna.capitoli[i].bgColor = Color.White;
                }
            }

            if (App.bGray)
            {
                ((NavigationPage)(Application.Current.MainPage)).BarBackgroundColor = Color.FromHex("aaaaaa");
                ((NavigationPage)(Application.Current.MainPage)).BarTextColor = Color.White;
            }
            else
            {
                ((NavigationPage)(Application.Current.MainPage)).BarBackgroundColor = Color.FromHex("001ee3");
                ((NavigationPage)(Application.Current.MainPage)).BarTextColor = Color.White;
            }


        }

    /// <summary>
    /// Left-pads with spaces up to four characters for values below 1000: 7 gives "   7", 42 gives
    /// "  42", 1234 is left unchanged; a negative number takes the first branch, so -5 gives "
    /// -5".
    /// </summary>
    public string myFormat(int numero)
        {
            if (numero < 10)
            {
                return "   " + numero.ToString();
            }
            else if (numero < 100)
            {
                return "  " + numero.ToString();

            }
            else if (numero < 1000)
            {
                return " " + numero.ToString();

            }
            else
            {
                return numero.ToString();
            }
        }


        void SelectArgomento_Tapped(object sender, EventArgs e)
        {
            // The handler expects a Label sender and throws InvalidCastException for any other
            // type.
            var selectedLabel = (Label)sender;
            var value = selectedLabel.Text;


            string valore = "";
            dict.TryGetValue(value, out valore);

            App.selectedArgomento = valore;

            // Popping before pushing puts Rassegna in place of this page instead of on top of it;
            // neither call is awaited.
            Navigation.PopAsync();
            Navigation.PushAsync(new Rassegna());
        }

        public void getCapitoli()
        {

            Models.Impostazioni im = new Models.Impostazioni();
            im.Load();

			string user = "";
			string password = "";

            // Guest mode posts the guest credentials instead of the user's own.
            if (App.Ospite)
            {
                user = im.OUsername;
                password = im.OPassword;
            }
            else
            {
                user = im.Username;
                password = im.Password;
            }

			string monitoraggio = App.SelMonitoraggio;

			ICustomWebRequest request = DependencyService.Get<ICustomWebRequest>(DependencyFetchTarget.NewInstance);
            request.Create("https://www.newsmonitor.example/" + monitoraggio + "/mobile.php", "application/x-www-form-urlencoded", "POST", -1);
            // The credentials are URL-encoded for the form body; the issue id and action=capitoli
            // tell the server which list to return.
            string postData = "user_email=" + WebUtility.UrlEncode(user) + "&user_password=" + WebUtility.UrlEncode(password) + "&issue=" + App.SelRassegna.id.ToString() + "&action=capitoli";

            byte[] byteArray = Encoding.UTF8.GetBytes(postData);
            request.WriteToStream(byteArray, 0, byteArray.Length);

            string response;
            // A failed request is treated as an empty JSON array, so capitoli ends up as an empty
            // list and not null.
            if (!request.GetResponse(out response)) response = "[]";

            // The response is expected to be a JSON array of topics; without one no topic is listed.
            App.SelRassegna.capitoli = JsonConvert.DeserializeObject<List<clCapitolo>>(response);

        }


        void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again, and this check ends that second
            // call.
            if (this.listView.SelectedItem == null)
                return;

            clCapitolo oCap = (clCapitolo)e.SelectedItem;
            string cap = oCap.capitolo;

            this.listView.SelectedItem = null;

            App.selectedArgomento = cap;
            Navigation.PushAsync(new Rassegna());
        }


        void Accessibility_Activated(object sender, EventArgs e)
        {
            // Opened as a modal page, so closing it returns to this list unchanged.
            Navigation.PushModalAsync(new MyRassegna.Accessibility());
        }

    }


}
