/*
 * Loads items on a background thread through App.myRassegna.getRassegna(), copies each one into a
 * display-ready myItemRassegna, and binds the page to the resulting list. Selecting a row stores
 * its index and an ItemRassegna copy in static App fields, then opens Dettaglio, which can read
 * them from there. The file also declares list-holder classes for myItemRassegne and a comparer
 * that orders them by data, newest first.
 */
using System;

using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using System.Linq;
using System.Threading.Tasks;
using MyRassegna.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace MyRassegna
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RassegnaList : ContentPage
    {
        /// <summary>
        /// Filled by load() and used as the page's BindingContext; the selection handler looks up
        /// indexes in this same list.
        /// </summary>
        myListRassegna lRassegna = new myListRassegna();
        
        public RassegnaList()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);


            this.Title = App.SelRassegnaDate;
            // load() is async void and not awaited, so the constructor returns before any items
            // are copied; BindingContext is assigned only when the copy loop finishes.
            load();
            
            if (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                listView.BackgroundColor = Color.White;
            }
        }
        private void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting listView.SelectedItem to null below raises this event again with a null
            // item, and this guard ends that second call.
            if (e.SelectedItem == null)
                return;

            // IndexOf returns -1 if the item is not in lRassegna.
            App.SelIndexRassegna = lRassegna.Items.IndexOf((myItemRassegna)e.SelectedItem);
            // Clearing the selection lets the same row be tapped again later.
            listView.SelectedItem = null;
            myItemRassegna item = (myItemRassegna)e.SelectedItem;

            // The date comes from pdate, the original DateTime, not from the formatted
            // publishingDate string.
            App.SelArticolo = new ItemRassegna()
            {
                id = item.id,
                titolo = item.titolo,
                autore = item.autore,
                link = item.link,
                linkImmagine = item.linkImmagine,
                publishingDate = item.pdate,
                tag = item.tag,
                completo = item.completo,
                tipoFonte = item.tipoFonte
            };
            Navigation.PushAsync(new Dettaglio());
        }
        async void load()
        {
            try
            {
                // An exception from getRassegna surfaces at this await and is shown as an alert,
                // but the copy loop below still runs on whatever data App.myRassegna holds.
                await Task.Run(() =>
                {
                    App.myRassegna.getRassegna();
                });
            }
            catch (Exception ex)
            {
                await DisplayAlert("Errore", ex.Message, "Ok");
            }
            try
            {
                for (int y = 0; y < App.myRassegna.rassegna.Items.Count; y++)
                {
                    lRassegna.Items.Add(new myItemRassegna()
                    {
                        id = App.myRassegna.rassegna.Items.ElementAt(y).id,
                        titolo = App.myRassegna.rassegna.Items.ElementAt(y).titolo,
                        link = App.myRassegna.rassegna.Items.ElementAt(y).link,
                        linkImmagine = App.myRassegna.rassegna.Items.ElementAt(y).linkImmagine,
                        autore = (App.myRassegna.rassegna.Items.ElementAt(y).autore != null && App.myRassegna.rassegna.Items.ElementAt(y).autore != "") ? " di " + App.myRassegna.rassegna.Items.ElementAt(y).autore : App.myRassegna.rassegna.Items.ElementAt(y).autore,
                        completo = (App.myRassegna.rassegna.Items.ElementAt(y).completo),
                        publishingDate = App.myRassegna.rassegna.Items.ElementAt(y).publishingDate.ToString("dd/MM/yyyy"),
                        tag = App.myRassegna.rassegna.Items.ElementAt(y).tag,
                        pdate = App.myRassegna.rassegna.Items.ElementAt(y).publishingDate,
                        tipoFonte = App.myRassegna.rassegna.Items.ElementAt(y).tipoFonte
                    });
                }
                // Assigned once, after every item is added, so the view binds to the complete
                // list.
                BindingContext = lRassegna;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Errore", ex.Message, "Ok");
            }

        }
    }

    public class myItemRassegne
    {
        public int id;
        public double FontSize { get; set; }
        public Color TextColor { get; set; }
        public string publishingDate { get; set; }
        public DateTime data { get; set; }
        public Color bgColor { get; set; }
        public List<clCapitolo> capitoli { get; set; }
    }

    public class MVD_Rassegne
    {
        public List<myItemRassegne> Items { get; set; }
        public Command search { get; set; }
        public Command clear { get; set; }

        public MVD_Rassegne()
        {
            Items = new List<myItemRassegne>();
        }
    }
    public class MyOrderingClass : IComparer<myItemRassegne>
    {
        public int Compare(myItemRassegne x, myItemRassegne y)
        {
            // The arguments are swapped, giving descending order: an item dated 10 March sorts
            // before one dated 2 March.
            return y.data.CompareTo(x.data);
        }
    }
}
