/*
 * A side menu page that lists entries chosen from the loaded user configuration and opens the
 * matching page when one is tapped. The constructor wires the list events and subscribes to the
 * config-loaded event. Appearing, or the config arriving, refreshes the name label and rebuilds
 * the entry list from the static APPWorkSpace state. That state is the Login mode and the
 * UserConfig role, balance and badge flags. A tap logs an event, then switches on the entry's
 * Name: most entries push a new page and close the menu, while the scanner and logout entries
 * first ask for camera permission or a confirmation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Models;
using com.albedex.fendaria.Services;
using com.albedex.fendaria.Logs.Entities;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace com.albedex.fendaria.Pages
{
    public partial class PageMenu : ContentPage
    {
        #region attributi e proprietà

        /// <summary>
        /// One collection is reused for every rebuild: RefreshFunctions clears it, refills it and
        /// assigns it as the list source.
        /// </summary>
        private ObservableCollection<HomeMenuItem> pItems = new ObservableCollection<HomeMenuItem>();

        #endregion

        #region Create instance

        public PageMenu()
        {
            InitializeComponent();

            // This first subscription is later removed and re-added by OnAppearing, so the config
            // handler stays attached once.
            AttachEvents();

            this.IconImageSource = "left_menu.png";
        }

        private void AttachEvents()
        {
            APPWorkSpace.OnConfigLoaded += APPWorkSpace_OnConfigLoaded;
            lstMenu.ItemTapped += lstMenu_ItemTapped;
            lstMenu.ItemSelected += lstMenu_ItemSelected;
        }

        /// <summary>
        /// Clearing the selection raises ItemSelected again with a null selection, and the null
        /// check stops that from looping.
        /// </summary>
        private void lstMenu_ItemSelected(object? sender, SelectedItemChangedEventArgs e)
        {
            if (lstMenu.SelectedItem != null)
            {
                lstMenu.SelectedItem = null;
            }
        }

        private void lstMenu_ItemTapped(object? sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                HomeMenuItem item = (HomeMenuItem)e.Item;
                // The event name carries the entry key, e.g. "lstMenu_ItemTapped_LOGOUT".
                HonestlyticsManager.RegisterEvent("PageMenu", $"lstMenu_ItemTapped_{item.Name}", UserEventType.user_action);
                // Keys match those given in RefreshFunctions; a name with no case does nothing.
                // Each navigation case pushes a fresh page and sets MenuIsPresented to false to
                // close the menu.
                switch (item.Name)
                {
                    case "OPEN_MERCHANT_PROFILE":
                        App.NavigationPage.Navigation.PushAsync(new PageProfileMerchant());
                        App.MenuIsPresented = false;
                        break;
                    case "PROFILO":
                        App.NavigationPage.Navigation.PushAsync(new PageProfileDayLunch());
                        App.MenuIsPresented = false;
                        break;
                    case "CALENDAR":
                        App.NavigationPage.Navigation.PushAsync(new PageCalendar());
                        App.MenuIsPresented = false;
                        break;
                    case "VIRTUAL_BADGE_SCANNER":
                        // The returned task is not awaited, so the tap handler returns before the
                        // permission check ends; closing the menu happens inside StartQRCodeReader
                        // only when permission is granted.
                        StartQRCodeReader();
						break;

                    case "VIRTUAL_BADGE_SHOW":
                        App.NavigationPage.Navigation.PushAsync(new PageMyQRCode());
                        App.MenuIsPresented = false;
                        break;

                    case "SUPPLY_POINTS":
                        App.NavigationPage.Navigation.PushAsync(new PageSupplyPoints());
                        App.MenuIsPresented = false;
                        break;

                    case "SUPPLY_POINTS_ORDERS":
                        App.NavigationPage.Navigation.PushAsync(new PageSupplyPointOrders2());
                        App.MenuIsPresented = false;
                        break;

                    case "ORDERS":
                        App.NavigationPage.Navigation.PushAsync(new PageOrders());
                        App.MenuIsPresented = false;
                        break;

                    case "CAMBIA_SEDE":
                        App.NavigationPage.Navigation.PushAsync(new PageLoginDayLunch(true));
                        App.MenuIsPresented = false;
                        break;

                    case "BADGE":
						App.NavigationPage.Navigation.PushAsync(new PageMyQRCodeDayLunch());
						App.MenuIsPresented = false;
						break;

					case "LOGOUT":
                        // The menu stays open here; PerformLogout asks for confirmation first.
                        PerformLogout();
                        break;
                }


            }
        }

		/// <summary>
		/// Checks the camera permission, navigates straight away when it is granted, stops silently
		/// on iOS when it is denied, and otherwise requests it and navigates only if the answer is
		/// Granted.
		/// </summary>
		async Task StartQRCodeReader()
		{
			PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.Camera>();

			// Se il permesso è già concesso, naviga subito
			if (status == PermissionStatus.Granted)
			{
				// Navigation and closing the menu are posted to the main thread.
				MainThread.BeginInvokeOnMainThread(() =>
				{
					App.NavigationPage.Navigation.PushAsync(new PageQRCodeReader());
					App.MenuIsPresented = false;
				});
				return;
			}

			// On iOS a denied permission returns without prompting again; on other platforms, and
			// for any status other than Granted or Denied on iOS, the request below runs.
			if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
			{
				return;
			}

			// Se arriviamo qui, lo stato è Denied o Unknown. 
			// Tentiamo la richiesta del permesso
			status = await Permissions.RequestAsync<Permissions.Camera>();

			// Piccolo delay per assicurarsi che il sistema operativo abbia finito l'interazione
			await Task.Delay(300);

			if (status == PermissionStatus.Granted)
			{
				MainThread.BeginInvokeOnMainThread(() =>
				{
					App.NavigationPage.Navigation.PushAsync(new PageQRCodeReader());
					App.MenuIsPresented = false;
				});
			}

		}

		private async void PerformLogout()
        {
            // DisplayAlert returns true only when "ESCI" is pressed; "ANNULLA" leaves the session
            // untouched.
            if (await this.DisplayAlert("Logout", "Vuoi davvero uscire?", "ESCI", "ANNULLA"))
            {
                // The cast assumes the running application is App.
                App app = (App)Application.Current;
                app.Logout();
            }
        }

		/// <summary>
		/// Navigation events are forwarded to the appearing and disappearing hooks, so subscription
		/// and refresh follow both kinds of notification.
		/// </summary>
		protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
		{
			OnDisappearing();
		}
		protected override void OnNavigatedTo(NavigatedToEventArgs args)
		{
			OnAppearing();
		}
		protected override void OnAppearing()
        {
            // Removing before adding keeps at most one subscription, even when OnAppearing runs
            // more than once or after the constructor's subscription.
            APPWorkSpace.OnConfigLoaded -= APPWorkSpace_OnConfigLoaded;
            APPWorkSpace.OnConfigLoaded += APPWorkSpace_OnConfigLoaded;

            UpdateUI();

            RefreshFunctions();
        }

        /// <summary>
        /// The configuration can load after the page is shown; this rebuilds the label and the
        /// entries then.
        /// </summary>
        private void APPWorkSpace_OnConfigLoaded(object? sender, EventArgs e)
        {
            UpdateUI();

            RefreshFunctions();
        }

        protected override void OnDisappearing()
        {
            // The page stops listening while hidden and resubscribes when it appears again.
            APPWorkSpace.OnConfigLoaded -= APPWorkSpace_OnConfigLoaded;
        }

        private void UpdateUI()
        {
            // The label write is posted to the main thread, so it runs after this method returns.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (APPWorkSpace.UserConfig != null)
                {
                    lblFullName.Text = APPWorkSpace.UserConfig.FullName;
                    if (APPWorkSpace.UserConfig.VirtualBadge.Active)
                    {
                    }
                }
            });
        }

        private void RefreshFunctions()
        {
            // With no configuration, the list keeps whatever entries it already had.
            if (APPWorkSpace.UserConfig == null) return;

            pItems.Clear();

            // EASY_LUNCH builds the entries from the role name; any other login builds them from
            // the configuration's balance and badge flags.
            if (APPWorkSpace.Login == "EASY_LUNCH")
            {
                // Only this role is compared case-insensitively, so "ENTE_DIRIGENTE" matches;
                // every other role must match exactly.
                string roleDirigente = "Ente_Dirigente";

				lblFullName.Text = APPWorkSpace.UserConfig.Profile.Name + " " + APPWorkSpace.UserConfig.Profile.Surname;

				// Merchant roles get the profile, scanner and consumption-archive entries, while
				// employee and entity roles get the badge, meals and where-to-eat entries. For
				// example, RoleName "Esercente" yields OPEN_MERCHANT_PROFILE,
				// VIRTUAL_BADGE_SCANNER, SUPPLY_POINTS_ORDERS and LOGOUT.
				if (APPWorkSpace.UserConfig.RoleName == "Esercente" || APPWorkSpace.UserConfig.RoleName == "Esercente_PuntoVendita")
                    pItems.Add(HomeMenuItem.Create("OPEN_MERCHANT_PROFILE", "Profilo", "profile.png"));

                if (APPWorkSpace.UserConfig.RoleName == "Esercente" || APPWorkSpace.UserConfig.RoleName == "Esercente_PuntoVendita")
                    pItems.Add(HomeMenuItem.Create("VIRTUAL_BADGE_SCANNER", "Scan Virtual Badge", "scan.png"));

                if (APPWorkSpace.UserConfig.RoleName == "Dipendente" || 
                    APPWorkSpace.UserConfig.RoleName == "Ente_Azienda" || 
                    APPWorkSpace.UserConfig.RoleName == "Ente_Divisione" || 
                    APPWorkSpace.UserConfig.RoleName == "Ente_Fruitore" || 
                    APPWorkSpace.UserConfig.RoleName == "Ente_Gestore" || 
                    APPWorkSpace.UserConfig.RoleName == "Administrator" ||
                    APPWorkSpace.UserConfig.RoleName.ToLower() == roleDirigente.ToLower())
                    pItems.Add(HomeMenuItem.Create("VIRTUAL_BADGE_SHOW", "Virtual Badge", "qrcode1.png"));

                if (APPWorkSpace.UserConfig.RoleName == "Dipendente" ||
                    APPWorkSpace.UserConfig.RoleName == "Ente_Azienda" ||
                    APPWorkSpace.UserConfig.RoleName == "Ente_Divisione" ||
                    APPWorkSpace.UserConfig.RoleName == "Ente_Fruitore" ||
                    APPWorkSpace.UserConfig.RoleName == "Ente_Gestore" ||
                    APPWorkSpace.UserConfig.RoleName == "Administrator" ||
                    APPWorkSpace.UserConfig.RoleName.ToLower() == roleDirigente.ToLower())
                    pItems.Add(HomeMenuItem.Create("ORDERS", "Pasti consumati", "orders1.png"));

                if (APPWorkSpace.UserConfig.RoleName == "Esercente" || APPWorkSpace.UserConfig.RoleName == "Esercente_PuntoVendita")
                    pItems.Add(HomeMenuItem.Create("SUPPLY_POINTS_ORDERS", "Archivio consumi", "orders1.png"));

                if (APPWorkSpace.UserConfig.RoleName == "Dipendente" ||
                    APPWorkSpace.UserConfig.RoleName == "Ente_Azienda" ||
                    APPWorkSpace.UserConfig.RoleName == "Ente_Divisione" ||
                    APPWorkSpace.UserConfig.RoleName == "Ente_Fruitore" ||
                    APPWorkSpace.UserConfig.RoleName == "Ente_Gestore" ||
                    APPWorkSpace.UserConfig.RoleName == "Administrator" ||
                    APPWorkSpace.UserConfig.RoleName.ToLower() == roleDirigente.ToLower())
                    pItems.Add(HomeMenuItem.Create("SUPPLY_POINTS", "Dove mangiare", "restaurant1.png"));

                // LOGOUT is added last in both branches, so a role matching neither group sees
                // only that entry.
                pItems.Add(HomeMenuItem.Create("LOGOUT", "Esci", "exit1.png"));
            }
            else
            {
                lblFullName.Text = APPWorkSpace.UserConfig.FullName;
                lblCompany.IsVisible = true;
                lblCompany.Text = APPWorkSpace.UserConfig.Place;

				pItems.Add(HomeMenuItem.Create("PROFILO", "Profilo", "profile.png"));

                if (APPWorkSpace.UserConfig.Balance.Active)
                {
                    Balance.IsVisible = true;
                    // The balance is shown with two decimals, e.g. 12.5 becomes "12.50", using the
                    // current culture's separator.
                    lblBalance.Text = APPWorkSpace.UserConfig.Balance.Balance.ToString("0.00");
                }

                if (APPWorkSpace.UserConfig.VirtualBadge.Active)
                {
                    // The badge entry appears only when the configuration's virtual badge is
                    // active.
                    pItems.Add(HomeMenuItem.Create("BADGE", "Badge", "qrcode1.png"));
                }

                pItems.Add(HomeMenuItem.Create("LOGOUT", "Esci", "exit1.png"));
            }

            // The source is reassigned after refilling, so the list shows the rebuilt entries.
            lstMenu.ItemsSource = pItems;
        }

        #endregion
    }
}
