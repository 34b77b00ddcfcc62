/*
 * Code-behind for the profile page: the constructor wires the button handlers, and each appearance
 * re-reads the shared APPWorkSpace state to show or hide the change-password button and fill the
 * name and code labels. The handlers either push the change-password page or pop back.
 */
using System;
using static com.albedex.fendaria.Core.APPWorkSpace;
using com.albedex.fendaria.Core;
using Microsoft.Maui.Controls;

namespace com.albedex.fendaria.Pages
{
    public partial class PageProfileDayLunch : ContentPage
    {
        public PageProfileDayLunch()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since the named buttons exist only after it runs.
            this.AttachEvents();
        }

        private void AttachEvents()
        {
            btnBack.Clicked += BtnBack_Clicked;
            btnChangePassword.Clicked += BtnChangePassword_Clicked;
        }

        private void BtnChangePassword_Clicked(object sender, EventArgs e)
        {

            // The user's Code is sent in the Email field, with FromLogin set to false.
            Navigation.PushAsync(new PasswordOptionsDayLunch.DLChangePassword(
                new PasswordOptionsDayLunch.DLChangePasswordDataContext()
                {
                    Email = APPWorkSpace.UserConfig.Code,
                    FromLogin = false

                }));
        }

        private void BtnBack_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
        {
            this.OnDisappearing();
        }
        /// <summary>
        /// Reruns the OnAppearing refresh on navigation as well.
        /// </summary>
        protected override void OnNavigatedTo(NavigatedToEventArgs args)
        {
            this.OnAppearing();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Visibility is set both ways so it tracks the current CanResetPwd on every return.
            if (!APPWorkSpace.CanResetPwd)
            {
                btnChangePassword.IsVisible = false;
            }
            else
            {
                btnChangePassword.IsVisible = true;
            }

            lblName.Text = APPWorkSpace.UserConfig.FullName;
            lblCode.Text = APPWorkSpace.UserConfig.Code;
        }
    }
}
