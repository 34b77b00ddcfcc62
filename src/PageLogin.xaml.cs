/*
 * Runs the login screen as a chain of callbacks. The button handler checks both fields and starts
 * a login request. On success it starts a node request, and the node handler branches on how many
 * nodes came back. Each request object is created fresh, has its OnComplete and OnError handlers
 * attached before Execute, and is read back by casting the event sender. With exactly one node,
 * the base URL is set and a second login then runs, and success there opens the dashboard.
 */
using com.albedex.fendaria.Pages;

namespace com.albedex.fendaria
{
    public partial class PageLogin : ContentPage
    {
        int indexTestLogins = 0;

        

        TapGestureRecognizer lblForgottenTap = new TapGestureRecognizer();
        TapGestureRecognizer imgViewHideTap = new TapGestureRecognizer();
        TapGestureRecognizer imglogoTap = new TapGestureRecognizer();
        /// <summary>
        /// InitializeComponent must run first because AttachEvents uses the named controls, which
        /// are not assigned until the XAML is loaded.
        /// </summary>
        public PageLogin()
        {
            InitializeComponent();
            AttachEvents();
        }

        protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
        {
            // Routes every navigation away from this page to OnDisappearing.
            OnDisappearing();
        }

        protected override void OnNavigatedTo(NavigatedToEventArgs args)
        {
            OnAppearing();
        }

        protected override void OnAppearing()
        {
        }
        public void AttachEvents()
        {
            this.btnLogin.Clicked += BtnLogin_Clicked;
            // The recognizer only fires once it is in the label's GestureRecognizers, which is
            // what makes the plain label tappable.
            lblForgotten.GestureRecognizers.Add(this.lblForgottenTap);
            this.lblForgottenTap.Tapped += LblForgottenTap_Tapped;
            this.imgViewHideTap.Tapped += ImgViewHideTap_Tapped;
        }
        private void ImglogoTap_Tapped(object? sender, EventArgs e)
        {
        }
        private void ImgViewHideTap_Tapped(object? sender, EventArgs e)
        {
            Logs.HonestlyticsManager.RegisterEvent("PageLogin", "ImgViewHideTap_Tapped", Logs.Entities.UserEventType.user_action);
            // Each call flips the masking, so two taps bring the password back to hidden.
            ePassword.IsPassword = !ePassword.IsPassword;
        }
        private void LblForgottenTap_Tapped(object? sender, EventArgs e)
        {
            Logs.HonestlyticsManager.RegisterEvent("PageLogin", "lblForgottenTap", Logs.Entities.UserEventType.user_action);
            PageForgotPassword pageForgotPassword = new PageForgotPassword();
            // PushAsync is not awaited, so the handler returns before the navigation finishes.
            Navigation.PushAsync(pageForgotPassword);
        }
        private void BtnLogin_Clicked(object? sender, EventArgs e)
        {
            Logs.HonestlyticsManager.RegisterEvent("PageLogin", "btnLogin", Logs.Entities.UserEventType.user_action);
            String username = this.eUsername.Text;
            String password = this.ePassword.Text;

            // Null or empty input in either field ends here with no message and no request.
            // Whitespace-only text passes this check and is sent.
            if (String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password))
            {
                return;
            }

            HTTP.EndPointsHTTPLogin endPointsHTTPLogin = new HTTP.EndPointsHTTPLogin();
            // The handlers are attached before Execute so that any event raised from it reaches
            // them.
            endPointsHTTPLogin.OnComplete += HttpLogin_OnComplete;
            endPointsHTTPLogin.OnError += HttpLogin_OnError;
            endPointsHTTPLogin.Username = username;
            endPointsHTTPLogin.Password = password;
            endPointsHTTPLogin.Execute();
        }

        private void HttpLogin_OnError(object? sender, EventArgs e)
        {
            // The sender is the request that raised the event, and ErrorDescription comes from it.
            HTTP.EndPointsHTTPLogin httpLogin = (HTTP.EndPointsHTTPLogin)sender;
            this.DisplayAlert("Login fallito", httpLogin.ErrorDescription, "OK");
        }

        private void HttpLogin_OnComplete(object? sender, EventArgs e)
        {
            HTTP.EndPointsHTTPLogin endPointsHTTPLogin = (HTTP.EndPointsHTTPLogin)sender;
            
            // Nodes are fetched only after the server accepts the credentials. A false result
            // shows a fixed message instead of the request's ErrorDescription.
            if (endPointsHTTPLogin.Result == true)
            {
                StartHTTPEndPointsHTTPGetNodes();
            }
            else
            {
                this.DisplayAlert("Login fallito", "Utente o password errati", "OK");
            }
        }
        private void StartHTTPEndPointsHTTPGetNodes()
        {
            HTTP.EndPointsHTTPGetNodes endPointsHTTPGetCities = new HTTP.EndPointsHTTPGetNodes();
            endPointsHTTPGetCities.OnComplete += HttpGetCities_OnComplete;
            endPointsHTTPGetCities.OnError += HttpGetCities_OnError;
            endPointsHTTPGetCities.Execute();
        }

        private void HttpGetCities_OnError(object? sender, EventArgs e)
        {
            this.DisplayAlert("Login fallito", "Non sono riuscito a caricare le informazioni richieste", "OK");
        }

        private void HttpGetCities_OnComplete(object? sender, EventArgs e)
        {
            HTTP.EndPointsHTTPGetNodes endPointsHTTPGetCities = (HTTP.EndPointsHTTPGetNodes)sender;
            // With a Count of 0 a notice is shown. With 1, that node's URL is used and the login
            // runs again. With 2 or more, PageChooseCity opens and no URL is set here.
            if(endPointsHTTPGetCities.Result.Count == 0)
            {
                this.DisplayAlert("Nessun nodo", "Non hai acceso a nessun nodo", "OK");
            }
            else if (endPointsHTTPGetCities.Result.Count == 1)
            {
                // The base URL must be assigned before ExecuteLogin so the second login goes to
                // this node.
                Core.ServiceURL.BaseURL = endPointsHTTPGetCities.Result[0].BaseURL;
                this.ExecuteLogin();
            }
            else
            {
                PageChooseCity pageChooseCity = new PageChooseCity();
                Navigation.PushAsync(pageChooseCity);
            }
           
        }

        private void ExecuteLogin()
        {
            HTTP.HTTPLogin httpLogin = new HTTP.HTTPLogin();
            httpLogin.OnError += HttpLoginOneCity_OnError;
            httpLogin.OnComplete += HttpLoginOneCity_OnComplete;

            // The credentials come from LoginData.GetLoginData, not from the entry fields.
            Core.LoginData loginData = Core.LoginData.GetLoginData();

            httpLogin.Username = loginData.Username;
            httpLogin.Password = loginData.Password;

            httpLogin.Execute();
        }

        private void HttpLoginOneCity_OnComplete(object? sender, EventArgs e)
        {
            HTTP.HTTPLogin httpLogin = (HTTP.HTTPLogin)sender;
            // Only a true result opens the dashboard, reached by casting App.Current to App.
            if (httpLogin.Result == true)
            {
                ((App)App.Current).OpenDashboard();
            }
            else
            {
                this.DisplayAlert("Login fallito", "Utente o password errati", "OK");
            }
        }

        private void HttpLoginOneCity_OnError(object? sender, EventArgs e)
        {
            HTTP.HTTPLogin httpLogin = (HTTP.HTTPLogin)sender;
            // This error uses its own title, unlike the first login, and still shows the request's
            // ErrorDescription.
            this.DisplayAlert("Accesso negato", httpLogin.ErrorDescription, "OK");
        }
    }
}
