/*
 * Drives the sign-in screen: the constructor restores saved credentials and accessibility
 * preferences, and OnAppearing restyles the controls and navigation bar each time the page shows.
 * Sign-in uses either the typed credentials or a fixed guest account; both run the blocking Login
 * call on a background thread behind a spinner, then navigate on success. The guest path also
 * selects the first monitoring entry, loads its reviews, picks the one with the latest date and
 * stores it in static App fields before opening the review page. OnAppearing reads App.bGray and
 * App.ContrastoE, which the constructor fills from stored settings.
 */
using System;
using System.Collections.Generic;
using MyRassegna.Models;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Plugin.FirebaseCloudMessaging;
using Plugin.TextToSpeech;
namespace MyRassegna
{
	public partial class MainPage : ContentPage
	{
		/// <summary>
		/// Parsed from saved settings on every OnAppearing; only the gray and high-contrast
		/// branches use them.
		/// </summary>
		Color ColorGray;
		Color ColorTitle;
		Color ColorText;
		Color ColorBack;
		public MainPage()
		{
			InitializeComponent();
			On<iOS>().SetUseSafeArea(true);
			Models.Impostazioni imp = new Models.Impostazioni();
			imp.Load();
			// Both fields are prefilled only when a username was saved; an empty username leaves
			// them untouched.
			if (imp.Username != "")
			{
				User.Text = imp.Username;
				Pass.Text = imp.Password;
			}
            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
				BackgroundColor = Color.White;
            }
			Models.Accessibility acc = new Models.Accessibility();
			acc.Load();
			// The stored scale is truncated to an int, then multiplied by each control's default
			// size in OnAppearing, e.g. a scale of 2 on a default size of 14 gives 28.
			App.FontSize = (int)acc.FontSize;
			App.bGray = acc.bGray;
			App.ContrastoE = acc.bContrastoE;
		}
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			Models.Impostazioni imp = new Models.Impostazioni();
			imp.Load();
			ColorGray = Color.FromHex(imp.ColorGray);
			ColorTitle = Color.FromHex(imp.ColorTitle);
			ColorText = Color.FromHex(imp.ColorText);
			ColorBack = Color.FromHex(imp.ColorBack);
			this.User.FontSize = App.FontSize * Device.GetNamedSize(NamedSize.Default, typeof(Entry));
			this.Entra.FontSize = App.FontSize * Device.GetNamedSize(NamedSize.Default, typeof(Label));
			this.Ospite.FontSize = App.FontSize * Device.GetNamedSize(NamedSize.Default, typeof(Label));
			this.Pass.FontSize = App.FontSize * Device.GetNamedSize(NamedSize.Default, typeof(Entry));
			// The two if/else pairs combine into one outcome: gray alone gives the gray look;
			// contrast, with or without gray, ends in the contrast look because the second block
			// overwrites the first; neither flag gives the default look, set by both blocks. Each
			// branch casts the app's root page to NavigationPage, so the root must be one.
			if (App.bGray)
			{
				this.Entra.BackgroundColor = ColorGray;
				this.Ospite.BackgroundColor = ColorGray;
				this.Logo.IsVisible = false;
				this.Logo1.IsVisible = true;
				this.Entra.TextColor = Color.FromHex("FFFFFF");
				this.Ospite.TextColor = Color.FromHex("FFFFFF");
				this.stk1.BackgroundColor = Color.FromHex("FFFFFF");
				this.stk2.BackgroundColor = Color.FromHex("FFFFFF");
				this.myGrid.BackgroundColor = Color.FromHex("FFFFFF");
				((NavigationPage)Application.Current.MainPage).BarBackgroundColor = ColorGray;
				((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;
			}
			else if (!App.ContrastoE)
			{
				this.Entra.BackgroundColor = Color.FromHex("001ee3");
				this.Ospite.BackgroundColor = Color.FromHex("001ee3");
				this.Logo.IsVisible = true;
				this.Logo1.IsVisible = false;
				this.Entra.TextColor = Color.FromHex("FFFFFF");
				this.Ospite.TextColor = Color.FromHex("FFFFFF");
				this.stk1.BackgroundColor = Color.FromHex("FFFFFF");
				this.stk2.BackgroundColor = Color.FromHex("FFFFFF");
				this.myGrid.BackgroundColor = Color.FromHex("FFFFFF");
				this.Logo.IsVisible = true;
				this.Logo1.IsVisible = false;
				((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("001ee3");
				((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;
			}
			if (App.ContrastoE)
			{
				User.TextColor = ColorText;
				User.BackgroundColor = Color.White;
				Pass.TextColor = ColorText;
				Pass.BackgroundColor = Color.White;
				Logo.BackgroundColor = Color.White;
				this.Entra.BackgroundColor = Color.FromHex("ffffff");
				this.Entra.TextColor = ColorText;
				this.Ospite.BackgroundColor = Color.FromHex("ffffff");
				this.Ospite.TextColor = ColorText;
				this.stk1.BackgroundColor = ColorBack;
				this.stk2.BackgroundColor = ColorBack;
				this.myGrid.BackgroundColor = ColorBack;
				this.Logo.IsVisible = true;
				this.Logo1.IsVisible = false;
				((NavigationPage)Application.Current.MainPage).BarBackgroundColor = ColorBack;
				((NavigationPage)Application.Current.MainPage).BarTextColor = ColorTitle;
			}
			else if (!App.bGray)
            {
				this.Entra.BackgroundColor = Color.FromHex("001ee3");
				this.Entra.TextColor = Color.FromHex("FFFFFF");
				this.Ospite.BackgroundColor = Color.FromHex("001ee3");
				this.Ospite.TextColor = Color.FromHex("FFFFFF");
				this.stk1.BackgroundColor = Color.FromHex("FFFFFF");
				this.stk2.BackgroundColor = Color.FromHex("FFFFFF");
				this.myGrid.BackgroundColor = Color.FromHex("FFFFFF");
				this.Logo.IsVisible = true;
				this.Logo1.IsVisible = false;
				((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("001ee3");
				((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;
			}
			// The flag is cleared before speaking, so the spoken announcement plays once and not
			// on every return to this page.
			if (App.bTTS)
			{
				App.bTTS = false;
				await CrossTextToSpeech.Current.Speak("MyRassegna. Entra. Entra come Ospite", null, volume: (float)imp.Volume);
			}
		}
		private async void Entra_Clicked(object sender, EventArgs e)
		{
			// Marks the session as a named user, as opposed to the guest path that sets it true.
			App.Ospite = false;
			string user = this.User.Text;
			string pass = this.Pass.Text;
			// A null or empty user or password stops here with an alert and no login attempt.
			if (user == null || pass == null || user == "" || pass == "")
			{
				await this.DisplayAlert("Errore", "Inserire Nome utente e password", "OK");
				return;
			}
			this.loading.IsVisible = true;
			this.loading.IsRunning = true;
			this.txtloading.IsVisible = true;
			// Login blocks, so it runs on the thread pool to keep the spinner animating; the
			// spinner is hidden before the result is checked.
			bool s = await Task.Run(() => {
				return App.myRassegna.Login(user, pass); // code to run on another thread.
			});
			this.loading.IsVisible = false;
			this.loading.IsRunning = false;
			this.txtloading.IsVisible = false;
			if (s)
			{
				await Navigation.PushAsync(new Monitoraggi());
			}
			else
			{
				await DisplayAlert("Errore", "Nome Utente o Password errati!", "Ok");
			}
		}
		private void Preferiti_Activated(object sender, EventArgs e)
		{
			Navigation.PushAsync(new Preferiti());
		}
		private void Preferiti_Clicked(object sender, EventArgs e)
		{
			Navigation.PushAsync(new Preferiti());
		}
		private async void Ospite_Clicked(object sender, EventArgs e)
		{
			App.Ospite = true;
			string user = "guest@press-review.example";
			string pass = "GUEST_PASSWORD";
			if (user == "" || pass == "")
			{
				await this.DisplayAlert("Errore", "Inserire Nome utente e password", "OK");
				return;
			}
			this.loading.IsVisible = true;
			this.loading.IsRunning = true;
			this.txtloading.IsVisible = true;
			bool s = await Task.Run(() => {
				return App.myRassegna.Login(user, pass); // code to run on another thread.
			});
			this.loading.IsVisible = false;
			this.loading.IsRunning = false;
			this.txtloading.IsVisible = false;
			if (s)
			{
				// The guest account's first monitoring entry becomes the current selection, in
				// both its lower and full forms.
				var mon = App.myRassegna.monitoraggi.Items.ElementAt(0);
				App.SelMonitoraggio = mon.lower;
				App.SelMonitoraggioFull = mon.full;
				this.loading.IsVisible = true;
				this.loading.IsRunning = true;
				this.txtloading.IsVisible = true;
				try
				{
					// If loading reviews fails, the alert is shown and execution continues with
					// whatever the rassegne list already holds.
					await Task.Run(() => {
						App.myRassegna.getRassegne();
					});
				} catch(Exception ex)
				{
					await this.DisplayAlert("Errore", ex.Message, "Ok");
				}
				this.loading.IsVisible = false;
				this.loading.IsRunning = false;
				this.txtloading.IsVisible = false;
				List<ItemRassegne> lRas = App.myRassegna.rassegne.Items;
				int index = 0;
				System.DateTime maxD = System.DateTime.MinValue;
				int iCont = 0;
				// Linear scan for the most recent review; the strict comparison keeps the first of
				// equal dates, e.g. dates ordered day 3, day 5, day 5 give index 1. An empty list
				// leaves index at 0.
				foreach (ItemRassegne r in lRas)
				{
					if (r.data > maxD)
					{
						index = iCont;
						maxD = r.data;
					}
					iCont++;
				}
				try
				{
					// Copies the chosen review into a new selection object; on an empty list
					// ElementAt throws and the catch shows its message instead of navigating.
					myItemRassegne r = new myItemRassegne();
					r.data = lRas.ElementAt(index).data;
					r.id =  lRas.ElementAt(index).id;
					// The display label embeds the date formatted as day/month/four-digit year.
					r.publishingDate = "Rassegna del "+ lRas.ElementAt(index).data.ToString("dd/MM/yyyy");
					App.SelRassegna = r;
					App.SelRassegnaDate = r.publishingDate;
					await Navigation.PushAsync(new Rassegna());
				} catch (Exception ex)
				{
					await DisplayAlert("Errore", ex.Message, "Ok");
				}
			} else
			{
				// Any failed guest login is reported as a connection problem, since the guest
				// credentials are fixed.
				await DisplayAlert("Errore", "Problemi di connessione, riprova!", "Ok");
			}
		}
		private void Impostazioni_Activated(object sender, EventArgs e)
		{
			Navigation.PushAsync(new Impostazioni());
		}
		private void Accessibility_Activated(object sender, EventArgs e)
		{
			// Accessibility settings open modally, while the other settings pages are pushed onto
			// the navigation stack.
			Navigation.PushModalAsync(new Accessibility());
		}
	}
}
