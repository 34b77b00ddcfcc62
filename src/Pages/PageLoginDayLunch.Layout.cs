/*
 * Builds the login page in code: an access button, a site search with a results list, a
 * credentials form with a password toggle and a SPID picker; accessPanel and panelCommon start
 * hidden.
 */
using Microsoft.Maui.Controls.Shapes;

using com.albedex.fendaria.Controls;


namespace com.albedex.fendaria.Pages;

public partial class PageLoginDayLunch : ContentPage
{
    Button btnAccedi, btnSearch, btnAnnulla, btnLogin, btnSpid, btnCancelSpid, btnCancel;
    Grid panelCommon, panelComune, gridA, panelLogin;
    Entry eCity, eUsername, ePassword;
    ListView lstCities, lstMySpidInfo;
    Label lblNoCities, lblNomeComune, lblResetPassword2;
    ImageButton showPwd, hidePwd;
    Frame panelSpids;

    public PageLoginDayLunch()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        var primaryColor = Color.FromRgb(48, 120, 76);
        var accentColor = Color.FromRgb(132, 190, 214);
        var lightColor = Color.FromRgb(240, 243, 244);

        BackgroundColor = primaryColor;
        NavigationPage.SetHasNavigationBar(this, false);

        var rootGrid = new Grid();

        rootGrid.Children.Add(new Image
        {
            Aspect = Aspect.AspectFill,
            Source = ImageSource.FromFile("login_bg.jpg")
        });

        var accessPanel = new StackLayout
        {
            Padding = new Thickness(30, 0),
            IsVisible = false,
            VerticalOptions = LayoutOptions.Center
        };
        btnAccedi = new Button
        {
            Margin = new Thickness(0, 100, 0, 20),
            BackgroundColor = accentColor,
            CornerRadius = 10,
            Text = "Accedi",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        accessPanel.Children.Add(btnAccedi);
        rootGrid.Children.Add(accessPanel);

        panelCommon = new Grid
        {
            IsVisible = false,
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition()
            }
        };

        // Header
        var headerGrid = new Grid
        {
            Padding = new Thickness(30, 0),
            BackgroundColor = primaryColor,
            HeightRequest = 70,
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = new GridLength(40) },
                new ColumnDefinition(),
                new ColumnDefinition { Width = new GridLength(40) }
            }
        };
        Grid.SetRow(headerGrid, 0);
        var titleLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = 20,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "Daylunch",
            TextColor = Colors.White,
            VerticalTextAlignment = TextAlignment.Center
        };
        Grid.SetColumn(titleLabel, 1);
        headerGrid.Children.Add(titleLabel);
        panelCommon.Children.Add(headerGrid);

        // Site search
        panelComune = new Grid
        {
            BackgroundColor = lightColor,
            IsVisible = true,
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition(),
                new RowDefinition { Height = GridLength.Auto }
            }
        };
        Grid.SetRow(panelComune, 1);

        var searchPanel = new StackLayout
        {
            Margin = new Thickness(0),
            Padding = new Thickness(30, 0, 30, 30),
            BackgroundColor = primaryColor
        };
        searchPanel.Children.Add(new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            TextColor = Colors.White,
            Text = "Ricerca sede"
        });
        searchPanel.Children.Add(new Label
        {
            Margin = new Thickness(0, 0, 0, 10),
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            TextColor = Colors.White,
            Text = "Cerca e seleziona la sede a cui ti vuoi collegare"
        });
        var searchFrame = new Frame
        {
            CornerRadius = 8,
            HasShadow = false
        };
        var searchGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(),
                new ColumnDefinition { Width = GridLength.Auto }
            }
        };
        eCity = new Entry
        {
            IsTextPredictionEnabled = false,
            Keyboard = Keyboard.Default,
            Placeholder = "Nome Sede"
        };
        searchGrid.Children.Add(eCity);
        btnSearch = new Button
        {
            BackgroundColor = accentColor,
            IsEnabled = true,
            Text = "Cerca",
            TextColor = Colors.White
        };
        Grid.SetColumn(btnSearch, 1);
        searchGrid.Children.Add(btnSearch);
        searchFrame.Content = searchGrid;
        searchPanel.Children.Add(searchFrame);
        panelComune.Children.Add(searchPanel);

        var searchBackground = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength(3, GridUnitType.Star) }
            }
        };
        Grid.SetRow(searchBackground, 1);
        searchBackground.Children.Add(new Grid { BackgroundColor = primaryColor });
        panelComune.Children.Add(searchBackground);

        var citiesFrame = new Frame
        {
            Margin = new Thickness(30, 30),
            CornerRadius = 8,
            HasShadow = false,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        Grid.SetRow(citiesFrame, 1);
        var citiesGrid = new Grid();
        lstCities = new ListView
        {
            HasUnevenRows = true,
            ItemTemplate = new DataTemplate(() => new SiteRowTemplate().LoadDataTemplate())
        };
        citiesGrid.Children.Add(lstCities);
        lblNoCities = new Label
        {
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Center,
            IsVisible = true,
            Text = "Esegui la ricerca dell'azienda/sede a cui ti vuoi collegare.",
            TextColor = Colors.DimGray,
            VerticalOptions = LayoutOptions.Fill,
            VerticalTextAlignment = TextAlignment.Center
        };
        citiesGrid.Children.Add(lblNoCities);
        citiesFrame.Content = citiesGrid;
        panelComune.Children.Add(citiesFrame);

        gridA = new Grid
        {
            IsVisible = false
        };
        Grid.SetRow(gridA, 2);
        btnAnnulla = new Button
        {
            Margin = new Thickness(30, 5),
            BackgroundColor = lightColor,
            Text = "Annulla",
            TextColor = Colors.DimGray
        };
        gridA.Children.Add(btnAnnulla);
        panelComune.Children.Add(gridA);
        panelCommon.Children.Add(panelComune);

        // Login
        panelLogin = new Grid
        {
            BackgroundColor = lightColor,
            IsVisible = false,
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition(),
                new RowDefinition { Height = GridLength.Auto }
            }
        };
        Grid.SetRow(panelLogin, 1);

        var loginHeader = new StackLayout
        {
            Padding = new Thickness(30, 0, 30, 30),
            BackgroundColor = primaryColor
        };
        Grid.SetRow(loginHeader, 0);
        lblNomeComune = new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            TextColor = Colors.White,
            Text = "SEDE ESEMPIO"
        };
        loginHeader.Children.Add(lblNomeComune);
        loginHeader.Children.Add(new Label
        {
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            TextColor = Colors.White,
            Text = "Inserisci le credenziali per l'accesso"
        });
        panelLogin.Children.Add(loginHeader);

        var loginBackground = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength(3, GridUnitType.Star) }
            }
        };
        Grid.SetRow(loginBackground, 1);
        loginBackground.Children.Add(new Grid { BackgroundColor = primaryColor });
        panelLogin.Children.Add(loginBackground);

        var loginFrame = new Frame
        {
            Margin = new Thickness(30, 0),
            CornerRadius = 8,
            HasShadow = false,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(loginFrame, 1);
        var loginStack = new StackLayout
        {
            Padding = new Thickness(10, 0, 10, 0)
        };
        loginStack.Children.Add(new Label
        {
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            TextColor = primaryColor,
            Text = "Accesso con credenziali"
        });
        eUsername = new Entry
        {
            Keyboard = Keyboard.Email,
            Placeholder = "Username"
        };
        loginStack.Children.Add(eUsername);

        var passwordGrid = new Grid
        {
            Margin = new Thickness(0, 0, 0, 10),
            ColumnDefinitions =
            {
                new ColumnDefinition(),
                new ColumnDefinition { Width = GridLength.Auto }
            }
        };
        ePassword = new Entry
        {
            IsPassword = true,
            Keyboard = Keyboard.Default,
            Placeholder = "Password"
        };
        Grid.SetColumn(ePassword, 0);
        passwordGrid.Children.Add(ePassword);
        showPwd = new ImageButton
        {
            BackgroundColor = Colors.Transparent,
            HeightRequest = 25,
            Source = ImageSource.FromFile("password_show.png")
        };
        Grid.SetColumn(showPwd, 1);
        passwordGrid.Children.Add(showPwd);
        hidePwd = new ImageButton
        {
            BackgroundColor = Colors.Transparent,
            HeightRequest = 25,
            IsVisible = false,
            Source = ImageSource.FromFile("password_hide.png")
        };
        Grid.SetColumn(hidePwd, 1);
        passwordGrid.Children.Add(hidePwd);
        loginStack.Children.Add(passwordGrid);

        btnLogin = new Button
        {
            BackgroundColor = primaryColor,
            CornerRadius = 10,
            Text = "Login",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        loginStack.Children.Add(btnLogin);
        loginStack.Children.Add(new Label
        {
            Margin = new Thickness(0, 30, 0, 0),
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            IsVisible = false,
            TextColor = primaryColor,
            Text = "oppure"
        });
        loginStack.Children.Add(new Label
        {
            Margin = new Thickness(0, 30, 0, 0),
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            IsVisible = false,
            TextColor = primaryColor,
            Text = "Accesso tramite SPID"
        });
        btnSpid = new Button
        {
            BackgroundColor = accentColor,
            CornerRadius = 10,
            IsVisible = false,
            Text = "Accedi con SPID",
            VerticalOptions = LayoutOptions.Center
        };
        btnSpid.SetBinding(Button.ImageSourceProperty, "imgButtonSpid");
        loginStack.Children.Add(btnSpid);
        lblResetPassword2 = new Label
        {
            Margin = new Thickness(0, 20, 0, 0),
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Colors.LightGray,
            Text = "Password dimenticata?"
        };
        loginStack.Children.Add(lblResetPassword2);
        loginFrame.Content = loginStack;
        panelLogin.Children.Add(loginFrame);

        // SPID selection
        panelSpids = new Frame
        {
            Margin = new Thickness(30, 0),
            CornerRadius = 8,
            HasShadow = false,
            HeightRequest = 300,
            IsVisible = false,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(panelSpids, 1);
        var spidStack = new StackLayout();
        spidStack.Children.Add(new Label
        {
            Text = "Seleziona con quale spid accedere"
        });
        lstMySpidInfo = new ListView { ItemTemplate = new DataTemplate(LoadSpidRowTemplate) };
        spidStack.Children.Add(lstMySpidInfo);
        btnCancelSpid = new Button
        {
            Margin = new Thickness(30, 10, 30, 0),
            BackgroundColor = lightColor,
            Text = "Chiudi",
            TextColor = Colors.DimGray,
            VerticalOptions = LayoutOptions.End
        };
        spidStack.Children.Add(btnCancelSpid);
        panelSpids.Content = spidStack;
        panelLogin.Children.Add(panelSpids);

        var cancelGrid = new Grid();
        Grid.SetRow(cancelGrid, 2);
        btnCancel = new Button
        {
            Margin = new Thickness(30, 5),
            BackgroundColor = lightColor,
            Text = "Annulla",
            TextColor = Colors.DimGray
        };
        cancelGrid.Children.Add(btnCancel);
        panelLogin.Children.Add(cancelGrid);
        panelCommon.Children.Add(panelLogin);

        rootGrid.Children.Add(panelCommon);
        Content = rootGrid;
    }
}
