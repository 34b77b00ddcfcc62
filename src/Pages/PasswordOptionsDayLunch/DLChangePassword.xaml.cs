/*
 * Runs a password change screen that works in two modes: after login, where the user must give the
 * current password, or from a login flow, where a reset code is used instead. The constructor
 * stores the passed data context, wires every button and then picks which fields to show from its
 * FromLogin and ForceChangePassword flags. A button tap builds an HTTPDLChangePassword request
 * from the entries, and its completion handler either returns to login or rewrites the stored user
 * credential with a key derived from the new password. The hardware back button is disabled, so
 * leaving goes through btnBack.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP.DayLunch;

namespace com.albedex.fendaria.Pages.PasswordOptionsDayLunch
{
    public partial class DLChangePassword : ContentPage
    {
        DLChangePasswordDataContext pItem;
        public DLChangePassword(DLChangePasswordDataContext item)
        {
            // Controls must exist before handlers are attached and defaults are set, so this call
            // has to come first.
            InitializeComponent();
            pItem = item;
            AttachEvents();
            SetDefaults();
        }
        void SetDefaults()
        {
            lblName.Text = pItem.Email;
            // In reset-code mode only the code field is shown, and the early return leaves the
            // current-password field and title as they are.
            if (pItem.FromLogin)
            {
                stackCodice.IsVisible = true;
                return;
            }

            if (pItem.ForceChangePassword)
            {
                lblTitle.Text = "Cambio password obbligatorio";

            }
            stackPasswordAttuale.IsVisible = true;
        }

        void AttachEvents()
        {
            AshowPwd.Clicked += AshowPwd_Clicked;
            AhidePwd.Clicked += AhidePwd_Clicked;
            showPwd.Clicked += showPwd_Clicked;
            hidePwd.Clicked += hidePwd_Clicked;
            cshowPwd.Clicked += cshowPwd_Clicked;
            chidePwd.Clicked += chidePwd_Clicked;
            btnChangePassword.Clicked += btnChangePassword_Clicked;

            btnBack.Clicked += btnBack_Clicked;
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            if (pItem.ForceChangePassword)
            {
                // ContinueWith runs off the UI thread, so Logout is sent back to the main thread.
                DisplayAlert("Attenzione", "Sei sicuro di voler uscire?", "Si", "No").ContinueWith(task =>
                {
                    if (task.Result)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            ((App)Application.Current).Logout();
                        });
                    }
                });
                return;
            }
            
            Navigation.PopAsync();
        }

        private void btnChangePassword_Clicked(object sender, EventArgs e)
        {
            HTTPDLChangePassword request = new HTTPDLChangePassword();
            request.Email = pItem.Email;
            // The request carries either the reset code or the old password, never both, matching
            // the fields SetDefaults made visible.
            if (pItem.FromLogin)
                request.resetCode = eCode.Text;
            else
                request.oldPassword = eAPassword.Text;

            request.newPassword = ePassword.Text;
            request.confirmNewPassword = eCPassword.Text;
            request.OnComplete += request_changePassword_OnComplete;
            request.OnError += request_changePassword_OnError;
            request.Execute();
        }
        private async void request_changePassword_OnError(object sender, EventArgs e)
        {
            await DisplayAlert("Errore", "Errore, riprovare", "Ok");
        }

        private async void request_changePassword_OnComplete(object sender, EventArgs e)
        {
            HTTPDLChangePassword response = sender as HTTPDLChangePassword;
            // Any server message is shown before the result code is checked, so it appears whether
            // or not the change succeeded.
            if (!string.IsNullOrEmpty(response.MessageToShow))
            {
                await DisplayAlert("Attenzione", response.MessageToShow, "Ok");
            }

            // Only a code of "1" is acted on, and any other code leaves the user on the page.
            if (response.Code == "1")
            {
                if (pItem.FromLogin == true)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        ((App)Application.Current).OpenLogin();
                    });
                }
                else
                {

                    APPWorkSpace.ForceChangePassword = false;
                    List<UserCredential> userconfig = await App.Database.getUserConfig();
                    // The town description of the last stored credential is kept across the
                    // delete, so with three rows the one at index 2 is used, and an empty or null
                    // list gives "".
                    string townDescription = "";
                    if (userconfig != null && userconfig.Count > 0)
                    {
                        townDescription = userconfig[userconfig.Count - 1].TownDescription;
                    }
                    await App.Database.DeleteAllItems<UserCredential>();

                    // The stored key depends on the new password, so the old credential rows are
                    // dropped and rebuilt rather than kept.
                    string key = Utils.GetKeyFromUserPassword(pItem.Email, ePassword.Text);
                    APPWorkSpace.userLogged.userID = key;
                    UserCredential userLogin = new()
                    {
                        UserId = key,
                        Name = APPWorkSpace.UserConfig.Name,
                        Surname = APPWorkSpace.UserConfig.Surname,
                        TownUrl = ServiceURL.BaseURL,
                        eUSername = pItem.Email,
                        ePassword = ePassword.Text,
                        TownDescription = townDescription
                    };
                    int retValue = await App.Database.updateUserConfigItem(userLogin);
                    // A result of 0 means the update changed no row, which is the normal case
                    // after the delete, so the credential is inserted instead.
                    if (retValue == 0)
                    {
                        await App.Database.insertUserConfigItem(userLogin);
                    }
                    Navigation.PopAsync();
                }
            }
        }

        /// <summary>
        /// Each show and hide pair keeps just one button visible, and it switches masking on its
        /// own entry.
        /// </summary>
        private void hidePwd_Clicked(object sender, EventArgs e)
        {
            showPwd.IsVisible = true;
            hidePwd.IsVisible = false;
            ePassword.IsPassword = true;
        }

        private void showPwd_Clicked(object sender, EventArgs e)
        {
            showPwd.IsVisible = false;
            hidePwd.IsVisible = true;
            ePassword.IsPassword = false;
        }

        private void AhidePwd_Clicked(object sender, EventArgs e)
        {
            AshowPwd.IsVisible = true;
            AhidePwd.IsVisible = false;
            eAPassword.IsPassword = true;
        }

        private void AshowPwd_Clicked(object sender, EventArgs e)
        {
            AshowPwd.IsVisible = false;
            AhidePwd.IsVisible = true;
            eAPassword.IsPassword = false;
        }
        private void chidePwd_Clicked(object sender, EventArgs e)
        {
            cshowPwd.IsVisible = true;
            chidePwd.IsVisible = false;
            eCPassword.IsPassword = true;
        }

        private void cshowPwd_Clicked(object sender, EventArgs e)
        {
            cshowPwd.IsVisible = false;
            chidePwd.IsVisible = true;
            eCPassword.IsPassword = false;
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so only btnBack can leave the page,
        /// including its confirmation when a change is forced.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
