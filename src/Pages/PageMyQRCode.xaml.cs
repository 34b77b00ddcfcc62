/*
 * Fills a badge page from UserConfig each time it appears: it copies name, staff number, division,
 * department and ticket text into labels. It then either turns the badge code into a visible QR
 * code, or shows the warning panel when the code is empty or the badge is inactive. The
 * constructor wires the back button, which logs the tap and pops the page.
 */
using static com.albedex.fendaria.Core.APPWorkSpace;
using com.albedex.fendaria.Logs;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.ApplicationModel;
using ZXing.Net.Maui;




namespace com.albedex.fendaria.Pages;

public partial class PageMyQRCode : ContentPage
{
    public PageMyQRCode()
    {
        InitializeComponent();
        // Must follow InitializeComponent, because btnBack is null until the markup has been
        // loaded.
        AttachEvents();
    }

    private void AttachEvents()
    {
        btnBack.Clicked += BtnBack_Clicked;
    }

    private void BtnBack_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageMyQRCode", "BtnBack_Clicked", Logs.Entities.UserEventType.user_action);

        Navigation.PopAsync();

     

    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);
        this.OnDisappearing();
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        // Calls OnAppearing directly as well, so the labels and QR code are refreshed after
        // navigation.
        this.OnAppearing();
    }


    protected override void OnAppearing()
    {
     

        //Scrivo nella testata della pagina nome cognome e matricola
        lblFullName.Text = "";
        lblFullName.Text += UserConfig.Profile.Name + " " + UserConfig.Profile.Surname;
        lblMatricola.Text = UserConfig.Profile.NumeroMatricola;
        lblDivisionDepartment.Text = UserConfig.Profile.Division + " - " + UserConfig.Profile.Department;
        lblCredits.Text = UserConfig.TicketsDescription;

        // Both checks must pass for the QR code: a missing code or an inactive badge shows the
        // warning instead.
        if (string.IsNullOrEmpty(UserConfig.VirtualBadge.Code) || UserConfig.VirtualBadge.Active == false)
        {
            //Visualizzo warning per non attivato
            panelAlertVirtualBadge.IsVisible = true;
            qrCode.IsVisible = false;

        }
        else
        {
            //Genero automaticamente il QRCode
            qrCode.Value = UserConfig.VirtualBadge.Code;
            qrCode.IsVisible = true;
            panelAlertVirtualBadge.IsVisible = false;
            eID.Text = UserConfig.VirtualBadge.Code;
        }
    }

    
}//Fine PageMyQRCode
