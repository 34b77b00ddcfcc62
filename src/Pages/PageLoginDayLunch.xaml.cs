/*
 * Login page where the user picks a town from a downloaded list and signs in, or is signed in
 * automatically from stored credentials. OnAppearing reads the stored credentials. If there are
 * none, or the page is in change-place mode, it fetches the town list with HTTPGetLink. Otherwise
 * it takes the last stored credential and calls btnLogin_Clicked directly. Login sends an
 * HTTPGetConfigDayLunch request, and HttpConfig_OnComplete either resets the page and fetches the
 * list again, or saves the credential and opens the dashboard. The handlers share pLink, userLog,
 * isLogged and userid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace com.albedex.fendaria.Pages
{
    public partial class PageLoginDayLunch : ContentPage
    {
        /// <summary>
        /// Town list from the last HTTPGetLink call that returned a non-empty result; it stays null
        /// until then, and ECity_TextChanged copes with that.
        /// </summary>
        public List<Link> links;
        /// <summary>
        /// Town chosen in lstCities. It supplies the base URL for login when isLogged is false, for
        /// password reset, and the description saved with a new credential.
        /// </summary>
        public Link pLink;
        /// <summary>
        /// Stored credential used for automatic login; cleared after a rejected login.
        /// </summary>
        private UserCredential userLog;
        /// <summary>
        /// Set only when OnAppearing finds stored credentials outside change-place mode. It makes
        /// btnLogin_Clicked use the stored URL and fields instead of the typed ones, and is reset
        /// after a rejected login.
        /// </summary>
        private bool isLogged;
        /// <summary>
        /// In change-place mode the town picker is always shown, the current session is logged out
        /// before login, and Annulla pops the page.
        /// </summary>
        public bool isChangePlace;

        /// <summary>
        /// Key sent as the request's userID: the stored UserId when one exists, otherwise derived
        /// from the username and password entries.
        /// </summary>
        private string userid { get; set; }

        private TapGestureRecognizer resetPassword_tapped = new TapGestureRecognizer();

        public PageLoginDayLunch(bool isChangePlace)
        {
            InitializeComponent();
            AttachEvents();
            this.isChangePlace = isChangePlace;
            // Change-place mode opens the picker panels at once, without waiting for btnAccedi.
            if (isChangePlace)
            {
                panelCommon.IsVisible = true;
                panelComune.IsVisible = true;
                gridA.IsVisible = true;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            List<UserCredential> credentials = await App.Database.getUserConfig();
            // Change-place mode ignores stored credentials so a different town can be chosen.
            if (credentials.Count == 0 || isChangePlace)
            {
                panelCommon.IsVisible = true;
                HTTPGetLink getLink = new HTTPGetLink();
                getLink.OnComplete += HTTPGetLink_OnComplete;
                getLink.Execute();
            }
            else
            {
                isLogged = true;
                // With several stored rows, only the last one in the returned list is used.
                userLog = credentials.Last();
                // The handler never reads sender or args, so passing nulls is enough to start the
                // login.
                btnLogin_Clicked(null, null);
            }
        }

        private void AttachEvents()
        {
            btnAccedi.Clicked += btnAccedi_Clicked;
            eCity.TextChanged += ECity_TextChanged;
            lstCities.ItemSelected += lstCities_ItemSelected;
            btnCancel.Clicked += btnCancel_Clicked;
            btnAnnulla.Clicked += btnAnnulla_Clicked;
            btnLogin.Clicked += btnLogin_Clicked;
            showPwd.Clicked += ShowPwd_Clicked;
            hidePwd.Clicked += HidePwd_Clicked;
            lblResetPassword2.GestureRecognizers.Add(resetPassword_tapped);
            // One recognizer instance, so the tap handler is attached a single time.
            resetPassword_tapped.Tapped += resetPassword_tapped_Tapped;
        }

        private void resetPassword_tapped_Tapped(object sender, EventArgs e)
        {
            // The reset page is given the selected town's URL as the base URL before it opens.
            ServiceURL.BaseURL = pLink.Url;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ((App)Application.Current).OpenResetPassword();
            });
        }

        private void HidePwd_Clicked(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent("PageLoginDayLunch", "HidePwd_Clicked", UserEventType.user_action);
            showPwd.IsVisible = true;
            hidePwd.IsVisible = false;
            ePassword.IsPassword = true;
        }

        private void ShowPwd_Clicked(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent("PageLoginDayLunch", "ShowPwd_Clicked", UserEventType.user_action);
            showPwd.IsVisible = false;
            hidePwd.IsVisible = true;
            ePassword.IsPassword = false;
        }

        private void btnLogin_Clicked(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent("PageLoginDayLunch", "btnLogin_Clicked", UserEventType.user_action);
            if (isChangePlace)
            {
                // Ends the current session before logging into another town.
                APPWorkSpace.Logout();
            }

            HTTPGetConfigDayLunch getConfig = new HTTPGetConfigDayLunch();
            if (isLogged)
            {
                getConfig.BaseUrl = userLog.TownUrl;
                eUsername.Text = userLog.eUSername;
                ePassword.Text = userLog.ePassword;
            }
            else
            {
                getConfig.BaseUrl = pLink.Url;
            }

            // For automatic login the entries were just filled from userLog, so a derived key
            // comes from the stored username and password.
            if (userLog != null)
            {
                if (string.IsNullOrEmpty(userLog.UserId))
                {
                    userid = Utils.GetKeyFromUserPassword(eUsername.Text, ePassword.Text);
                }
                else
                {
                    userid = userLog.UserId;
                }
            }
            else
            {
                userid = Utils.GetKeyFromUserPassword(eUsername.Text, ePassword.Text);
            }

            getConfig.userID = userid;
            // Handlers are attached before Execute so that the completion and error events are
            // received.
            getConfig.OnComplete += HttpConfig_OnComplete;
            getConfig.OnError += HttpConfig_OnError;
            getConfig.Execute();
        }

        private async void HttpConfig_OnError(object sender, EventArgs e)
        {
            await DisplayAlert("", "Errore di comunicazione col server", "Ok");
        }

        private async void HttpConfig_OnComplete(object sender, EventArgs e)
        {
            // Plain cast by as; the request object supplies the URL and user ID stored below.
            HTTPGetConfigDayLunch getConfig = sender as HTTPGetConfigDayLunch;
            // Success is judged from APPWorkSpace.UserConfig, not from the sender; null is
            // reported as wrong credentials.
            if (APPWorkSpace.UserConfig == null)
            {
                await DisplayAlert("", "Le credenziali inserite sono sbagliate", "Ok");
                isLogged = false;
                panelCommon.IsVisible = true;
                panelComune.IsVisible = true;
                gridA.IsVisible = true;
                ePassword.Text = "";
                userLog = null;
                userid = null;
                // The town list is fetched again so that the user can pick a town and retry.
                HTTPGetLink getLink = new HTTPGetLink();
                getLink.OnComplete += HTTPGetLink_OnComplete;
                getLink.Execute();
            }
            else
            {
                if (isLogged)
                {
                    APPWorkSpace.UserConfig.Place = userLog.TownDescription;
                }
                else
                {
                    UserCredential userLogin = new UserCredential()
                    {
                        UserId = userid,
                        Name = APPWorkSpace.UserConfig.Name,
                        Surname = APPWorkSpace.UserConfig.Surname,
                        TownUrl = ServiceURL.BaseURL,
                        eUSername = eUsername.Text,
                        ePassword = ePassword.Text,
                        TownDescription = pLink.Descrizione
                    };
                    // Update first; when it reports 0 the credential is inserted. For example, the
                    // first login updates 0 and inserts, while a later login that updates 1 skips
                    // the insert.
                    if (await App.Database.updateUserConfigItem(userLogin) == 0)
                    {
                        await App.Database.insertUserConfigItem(userLogin);
                    }
                    APPWorkSpace.UserConfig.Place = pLink.Descrizione;
                }

                // The logged-in session takes the URL and user ID from the request that completed.
                APPWorkSpace.userLogged = new UserLogged()
                {
                    baseURL = getConfig.BaseUrl,
                    userID = getConfig.userID
                };
                // Opening the dashboard is posted to the main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ((App)Application.Current).OpenDashboard();
                });
            }
        }

        private void btnAnnulla_Clicked(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent("PageLoginDayLunch", "btnAnnulla_Clicked", UserEventType.user_action);
            if (isChangePlace)
            {
                // In change-place mode cancelling leaves the page instead of clearing the search.
                Navigation.PopAsync();
                return;
            }
            eCity.Text = "";
            panelComune.IsVisible = false;
            panelCommon.IsVisible = false;
        }

        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent("PageLoginDayLunch", "btnCancel_Clicked", UserEventType.user_action);
            eUsername.Text = "";
            ePassword.Text = "";
            panelLogin.IsVisible = false;
        }

        private void lstCities_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lstCities.SelectedItem != null)
            {
                pLink = (Link)lstCities.SelectedItem;
                // Picking the town already in use pops the page without logging in again.
                if (isChangePlace && pLink.Descrizione == APPWorkSpace.UserConfig.Place)
                {
                    Navigation.PopAsync();
                    return;
                }
                lblNomeComune.Text = pLink.Descrizione;
                btnCancel.IsVisible = true;
                panelLogin.IsVisible = true;
                // The selected town decides whether password reset is offered, both globally and
                // through the label's visibility.
                APPWorkSpace.CanResetPwd = pLink.ResetPassword;
                if (!pLink.ResetPassword)
                {
                    lblResetPassword2.IsVisible = false;
                }
                else
                {
                    lblResetPassword2.IsVisible = true;
                }
            }
            // Clearing the selection lets the same town be picked again. The ItemSelected event
            // this raises finds a null SelectedItem, so the block above is skipped.
            lstCities.SelectedItem = null;
        }

        private void ECity_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchText = eCity.Text;
            // An empty search hides the list and shows the no-cities label.
            if (string.IsNullOrEmpty(searchText))
            {
                lblNoCities.IsVisible = true;
                lstCities.ItemsSource = null;
                lstCities.IsVisible = false;
                return;
            }

            lblNoCities.IsVisible = false;
            if (links != null)
            {
                // Case-insensitive substring match; for example, "rom" matches "Roma" because both
                // sides are lowercased.
                IEnumerable<Link> filtered = links.Where(c => c.Descrizione.ToLower().Contains(searchText.ToLower()));
                lstCities.ItemsSource = filtered;
            }
            else
            {
                lstCities.ItemsSource = null;
            }
            lstCities.IsVisible = true;
        }

        private void HTTPGetLink_OnComplete(object sender, EventArgs e)
        {
            HTTPGetLink getLink = (HTTPGetLink)sender;
            // An empty result keeps any earlier list and shows a red "no town found" message.
            if (getLink.Result.Count == 0)
            {
                lstCities.IsVisible = false;
                lblNoCities.Text = "Non è stato trovato alcun comune.";
                lblNoCities.TextColor = Colors.Red;
                lblNoCities.IsVisible = true;
                return;
            }
            links = getLink.Result;
        }

        private void btnAccedi_Clicked(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent("PageLoginDayLunch", "btnAccedi_Clicked", UserEventType.user_action);
            // Shows the town picker; the login panel stays hidden until a town is selected.
            panelCommon.IsVisible = true;
            panelComune.IsVisible = true;
        }
    }
}
