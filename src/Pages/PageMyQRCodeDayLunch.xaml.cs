/*
 * Shows the user's virtual badge code as text and, each time the page appears, as a QR code when
 * the badge is active; the back button logs a user-action event before leaving the page.
 */
using static com.albedex.fendaria.Core.APPWorkSpace;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;
using Microsoft.Maui.Controls.Xaml;

namespace com.albedex.fendaria.Pages
{
	public partial class PageMyQRCodeDayLunch : ContentPage
	{
		public PageMyQRCodeDayLunch()
		{
			InitializeComponent();
			AttachEvents();

			// Set once at construction, so only the QR code reflects badge changes made later.
			lblQRCode_Number.Text = $"Badge n° {UserConfig.VirtualBadge.Code}";
		}

		private void AttachEvents()
		{
			btnBack.Clicked += BtnBack_Clicked;
		}

		private void BtnBack_Clicked(object? sender, EventArgs e)
		{
			HonestlyticsManager.RegisterEvent(nameof(PageMyQRCodeDayLunch),
				  nameof(BtnBack_Clicked),
					UserEventType.user_action);
			Navigation.PopAsync();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// For an inactive badge, the QR view keeps the markup's hidden state and placeholder
			// value.
			if (UserConfig.VirtualBadge.Active)
			{
				qrCode.Value = UserConfig.VirtualBadge.Code;
				qrCode.IsVisible = true;
			}
		}
	}
}
