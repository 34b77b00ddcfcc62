/*
 * Loads the reachable nodes on every appearance, binds them to lvCities, and logs in once a node
 * is fixed, either by a tap or automatically when the list has exactly one entry.
 * ServiceURL.BaseURL is the shared state between the two paths and is always assigned before
 * ExecuteLogin runs. A successful login opens the dashboard; any other outcome raises an alert.
 */
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;

namespace com.albedex.fendaria.Pages;
public partial class PageChooseCity : ContentPage
{
    public PageChooseCity()
    {
        InitializeComponent();
    }
    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {

        base.OnDisappearing();
    }
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnAppearing();
    }
    /// <summary>
    /// A fresh request object is created on each appearance, so coming back to the page fetches the
    /// list again.
    /// </summary>
    protected override void OnAppearing()
    {


        var httpGetCities = new EndPointsHTTPGetNodes();
        httpGetCities.OnComplete += HttpGetCities_OnComplete;
        httpGetCities.OnError += HttpGetCities_OnError;
        httpGetCities.Execute();
    }

    private void HttpGetCities_OnError(object? sender, EventArgs e)
    {
        DisplayAlert("Errore caricamento", "Non sono riuscito a caricare le informazioni richieste", "OK");
    }

    private void HttpGetCities_OnComplete(object? sender, EventArgs e)
    {
        var http = (EndPointsHTTPGetNodes)sender;
        // An empty result stops here, leaving the list unbound and skipping any login.
        if (http.Result.Count == 0)
        {
            DisplayAlert("Nessun nodo", "Non hai acceso a nessun nodo", "OK");
            return;
        }
        lvCities.ItemsSource = http.Result;

        // With a single node there is nothing to choose, so it is selected without a tap.
        if (http.Result.Count == 1)
        {
            ServiceURL.BaseURL = http.Result[0].BaseURL;
            ExecuteLogin();
        }
    }

    async private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        if (e.Item == null)
            return;


        HonestlyticsManager.RegisterEvent("PageChooseCity", "item_selected", UserEventType.user_action);
        ServiceURL.BaseURL = ((CityItem)e.Item).BaseURL;
        ExecuteLogin();
        // Impostato a null cosi apparirà deselezionato al back
        ((ListView)sender).SelectedItem = null;
    }

    void ExecuteLogin()
    {
        var http = new HTTPLogin();
        http.OnError += HttpLogin_OnError;
        http.OnComplete += HttpLogin_OnComplete;
        // Credentials come from LoginData rather than user input, so the page never asks for them.
        var loginData = LoginData.GetLoginData();
        http.Username = loginData.Username;
        http.Password = loginData.Password;
        http.Execute();
    }
    private void HttpLogin_OnComplete(object? sender, EventArgs e)
    {
        // A false Result means the credentials were rejected, while request failures arrive
        // through HttpLogin_OnError instead.
        if (((HTTPLogin)sender).Result)
            ((App)App.Current).OpenDashboard();
        else
            DisplayAlert("Login fallito", "Utente o password errati", "OK");
    }

    private void HttpLogin_OnError(object? sender, EventArgs e)
    {
        var http = (HTTPLogin)sender;
        DisplayAlert("Accesso negato", http.ErrorDescription, "OK");

    }
}
