/*
 * Sends the typed e-mail through a forgot-password request object, whose completion and error
 * events drive what follows. On completion the page shows any server message, then opens the
 * change-password page only when the reply code is "1". Errors show a fixed alert, and the back
 * button reopens login on the main thread.
 */
using System;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

using com.albedex.fendaria.HTTP;
using Microsoft.Extensions.DependencyInjection;
using com.albedex.fendaria.HTTP.DayLunch;
namespace com.albedex.fendaria.Pages.PasswordOptionsDayLunch
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DLForgotPassword : ContentPage
	{
		public DLForgotPassword()
		{
			InitializeComponent();
			// Handlers are attached only after InitializeComponent, because the named controls
			// exist only from then on.
			AttachEvents();
		}
		private void AttachEvents()
		{
			btnBack.Clicked += btnBack_Clicked;

			btnForgotPassword.Clicked += btnForgotPassword_Clicked;
		}


		private async void btnForgotPassword_Clicked(object sender, EventArgs e)
		{
			// The text goes out unchecked, so it can be empty or null.
			var email = eUsername.Text;
			HTTPDLForgotPassword request_forgotpassword = new HTTPDLForgotPassword
			{
				Email = email,
			};
			// Both handlers are subscribed before Execute so that any outcome it raises reaches
			// this page.
			request_forgotpassword.OnComplete += request_forgotpassword_OnComplete;
			request_forgotpassword.OnError += request_forgotpassword_OnError;
			request_forgotpassword.Execute();

		}
		private async void request_forgotpassword_OnError(object sender, EventArgs e)
		{
			await DisplayAlert("Errore", "Errore, riprovare", "Ok");
		}
		private async void request_forgotpassword_OnComplete(object sender, EventArgs e)
		{
			// The sender is the same request object, now carrying the server's reply fields.
			HTTPDLForgotPassword response = sender as HTTPDLForgotPassword;
			if (!string.IsNullOrEmpty(response.MessageToShow))
			{
				// Awaiting the alert makes the change-password page open only after the user
				// dismisses the message.
				await DisplayAlert("Attenzione", response.MessageToShow, "Ok");
			}

			if (response.Code == "1")
			{
				Navigation.PushAsync(new DLChangePassword(new DLChangePasswordDataContext()
				{
					Email = response.Email,
					FromLogin = true
				}));
			}

		}
		private void btnBack_Clicked(object sender, EventArgs e)
		{
			// OpenLogin is marshalled to the main thread, which UI changes to the application
			// require.
			MainThread.BeginInvokeOnMainThread(() => {

				(Application.Current as App).OpenLogin();
			});
		}
	}
}
