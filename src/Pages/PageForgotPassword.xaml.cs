/*
 * Logs a button press, then sends the typed e-mail through an HTTPRequestForgotPassword whose
 * OnComplete and OnError events pick the alert shown.
 */
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Logs.Entities;

namespace com.albedex.fendaria.Pages;

public partial class PageForgotPassword : ContentPage
{
	public PageForgotPassword()
	{
		InitializeComponent();

        // Must follow InitializeComponent, which assigns btnLogin from the XAML.
        AttachEvents();
	}

    private void AttachEvents()
    {
        btnLogin.Clicked += BtnLogin_Clicked;
    }

    private void BtnLogin_Clicked(object sender, EventArgs e)
    {
        Logs.HonestlyticsManager.RegisterEvent("PageForgotPassword", "BtnLogin_Clicked", UserEventType.user_action);

        string sUserName = eUsername.Text;

        // Null or empty text sends nothing and shows no alert; whitespace-only text is still sent.
        if (string.IsNullOrEmpty(sUserName))
            return;
                

        // Each click builds a new request, with both handlers attached before Execute so either
        // outcome reaches this page.
        HTTPRequestForgotPassword httpForgotPassword = new HTTPRequestForgotPassword();
        httpForgotPassword.OnComplete += HttpRequestForgotPassword_OnComplete;
        httpForgotPassword.OnError += HttpRequestForgotPassword_OnError;
        httpForgotPassword.Username = sUserName;
        httpForgotPassword.Execute();
    }

    private void HttpRequestForgotPassword_OnError(object? sender, EventArgs e)
    {
        HTTPRequestForgotPassword httpForgotPassword = (HTTPRequestForgotPassword)sender;
        DisplayAlert("Errore Cambio Passowrd", httpForgotPassword.ErrorDescription, "OK");
    }

    private void HttpRequestForgotPassword_OnComplete(object? sender, EventArgs e)
    {
        HTTPRequestForgotPassword httpForgotPassword = (HTTPRequestForgotPassword)sender;
        // A completed request with Result false is treated as a failure and shows
        // ErrorDescription.
        if (httpForgotPassword.Result == true)
        { 
            DisplayAlert("Richiesta password", "Abbiamo inviato una mail all'indirizzo indicato.", "OK");
        }
        else
            DisplayAlert("Richiesta password fallita", httpForgotPassword.ErrorDescription, "OK");

    }
}
