/*
 * Drives login and configuration loading whenever the dashboard appears. If the workspace reports
 * a login but holds no user configuration, the configuration is fetched; if there is no login, one
 * is started with stored credentials. A login error, or a completed login whose Result is false,
 * logs the app out. A configuration error lets the user retry or log out, while a completed fetch
 * with a false Result shows an alert and retries. The workspace's OnLoginMade event also starts a
 * configuration fetch, but only while the page is visible.
 */
using System;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.HTTP;
using Microsoft.Maui.Controls;

namespace com.albedex.fendaria.Pages;

public partial class Dashboard : FlyoutPage
{
	public Dashboard()
	{
        InitializeComponent();
        AttachEvents();
    }


    public void AttachEvents()
    {

    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Subscribed here and removed in OnDisappearing, so the handler runs only while this page
        // is on screen.
        APPWorkSpace.OnLoginMade += APPWorkSpace_OnLoginMade;
        CheckLoginStatus();	
    }

    void APPWorkSpace_OnLoginMade(object sender, EventArgs e)
    {
        StartHTTPGetConfig();
    }

    protected override void OnDisappearing()
    {
        APPWorkSpace.OnLoginMade -= APPWorkSpace_OnLoginMade;
    }


    private void CheckLoginStatus()
    {
        if (APPWorkSpace.IsLogged)
        {
            if(APPWorkSpace.UserConfig == null)
            {
                StartHTTPGetConfig();
            }
        }
        else
        {
            StartHTTPLogin();
        }
    }



    private void StartHTTPLogin()
    {
        // Credentials and server address come from one stored LoginData record.
        LoginData logindata = LoginData.GetLoginData();
        HTTPLogin httpLogin = new HTTPLogin();

        httpLogin.OnComplete += HttpLogin_OnComplete;
        httpLogin.OnError += HttpLogin_OnError;

        // Assigned before Execute so the login request uses the stored server address.
        ServiceURL.BaseURL = logindata.BaseURL;


        httpLogin.Username = logindata.Username;
        httpLogin.Password = logindata.Password;

        httpLogin.Execute();
    }

    void HttpLogin_OnError(object sender, EventArgs e)
    {
        ((App)App.Current).Logout();
    }

    void HttpLogin_OnComplete(object sender, EventArgs e)
    {
        // Completing with Result false counts as failure, the same as OnError.
        if(!((HTTPLogin)sender).Result)
        {
            ((App)App.Current).Logout();

        }

    }

    private void StartHTTPGetConfig()
    {
        HTTPGetConfig httpGetConfig = new HTTPGetConfig();
        httpGetConfig.OnComplete += HttpGetConfig_OnComplete;
        httpGetConfig.OnError += HttpGetConfig_OnError;
        httpGetConfig.Execute();
    }

    async void HttpGetConfig_OnError(object sender, EventArgs e)
    {
        // DisplayAlert returns true for "Riprova" (retry) and false for "Logout".
        var answer = await DisplayAlert("Recupero configurazioni", "Recupero configurazioni fallito, vuoi riprovare o effetture il logout?", "Riprova", "Logout");

        if (answer)
        {
            StartHTTPGetConfig();
        }
        else
        {
            ((App)App.Current).Logout();
        }
    }

    async void HttpGetConfig_OnComplete(object sender, EventArgs e)
    {
        if(!((HTTPGetConfig)sender).Result)
        {
            // Unlike the error path, this offers no logout and simply fetches again after OK.
            await DisplayAlert("Recupero configurazioni", "Recupero configurazioni fallito, riprovare", "OK");
            StartHTTPGetConfig();
        }
    }

}
