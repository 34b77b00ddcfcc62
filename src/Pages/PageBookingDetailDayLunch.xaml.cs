/*
 * Shows one booked lunch day. On appearing, it saves the current screen brightness, raises it to
 * 0.9, and fills the title, meal and note labels. It shows the booking Guid as a QR code unless
 * the workspace disables this, and requests the day's menu. The menu response is grouped by dish
 * Description and bound to the dishes list. The pBrightness field is the state shared between
 * OnAppearing, which saves it, and OnDisappearing, which applies it back.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Services;
using ZXing.Net.Maui;
using System.Collections.ObjectModel;

namespace com.albedex.fendaria.Pages;

public partial class PageBookingDetailDayLunch : ContentPage
{
    DayBooked day;
    string description;
    /// <summary>
    /// Written only when GetBrightness succeeds; otherwise it keeps its earlier value, which
    /// OnDisappearing still applies.
    /// </summary>
    private float pBrightness;

    public PageBookingDetailDayLunch(DayBooked day, string description)
	{
		InitializeComponent();
		AttachEvents();
		this.day = day;
		this.description = description;
	}

	private void AttachEvents()
	{
		btnBack.Clicked += btnBack_Clicked;
		btnCancel.Clicked += btnCancel_Clicked;

		// The recognizer field is initialized before the constructor body runs, so it already
		// exists when it is attached here.
		qrCode.GestureRecognizers.Add(squareQrCode_tap);
		squareQrCode_tap.Tapped += squareQrCode_tap_Tapped;
	}

    TapGestureRecognizer squareQrCode_tap = new TapGestureRecognizer();
    private void squareQrCode_tap_Tapped(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageBookingDetailDayLunch", "squareQrCode_tap_Tapped", Logs.Entities.UserEventType.user_action);
        Navigation.PushModalAsync(new PageBookingDetailDayLunchQrCode(day));
    }

    private async void btnCancel_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageBookingDetailDayLunch", "btnCancel_Clicked", Logs.Entities.UserEventType.user_action);

        // Only the "SI" answer (true) sends the cancel request; "NO" leaves the booking untouched.
        if (await DisplayAlert("", $"Vuoi davvero disdire questa prenotazione?", "SI", "NO"))
        {
            HTTPCancelBookingDayLunch http = new HTTPCancelBookingDayLunch() { Guid = day.Guid };
            http.OnComplete += HttpCancelBookingDayLunch_OnComplete;
            http.Execute();
        }
    }

    /// <summary>
    /// Runs when the cancel request completes. The sender is that request, cast back to read its
    /// server message. The page is popped after the alert whatever the message says.
    /// </summary>
    private async void HttpCancelBookingDayLunch_OnComplete(object? sender, EventArgs e)
    {
        var http = (HTTPCancelBookingDayLunch)sender;
        await DisplayAlert("", http.CancelBooking.MessageShow, "OK");
        Navigation.PopAsync();
    }

    private void btnBack_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageBookingDetailDayLunch", "btnBack_Clicked", Logs.Entities.UserEventType.user_action);
        Navigation.PopAsync();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        try
        {
            // The empty catch means a missing service or platform failure leaves brightness as it
            // is instead of breaking navigation away.
            DependencyService.Get<IBrightnessService>().SetBrightness(pBrightness);
        }
        catch (Exception)
        {
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        try
        {
            var brightnessService = DependencyService.Get<IBrightnessService>();
            pBrightness = brightnessService.GetBrightness();
            DependencyService.Get<IBrightnessService>().SetBrightness(0.9f);
        }
        catch (Exception)
        {
        }

        // day.Day must match yyyyMMdd exactly or ParseExact throws; the date is redisplayed as
        // dd/MM/yyyy. GetMenu parses the same value again.
        lblTitle.Text = string.Format("Menù del giorno {0}", DateTime.ParseExact(day.Day, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("dd/MM/yyyy"));
        lblInfo.Text = "Pasto: " + this.description + " - Punto d'erogazione: " + day.SupplyPointDescription;
        if (APPWorkSpace.disableBookingQRCode)
            qrCode.IsVisible = false;
        else
        {
            qrCode.Value = day.Guid;
            qrCode.IsVisible = true;
        }

        // Runs on every appearance, including a return from the QR modal, so the menu is fetched
        // and the list rebuilt each time.
        GetMenu();

        if (string.IsNullOrEmpty(day.Note))
            Note.Text = "Nessuna nota segnalata";
        else
            Note.Text = day.Note;
    }

    private void GetMenu()
    {
        HTTPGetMenuDayLunch http = new HTTPGetMenuDayLunch()
        {
            date = DateTime.ParseExact(day.Day, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
            id = day.IdMenu,
            services = day.serviceId
        };
        http.OnComplete += Menu_OnComplete;
        http.Execute();
    }

    private void Menu_OnComplete(object? sender, EventArgs e)
    {
        var http = (HTTPGetMenuDayLunch)sender;

        // Groups dishes by Description. For example, dishes with descriptions A, A and B yield two
        // groups holding two and one ServiceDetail. Each ServiceDetail is built field by field
        // from the response item.
        var groups = (from x in http.DishesBooked
                      group x by x.Description into g
                      select new DishesGroup(g.Key, (from x in g
                                                     select new ServiceDetail
                                                     {
                                                         ID = x.ID,
                                                         Description = x.Description,
                                                         Icon = x.Icon,
                                                         piattoID = x.piattoID,
                                                         piattoDesc = x.piattoDesc,
                                                         piattoImage = x.piattoImage,
                                                         piattoOrdinamento = x.piattoOrdinamento,
                                                         piattoBooked = x.piattoBooked,
                                                         piattoCons = x.piattoCons,
                                                         positionSelected = x.positionSelected
                                                     }).ToList())).ToArray();

        // The groups are copied into an ObservableCollection, which is then assigned as the list's
        // ItemsSource.
        var ObsGroups = new ObservableCollection<DishesGroup>();
        foreach (var group in groups)
            ObsGroups.Add(group);
        dishes.ItemsSource = ObsGroups;
    }
}
