/*
 * The merchant's virtual badge scanner. The camera reader view reads a badge's code; HTTPCheckQRCode
 * checks it for the merchant's supply point without applying a ticket and the page shows the badge's
 * owner and the tickets the merchant can apply. Tapping a ticket sends the same check with that ticket
 * and DontApplyTicket off, shows the server's answer and goes back to the camera for the next badge.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;
using ZXing.Net.Maui;

namespace com.albedex.fendaria.Pages;

public partial class PageQRCodeReader : ContentPage
{
    string pQRCode;

    public PageQRCodeReader()
    {
        InitializeComponent();
        AttachEvents();
    }

    private void AttachEvents()
    {
        btnBack.Clicked += BtnBack_Clicked;
        cameraBarcodeReaderView.BarcodesDetected += CameraBarcodeReaderView_BarcodesDetected;
        lstTickets.ItemTapped += lstTickets_ItemTapped;
    }

    private void BtnBack_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageQRCodeReader), nameof(BtnBack_Clicked), UserEventType.user_action);
        Navigation.PopAsync();
    }

    private void CameraBarcodeReaderView_BarcodesDetected(object sender, BarcodeDetectionEventArgs e)
    {
        if (e.Results == null || e.Results.Length == 0)
            return;

        MainThread.BeginInvokeOnMainThread(() =>
        {
            // One code at a time: the camera stops until the check is answered
            cameraBarcodeReaderView.IsDetecting = false;
            pQRCode = e.Results[0].Value;
            CheckQRCode(null);
        });
    }

    private void lstTickets_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        if (e.Item == null)
            return;

        HonestlyticsManager.RegisterEvent(nameof(PageQRCodeReader), nameof(lstTickets_ItemTapped), UserEventType.user_action);
        CheckQRCode((TicketItem)e.Item);
    }

    /// <summary>Without a ticket only checks the badge; with one applies that ticket.</summary>
    private void CheckQRCode(TicketItem ticket)
    {
        HTTPCheckQRCode http = new HTTPCheckQRCode();
        http.QRCode = pQRCode;
        http.SupplyPointID = APPWorkSpace.UserConfig.SupplyPointID;
        if (ticket != null)
        {
            http.TicketID = ticket.ID;
            http.DontApplyTicket = false;
        }
        http.OnComplete += HTTPCheckQRCode_OnComplete;
        http.OnError += HTTPCheckQRCode_OnError;
        http.Execute();
    }

    private void HTTPCheckQRCode_OnComplete(object sender, EventArgs e)
    {
        HTTPCheckQRCode http = (HTTPCheckQRCode)sender;
        CheckQRCodeResult result = http.Result;

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // A refused badge, or the answer to an applied ticket: show it and scan the next badge
            if (result.ReturnCode != 0 || !http.DontApplyTicket)
            {
                await DisplayAlert("Virtual Badge", result.ReturnDescription, "OK");
                ShowCamera();
            }
            else
            {
                lblFullName.Text = result.Profile.Name + " " + result.Profile.Surname;
                lblNumeroMatricola.Text = result.Profile.NumeroMatricola;
                lblDivision.Text = result.Profile.Division + " - " + result.Profile.Department;
                lstTickets.ItemsSource = result.AvailableTickets;
                panelResult.IsVisible = true;
            }
        });
    }

    private void HTTPCheckQRCode_OnError(object sender, EventArgs e)
    {
        HTTPCheckQRCode http = (HTTPCheckQRCode)sender;

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await DisplayAlert("Virtual Badge", http.ErrorDescription ?? "Non sono riuscito a verificare il virtual badge", "OK");
            ShowCamera();
        });
    }

    private void ShowCamera()
    {
        panelResult.IsVisible = false;
        lstTickets.ItemsSource = null;
        cameraBarcodeReaderView.IsDetecting = true;
    }
}
