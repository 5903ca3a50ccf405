/*
 * Shows one press review's articles in a list, reloaded each time the page appears, and lets the
 * user narrow the list by topic, source and search text, open an article, save favorites and share
 * checked articles. load fetches the review on a worker thread, seeds the tag selection and fills
 * the source picker from the local db, copies each article into a display item with font, color
 * and visibility settings, applies theme colors and may read the list aloud. The filter handlers
 * rebuild listView.ItemsSource from lRassegna.Items by combining App.selectedArgomento with the
 * fonte picker. Picker index 0 and the text "Seleziona Argomento" both mean no filter. Topic
 * changes arrive through a MessagingCenter "Hi" message from SelectArgomento, and selection state
 * is shared through static App fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MyRassegna.Helpers;
using Plugin.TextToSpeech;
using FFImageLoading;

namespace MyRassegna
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Rassegna : ContentPage
	{
        /// <summary>
        /// Holds every loaded article and is the BindingContext; filters are Where queries over its
        /// Items, so it always keeps the unfiltered set.
        /// </summary>
        myListRassegna lRassegna = new myListRassegna();

        /// <summary>
        /// Read from saved settings in the constructor; ColorGray is applied when App.bGray is set,
        /// and ColorText, ColorBack and ColorTitle when App.ContrastoE is set.
        /// </summary>
        Color ColorGray, ColorTitle, ColorText, ColorBack;

        /// <summary>
        /// Passed as a float to the speech call at the end of load.
        /// </summary>
        double Volume;

        public Rassegna()
		{
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            this.Title = App.SelRassegnaDate;

            // Each command passes its parameter on as the sender of the matching handler, so bound
            // controls in the list model can clear filters.
            lRassegna.clear = new Command((object s) => { resetta_Clicked(s, EventArgs.Empty); });
            lRassegna.clear_autore = new Command((object s) => { resetta_autore_Clicked(s, EventArgs.Empty); });
            lRassegna.clear_fonte = new Command((object s) => { resetta_fonte_Clicked(s, EventArgs.Empty); });
            // SelectArgomento sends "Hi" after a topic is picked, and Argomento_Selected then
            // reapplies the filters.
            MessagingCenter.Subscribe<SelectArgomento>(this, "Hi", Argomento_Selected);

            Models.Impostazioni appSetting = new Models.Impostazioni();
            appSetting.Load();

            ColorGray = Color.FromHex(appSetting.ColorGray); ColorTitle = Color.FromHex(appSetting.ColorTitle);
            ColorText = Color.FromHex(appSetting.ColorText); ColorBack = Color.FromHex(appSetting.ColorBack);

            Volume = appSetting.Volume;

            // In dark theme the list is forced white; load later replaces this with ColorBack in
            // contrast mode or white in normal mode, and leaves it in gray-only mode.
            if (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                listView.BackgroundColor = Color.White;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // load is async void, so it returns at its first await; BindingContext is set while
            // the review is still being fetched, and rows appear as load adds them to
            // lRassegna.Items.
            load();
            BindingContext = lRassegna;
        }

        private async void load()
        {
            loading.IsVisible = true; loading.IsRunning = true; txtloading.IsVisible = true;

            try
            {
                // A failure here is only reported; the steps below still run on whatever
                // App.myRassegna.rassegna already holds.
                await Task.Run(() => { App.myRassegna.getRassegna(); });
            }
            catch (Exception e)
            {
                await DisplayAlert("Errore0", e.Message, "Ok");
            }
            
            try
            {
                App.myRassegna.getTags();
                // The tag selection is seeded from the db only while empty, so topics already
                // chosen survive reloads; each stored tag becomes a TagItem with level 1.
                if (App.SelectedTags.Count == 0)
                {
                    List<string> tags = App.db.getTags(App.SelMonitoraggio, App.SelRassegna.id, App.SelRassegna.data);
                    App.SelectedTags = new List<Models.TagItem>();
                    foreach (string s in tags) { App.SelectedTags.Add(new Models.TagItem { tag = s, level = 1 }); }
                }
            }
            catch (Exception) { /* */ }

            // Stays null if the db read fails; the picker assignment further down has its own try.
            List<string> fonti = null;
            try
            {
                fonti = App.db.getFonte(App.SelMonitoraggio, App.SelRassegna.id, App.SelRassegna.data);
            }
            catch (Exception e)
            {
                await DisplayAlert("Errore1", e.Message, "Ok");
            }

            try
            {
                loading.IsVisible = false; loading.IsRunning = false; txtloading.IsVisible = false;

                // Cleared first because load runs on every appearance, and returning from
                // Dettaglio would otherwise append the articles a second time.
                lRassegna.Items.Clear();

                for (int i = 0; i < App.myRassegna.rassegna.Items.Count; i++)
                {              
                    // An item gets a placeholder image only when its image link is null, empty or
                    // whitespace.
                    bool placeholder = true;
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(App.myRassegna.rassegna.Items.ElementAt(i).linkImmagine))
                        { placeholder = false; }
                    }
                    catch (Exception e){ await DisplayAlert("Errore2", e.Message, "Ok"); }                       

                    // autore gets a " di " prefix unless null or empty, so "Rossi" becomes " di
                    // Rossi". publishingDate becomes display text while pdate keeps the DateTime
                    // for favorites and the detail page. FontSize scales the default label size,
                    // so App.FontSize 1.5 with a 14-point default gives 21. Visible and Visible1
                    // are always opposite, driven by App.bGray.
                    lRassegna.Items.Add(new myItemRassegna
                    {
                        id = App.myRassegna.rassegna.Items.ElementAt(i).id,
                        titolo = App.myRassegna.rassegna.Items.ElementAt(i).titolo,
                        link = App.myRassegna.rassegna.Items.ElementAt(i).link,
                        linkImmagine = App.myRassegna.rassegna.Items.ElementAt(i).linkImmagine,
                        autore = (App.myRassegna.rassegna.Items.ElementAt(i).autore == null || App.myRassegna.rassegna.Items.ElementAt(i).autore == "") ? App.myRassegna.rassegna.Items.ElementAt(i).autore : " di " + App.myRassegna.rassegna.Items.ElementAt(i).autore,
                        completo = App.myRassegna.rassegna.Items.ElementAt(i).completo,
                        publishingDate = App.myRassegna.rassegna.Items.ElementAt(i).publishingDate.ToString("dd/MM/yyyy"),
                        tag = App.myRassegna.rassegna.Items.ElementAt(i).tag,
                        tagId = App.myRassegna.rassegna.Items.ElementAt(i).tagId,
                        pdate = App.myRassegna.rassegna.Items.ElementAt(i).publishingDate,
                        tipoFonte = App.myRassegna.rassegna.Items.ElementAt(i).tipoFonte,
                        placeholder = placeholder,
                        FontSize = App.FontSize * Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                        Visible = !App.bGray,
                        Visible1 = App.bGray,
                        TextColor = App.ContrastoE ? ColorText : Color.Black,
                        BackColor = App.ContrastoE ? ColorBack : Color.White
                    });
                }

                // With no topic, the sentinel "Seleziona Argomento" is stored, which the filter
                // handlers read as no topic; the button keeps its XAML text in that case.
                if (App.selectedArgomento == "" || App.selectedArgomento == null) { App.selectedArgomento = "Seleziona Argomento"; }
                else { btnArgomento.Text = App.selectedArgomento; }

                try
                {
                    fonte.ItemsSource = fonti;
                    // Index 0 is the entry every filter handler reads as no source filter.
                    fonte.SelectedIndex = 0;
                }
                catch (Exception) { /* */ }

                // Two passes set colors. The first handles gray mode, or the fixed hex color when
                // neither mode is on. The second overrides the backgrounds with ColorBack in
                // contrast mode and repeats the fixed color in normal mode. It also recolors the
                // navigation bar, which requires MainPage to be a NavigationPage, since the cast
                // throws otherwise.
                if (App.bGray)
                {
                    Header.BackgroundColor = ColorGray;
                    Footer.BackgroundColor = ColorGray;
                    myGrid.BackgroundColor = ColorGray;
                    myGrid1.BackgroundColor = ColorGray;
                    btnArgomento.BackgroundColor = ColorGray;
                }
                else if (!App.ContrastoE)
                {
                    Header.BackgroundColor = Color.FromHex("001ee3");
                    Footer.BackgroundColor = Color.FromHex("001ee3");
                    myGrid.BackgroundColor = Color.FromHex("001ee3");
                    myGrid1.BackgroundColor = Color.FromHex("001ee3");
                    btnArgomento.BackgroundColor = Color.FromHex("001ee3");
                }

                if (App.ContrastoE)
                {
                    listView.BackgroundColor = ColorBack;
                    myGrid.BackgroundColor = ColorBack;
                    myGrid1.BackgroundColor = ColorBack;
                    Header.BackgroundColor = ColorBack;
                    Footer.BackgroundColor = ColorBack;

                    ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).BarBackgroundColor = ColorBack;
                    ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).BarTextColor = ColorTitle;
                }
                else if(!App.bGray)
                {
                    listView.BackgroundColor = Color.White;
                    myGrid.BackgroundColor = Color.FromHex("001ee3");
                    myGrid1.BackgroundColor = Color.FromHex("001ee3");
                    Header.BackgroundColor = Color.FromHex("001ee3");
                    Footer.BackgroundColor = Color.FromHex("001ee3");

                    ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).BarBackgroundColor = Color.FromHex("001ee3");
                    ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).BarTextColor = Color.White;
                }

                // bTTS is a one-shot flag cleared before speaking, so later appearances do not
                // read again. Each item adds title, author and date, each followed by a period, so
                // an item with an author reads "Titolo. di Rossi." and then its date.
                if (App.bTTS)
                {
                    App.bTTS = false;
                    string speakText = "";

                    foreach (myItemRassegna rassItem in lRassegna.Items)
                    {
                        speakText += rassItem.titolo + "." + rassItem.autore + "." + rassItem.publishingDate + ".";
                    }

                    await CrossTextToSpeech.Current.Speak(speakText, volume: (float) Volume);
                }

            }
            catch (Exception e) { await DisplayAlert("Errore4", e.Message, "Ok"); }
        }

        void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with a null item, which this
            // return ignores.
            if (e.SelectedItem == null) { return; } //don't do anything if we just de-selected the row
             
            // The index is taken in the unfiltered list, even while a filtered or searched view is
            // shown.
            App.SelIndexRassegna = lRassegna.Items.IndexOf((myItemRassegna) e.SelectedItem);

            listView.SelectedItem = null;

            myItemRassegna mi = (myItemRassegna)e.SelectedItem;

            // Rebuilds a model item for Dettaglio; autore still carries the " di " prefix added in
            // load, and pdate restores the DateTime.
            App.SelArticolo = new Models.ItemRassegna
            {
                id = mi.id,
                titolo = mi.titolo,
                autore = mi.autore,
                link = mi.link,
                linkImmagine = mi.linkImmagine,
                publishingDate = mi.pdate,
                tag = mi.tag,
                tagId = mi.tagId,
                completo = mi.completo,
                tipoFonte = mi.tipoFonte
            };

            Navigation.PushAsync(new Dettaglio());
        }

        void search_SearchButtonPressed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A search replaces ItemsSource with matches on titolo or completo and ignores the topic
        /// and source filters; an empty search restores the full list, not the previous filtered
        /// view.
        /// </summary>
        void search_TextChanged(object sender, TextChangedEventArgs e)
        {
            listView.BeginRefresh();
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                listView.ItemsSource = lRassegna.Items;
                testo_cerca.IsVisible = false;

                App.SearchText = "";
            }
            else
            {
                // Case-insensitive substring test; the query is lazy, so it is evaluated as the
                // list enumerates it.
                listView.ItemsSource = lRassegna.Items.Where(i => (i.titolo.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0) || (i.completo.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0));
                testo_cerca.Text = "Risultati ricerca: " + e.NewTextValue;
                testo_cerca.IsVisible = true;

                App.SearchText = e.NewTextValue;
            }
            listView.EndRefresh();
        }

        /// <summary>
        /// The context action's CommandParameter is the row's item, stored with all its display
        /// fields, including the prefixed author.
        /// </summary>
        void MenuItem_Clicked(Object sender, EventArgs e)
        {
            var menuItem = ((MenuItem)sender);
            var itemToAdd = (myItemRassegna)menuItem.CommandParameter;

            App.db.insertPreferiti(App.SelMonitoraggio, App.SelRassegna.id, itemToAdd.id, itemToAdd.titolo, itemToAdd.link, itemToAdd.linkImmagine, itemToAdd.completo, itemToAdd.autore, itemToAdd.tag, itemToAdd.tagId, itemToAdd.pdate, itemToAdd.tipoFonte);
        }

        void Preferiti_Activated(Object sender, EventArgs e)
        {
            Navigation.PushAsync(new Preferiti());
        }

        void Lista_Activated(Object sender, EventArgs e)
        {
            Navigation.PushAsync(new RassegnaList());
        }

        void argomento_SelectedIndexChanged(object sender, EventArgs e) { }

        /// <summary>
        /// Drops the topic filter and shows every item, then reapplies the source filter when a
        /// source other than index 0 is picked.
        /// </summary>
        void resetta_Clicked(object sender, EventArgs e)
        {
            listView.ItemsSource = lRassegna.Items;
            App.selectedArgomento = "Seleziona Argomento";
            btnArgomento.Text = App.selectedArgomento;

            if (fonte.SelectedIndex > 0) { listView.ItemsSource = lRassegna.Items.Where(i => ((i.tipoFonte.CompareTo(fonte.SelectedItem.ToString()) == 0))); }            
        }

        void resetta_autore_Clicked(object sender, EventArgs e) { }

        /// <summary>
        /// Moving the picker from another index to 0 raises fonte_SelectedIndexChanged, which
        /// resets the list. The topic filter applied afterward ignores case, unlike the CompareTo
        /// matches used elsewhere.
        /// </summary>
        void resetta_fonte_Clicked(object sender, EventArgs e)
        {
            fonte.SelectedIndex = 0;
            if (App.selectedArgomento != "" && App.selectedArgomento != "Seleziona Argomento")
            { listView.ItemsSource = lRassegna.Items.Where(i => (string.Compare(i.tag, App.selectedArgomento, StringComparison.CurrentCultureIgnoreCase) == 0)); }
        }

        void autore_SelectedIndexChanged(object sender, EventArgs e) { }

        /// <summary>
        /// Four cases: no source and no topic shows all, topic only filters by tag, source and
        /// topic filters by both, and source only filters by tipoFonte. When a source index is set
        /// but SelectedItem is null, ItemsSource is left unchanged.
        /// </summary>
        void fonte_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (fonte.SelectedIndex == 0)
            {
                listView.BeginRefresh();

                if (App.selectedArgomento != "" && App.selectedArgomento != "Seleziona Argomento") { listView.ItemsSource = lRassegna.Items.Where(i => (i.tag.CompareTo(App.selectedArgomento) == 0)); }
                else
                {
                    listView.ItemsSource = lRassegna.Items;
                }

                listView.EndRefresh();
            }
            else
            {
                listView.BeginRefresh();
                if (App.selectedArgomento != "" && App.selectedArgomento != "Seleziona Argomento")
                {
                    if (fonte.SelectedItem != null)
                        listView.ItemsSource = lRassegna.Items.Where(i => (i.tipoFonte.CompareTo(fonte.SelectedItem.ToString()) == 0) && (i.tag.CompareTo(App.selectedArgomento) == 0));
                }
                else if(fonte.SelectedItem != null)
                    listView.ItemsSource = lRassegna.Items.Where(i => (i.tipoFonte.CompareTo(fonte.SelectedItem.ToString()) == 0));

                listView.EndRefresh();
            }
        }

        async void BtnArgomento_Clicked(object sender, EventArgs e)
        {
            // The await completes once the modal page is shown; the chosen topic comes back later
            // through the "Hi" message.
            await Navigation.PushModalAsync(new SelectArgomento());
        }

        /// <summary>
        /// An empty or sentinel topic means the topic was cleared, so the list falls back to the
        /// source filter or to all items. Otherwise it filters by tag, combined with tipoFonte when
        /// a source index above 0 is selected.
        /// </summary>
        private void Argomento_Selected(SelectArgomento sender)
        {
            if (App.selectedArgomento == "" || App.selectedArgomento == "Seleziona Argomento")
            {
                listView.BeginRefresh();

                if (fonte.SelectedIndex != 0 && fonte.SelectedItem != null) listView.ItemsSource = lRassegna.Items.Where(i => (i.tipoFonte.CompareTo(fonte.SelectedItem.ToString()) == 0));
                else listView.ItemsSource = lRassegna.Items;

                listView.EndRefresh();
                btnArgomento.Text = App.selectedArgomento;
            }
            else
            {
                listView.BeginRefresh();
                if (fonte.SelectedIndex > 0)
                {
                    if (App.selectedArgomento != "" && App.selectedArgomento != "Seleziona Argomento") { listView.ItemsSource = lRassegna.Items.Where(i => (i.tag.CompareTo(App.selectedArgomento) == 0) && (i.tipoFonte.CompareTo(fonte.SelectedItem.ToString()) == 0)); }
                }
                else { if (App.selectedArgomento != "" && App.selectedArgomento != "Seleziona Argomento") { listView.ItemsSource = lRassegna.Items.Where(i => (i.tag.CompareTo(App.selectedArgomento) == 0)); } }
                listView.EndRefresh();
                if(App.selectedArgomento != "") btnArgomento.Text = App.selectedArgomento;
            }
        }

        /// <summary>
        /// Reads the currently shown ItemsSource, so only checked items that pass the current
        /// filter or search are shared; each adds "title: link" plus a blank line, and items
        /// without a link are skipped.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            string link = "";
            foreach (myItemRassegna mi in listView.ItemsSource)
            {
                if (mi.IsChecked && mi.link != null && mi.link != "")
                {
                    link = link + mi.titolo + ": " + mi.link + "\n\n";
                }
            }

            // The share itself is done by the platform's IShareService implementation; with
            // nothing checked, an alert asks the user to select at least one article.
            if (link.Length > 0) DependencyService.Get<IShareService>().SharePageLink(link, Content);
            else DisplayAlert("Avviso", "Selezionare almeno un articolo!", "Ok");
        }

        /// <summary>
        /// Opens the accessibility settings as a modal page over this list.
        /// </summary>
        private void Accessibility_Activated(Object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new Accessibility());
        }
    }
}
