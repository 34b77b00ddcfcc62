/*
 * Shows the dishes of one lunch menu for a supply point and date, and books the ones the user
 * ticks. OnAppearing fetches the menu over HTTP. Menu_OnComplete then fills DishesGroup and pMenu,
 * binds the groups to the list and reveals the menu and the book button. btnBook_Clicked turns the
 * selected dish IDs into a booking request, and Booking_OnComplete routes the outcome to a
 * confirmation, an error dialog or a plain message. The constructor fixes the date, service, menu
 * and supply point, while the shift is kept in a static field shared by every instance.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace com.albedex.fendaria.Pages;

public partial class PageDishesDayLunch : ContentPage
{
    IdMenu ItemSelected;

    DateTime date;
    string service;


    public List<DishGroup> DishesGroup;

    public MenuItemDayLunch pMenu;
    public SupplyPointDayLunch pSupply;

    /// <summary>
    /// Static, so each new page overwrites the shift seen by all instances; when it is null, the
    /// booking is sent without a TurnoID.
    /// </summary>
    public static Turni TurnoSelected;

    public PageDishesDayLunch(IdMenu selectedItem, DateTime _date, string _service, SupplyPointDayLunch _pSupply, Turni turnoSelected)
    {
        InitializeComponent();

        AttachEvents();

        ItemSelected = selectedItem;

        TurnoSelected = turnoSelected;

        date = _date;
        service = _service;
        pSupply = _pSupply;
        lblRist.Text = pSupply.Description;
    }

    void AttachEvents()
    {
        btnCancel.Clicked += btnCancel_Clicked;
        btnBook.Clicked += btnBook_Clicked;
    }

    private async void btnBook_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageDishesDayLunch), nameof(btnBook_Clicked), UserEventType.user_action);

        List<string> dishes = new List<string>();
        for (int i = 0; i < DishesGroup.Count; i++)
        {
            for (int d = 0; d < DishesGroup[i].Dishes.Count; d++)
            {
                // Dishes described as "Nulla" are skipped even when selected, so a selection made
                // only of such entries counts as empty and triggers the alert.
                if (DishesGroup[i].Dishes[d].Selected && DishesGroup[i].Dishes[d].piattoDesc != "Nulla")
                {
                    dishes.Add(DishesGroup[i].Dishes[d].piattoID);
                }
            }
        }

        if (dishes.Count == 0)
        {
            await DisplayAlert("", "Per prenotare devi selezionare almeno un piatto.", "Ok");
        }
        else
        {
            HTTPSetBookingDayLunch booking = new HTTPSetBookingDayLunch();
            // pMenu and DishesGroup stay null until Menu_OnComplete runs, which is also the only
            // place the book button is made visible.
            booking.ServiceId = pMenu.serviceID;
            // Invariant culture keeps the slashes literal, and removing them leaves an eight-digit
            // year-month-day string.
            booking.Date = date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture).Replace("/", "");
            booking.dishes = dishes;
            booking.SupplyPointID = pSupply.ID;
            if (TurnoSelected != null)
            {
                booking.TurnoID = TurnoSelected.Id;
            }
            booking.IdMenu = ItemSelected.IDMenu;

            if (!string.IsNullOrEmpty(Note.Text))
            {
                booking.Note = Note.Text;
            }

            // Booking_OnComplete gets this request object back as sender and reads the server's
            // answer from its booking property.
            booking.OnComplete += Booking_OnComplete;
            booking.Execute();
        }
    }

    private async void Booking_OnComplete(object sender, EventArgs e)
    {
        var booking = ((HTTPSetBookingDayLunch)sender);

        if (booking.booking.Code)
        {
            await DisplayAlert("AVVISO", "Pasto prenotato", "Ok");

            // Without NewsOnApp the user returns to the root page. Otherwise the dashboard's
            // static back-button flag and date are set before a new dashboard is pushed, so it
            // opens on the booked day.
            if (!APPWorkSpace.NewsOnApp)
            {
                _ = Navigation.PopToRootAsync();
            }
            else
            {
                pageDashboardDayLunch.WithButtonBack = true;
                pageDashboardDayLunch.DateToSelect = date;

                _ = Navigation.PushAsync(new pageDashboardDayLunch());
            }
        }
        else if (booking.booking.MessageShowError != null)
        {
            await Navigation.PushModalAsync(new dialogShowErrorSetBooking(booking.booking.MessageShowError));
        }
        else
        {
            await DisplayAlert("AVVISO", booking.booking.MessageShow, "Ok");

            // When seats run out, the first PageDishesDayLunch found in the stack is removed after
            // the message, leaving the user on the page beneath it.
            if (booking.booking.SeatsNotAvailable)
            {
                var navigationStack =
                                    Navigation.NavigationStack.ToList();

                var dishesPage =
                    navigationStack.OfType<PageDishesDayLunch>().FirstOrDefault();

                Navigation.RemovePage(dishesPage);
            }
        }
    }

    void btnCancel_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageDishesDayLunch), nameof(btnCancel_Clicked), UserEventType.user_action);

        _ = Navigation.PopAsync();
    }

    void StartHTTPMenu(IdMenu pMenus)
    {
        HTTPGetMenuDayLunch menuHTTP = new HTTPGetMenuDayLunch
        {
            id = pMenus.IDMenu.ToString(),
            date = date,
            services = service

        };

        menuHTTP.OnComplete += Menu_OnComplete;
        menuHTTP.Execute();
    }

    private void Menu_OnComplete(object sender, EventArgs e)
    {
        Menu.IsVisible = true;
        btnBook.IsVisible = true;

        HTTPGetMenuDayLunch menuHTTP = (HTTPGetMenuDayLunch)sender;

        // Keeps the dish groups for btnBook_Clicked to scan and the menu header whose serviceID
        // the booking sends.
        DishesGroup = menuHTTP.servicesDetails;
        pMenu = menuHTTP.pMenuServices;

        primi.ItemsSource = DishesGroup;
    }

    /// <summary>
    /// Runs on every appearance, so coming back to this page fetches the menu again and replaces
    /// DishesGroup with the new response.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        Note.IsVisible = APPWorkSpace.UserConfig.ActiveNote;

        StartHTTPMenu(ItemSelected);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }
}
