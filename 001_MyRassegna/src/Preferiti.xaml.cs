/*
 * Shows the saved favourite articles. Loading runs the fetch on a background task, then copies
 * each favourite into a separate list that becomes the page's binding context. Tapping a row
 * stores that article in App.SelArticolo and opens the detail page. The search box filters the
 * rows by title or full text. Deleting, from a context menu or a confirmed button, removes the
 * record by id and date, then pops the current page and pushes a fresh one so the list reloads.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace MyRassegna
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Preferiti : ContentPage
    {

        /// <summary>
        /// Backing list for the page; the search handler falls back to its Items when the query is
        /// blank.
        /// </summary>
        myListRassegna lPreferiti;
        public Preferiti()
        {
            InitializeComponent();

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);


            lPreferiti = new myListRassegna();
            // load is async void, so the constructor returns before the items are filled; the
            // binding context is only set once the copy finishes.
            load();


            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                listView.BackgroundColor = Color.White;
            }
        }

        async void load()
        {
            await Task.Run(() =>
            {
                App.myRassegna.getPreferiti();
            });


            // Cleared first so the list holds only the favourites just fetched, not leftovers from
            // an earlier load.
            lPreferiti.Items.Clear();
            for (int i = 0; i < App.myRassegna.preferiti.Items.Count; i++)
            {
                // publishingDate is stored as display text in dd/MM/yyyy form, so day, month and
                // year come out as two, two and four digits; pdate keeps the real DateTime, which
                // deletion and the detail page need.
                lPreferiti.Items.Add(new myItemRassegna()
                {
                    id = App.myRassegna.preferiti.Items.ElementAt(i).id,
                    titolo = App.myRassegna.preferiti.Items.ElementAt(i).titolo,
                    link = App.myRassegna.preferiti.Items.ElementAt(i).link,
                    linkImmagine = App.myRassegna.preferiti.Items.ElementAt(i).linkImmagine,
                    autore = App.myRassegna.preferiti.Items.ElementAt(i).autore,

                    completo = App.myRassegna.preferiti.Items.ElementAt(i).completo,
                    publishingDate = App.myRassegna.preferiti.Items.ElementAt(i).publishingDate.ToString("dd/MM/yyyy"),
                    tag = App.myRassegna.preferiti.Items.ElementAt(i).tag,
                    pdate = App.myRassegna.preferiti.Items.ElementAt(i).publishingDate,
                    tipoFonte = App.myRassegna.preferiti.Items.ElementAt(i).tipoFonte
                });

            }


            this.BindingContext = lPreferiti;

        }


        void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return; // don't do anything if we just de-selected the row.


            myItemRassegna itemSelezionato = (myItemRassegna)e.SelectedItem;
            // Setting SelectedItem to null raises ItemSelected again with a null item, which the
            // check above ignores; it also lets the same row be tapped again.
            listView.SelectedItem = null; // de-select the row



            // pdate is used here, so the article keeps its original DateTime rather than the
            // formatted string.
            App.SelArticolo = new Models.ItemRassegna()
            {
                id = itemSelezionato.id,
                titolo = itemSelezionato.titolo,
                autore = itemSelezionato.autore,
                link = itemSelezionato.link,
                linkImmagine = itemSelezionato.linkImmagine,
                publishingDate = itemSelezionato.pdate,
                tag = itemSelezionato.tag,
                completo = itemSelezionato.completo,
                tipoFonte = itemSelezionato.tipoFonte



            };

            Navigation.PushAsync(new Dettaglio());

        }



        void search_SearchButtonPressed(object sender, EventArgs e)
        {
        }

        void search_TextChanged(object sender, TextChangedEventArgs e)
        {

            listView.BeginRefresh();
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                listView.ItemsSource = lPreferiti.Items;
            }
            else
            {
                // Case-insensitive substring match on titolo or completo, so "roma" matches a
                // title containing "Roma". The Where query is lazy and is evaluated when the list
                // view enumerates it.
                listView.ItemsSource = lPreferiti.Items.Where(i => i.titolo.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0 || i.completo.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            listView.EndRefresh();



        }





        void MenuItem_Clicked(object sender, System.EventArgs e)
        {

            myItemRassegna item = (myItemRassegna)((MenuItem)sender).CommandParameter;
            App.db.deletePreferiti(item.id, item.pdate);
            // Rather than removing the row from lPreferiti, the page is replaced so the new
            // instance reloads from the store.
            Navigation.PopAsync();
            Navigation.PushAsync(new Preferiti());
        }


        async void Button_Clicked(object sender, System.EventArgs e)
        {
            if (await DisplayAlert("Avviso", "Vuoi eliminare l'articolo da preferiti ?", "Si", "No") == true)
            {

                // The button's BindingContext is the row's item, which identifies the favourite to
                // delete.
                myItemRassegna item = (sender as Button).BindingContext as myItemRassegna;
                App.db.deletePreferiti(item.id, item.pdate);
                Navigation.PopAsync();
                Navigation.PushAsync(new Preferiti());
            }



        }
    }
}
