/*
 * Books a lunch for one day from a basket of dishes the user already chose. The constructor takes
 * the dish groups, menu, supply point, date and service from the caller. Each time the page
 * appears it lists only the selected dishes. The book button sends the selected dish IDs in an
 * HTTP request. The completion handler then shows the result and moves through the navigation
 * stack. Selection flags are read from the dish groups when the page appears and again when
 * booking, not when the page is built.
 */
using static com.albedex.fendaria.Core.APPWorkSpace;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Logs;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace com.albedex.fendaria.Pages;

public partial class PageDishesDayLunchNewBasket : ContentPage
{
    /// <summary>
    /// Supplies IDMenu for the booking request, so it must be non-null by the time the book button
    /// is pressed.
    /// </summary>
    IdMenu ItemSelected = null;
    DateTime date;
    string service;
    public List<DishGroupFilter> DishesGroupFilter;
    public List<DishGroup> DishesGroup;
    public MenuItemDayLunch pMenu;
    public SupplyPointDayLunch pSupply;

    /// <summary>
    /// The constructor only stores its arguments. Filtering of dishes waits until OnAppearing.
    /// </summary>
    public PageDishesDayLunchNewBasket(IdMenu selectedItem, DateTime _date, string _service, SupplyPointDayLunch _pSupply, List<DishGroup> dishesGroup, MenuItemDayLunch menu)
    {
        InitializeComponent();
        // Handlers are attached after InitializeComponent, which creates the buttons they are
        // attached to.
        AttachEvents();
        ItemSelected = selectedItem;
        date = _date;
        service = _service;
        pSupply = _pSupply;
        this.DishesGroup = dishesGroup;
        this.pMenu = menu;

    }
    private void AttachEvents()
    {
        btnCancel.Clicked += btnCancel_Clicked;
        btnBook.Clicked += btnBook_Clicked;
    }

    private async void btnBook_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageDishesDayLunch", "btnBook_Clicked", Logs.Entities.UserEventType.user_action);

        // The IDs of dishes marked Selected are collected across every group. A dish whose
        // description is "Nulla" is left out even when selected, so a group holding only that
        // choice adds nothing.
        List<String> id_dishes = new List<String>();
        for (int i = 0; i < DishesGroup.Count; i++)
        {
            for (int j = 0; j < DishesGroup[i].Dishes.Count; j++)
            {
                if (DishesGroup[i].Dishes[j].Selected && DishesGroup[i].Dishes[j].piattoDesc != "Nulla")
                {
                    id_dishes.Add(DishesGroup[i].Dishes[j].piattoID);
                }
            }
        }
        // With nothing collected, the user gets an alert and no request is created.
        if (id_dishes.Count == 0)
        {
            await DisplayAlert("", "Per prenotare devi selezionare almeno un piatto.", "Ok");
        }
        else
        {
            HTTPSetBookingDayLunch newBook = new HTTPSetBookingDayLunch();
            newBook.ServiceId = pMenu.serviceID;
            // Invariant culture keeps each "/" a literal slash, so Replace can strip it and leave
            // an eight-digit yyyyMMdd string.
            newBook.Date = date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture).Replace("/", "");
            newBook.dishes = id_dishes;
            newBook.SupplyPointID = pSupply.ID;
            // The shift comes from a static field on the dish selection page. TurnoID is left
            // unset when no shift was chosen there.
            if (PageDishesDayLunchNew.TurnoSelected != null)
                newBook.TurnoID = PageDishesDayLunchNew.TurnoSelected.Id;
            newBook.IdMenu = ItemSelected.IDMenu;
            if (!string.IsNullOrEmpty(Note.Text))
                newBook.Note = Note.Text;

            // The handler is subscribed before Execute so the completion event cannot be missed.
            newBook.OnComplete += Booking_OnComplete;
            newBook.Execute();
        }
    }

    /// <summary>
    /// The sender is cast back to the request, whose booking property holds the server's answer.
    /// </summary>
    private async void Booking_OnComplete(object sender, EventArgs e)
    {
        HTTPSetBookingDayLunch booking = (HTTPSetBookingDayLunch)sender;


        if (booking.booking.Code)
        {
            await DisplayAlert("AVVISO", "Pasto prenotato", "Ok");
            // These static settings are assigned before the dashboard page is created and pushed.
            pageDashboardDayLunch.WithButtonBack = true;
            pageDashboardDayLunch.DateToSelect = date;
            _ = Navigation.PushAsync(new pageDashboardDayLunch());
        }
        else
        {
            // When an error message is present it is shown in a modal dialog, and the plain
            // MessageShow alert is skipped.
            if (booking.booking.MessageShowError != null)
            {
                await Navigation.PushModalAsync(new dialogShowErrorSetBooking(booking.booking.MessageShowError));
            }
            else
            {
                await DisplayAlert("AVVISO", booking.booking.MessageShow, "Ok");

                // When seats run out, both the dish selection page and this basket page are
                // removed from the stack. The user then lands on the page below them.
                if (booking.booking.SeatsNotAvailable)
                {
                    var navigationStack = Navigation.NavigationStack.ToList();

                    PageDishesDayLunchNew dishesPage = navigationStack.OfType<PageDishesDayLunchNew>().FirstOrDefault();
                    PageDishesDayLunchNewBasket pBasket = navigationStack.OfType<PageDishesDayLunchNewBasket>().FirstOrDefault();

                    Navigation.RemovePage(dishesPage);
                    Navigation.RemovePage(pBasket);
                }
            }
        }
    }

    private void btnCancel_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageDishesDayLunch", "btnCancel_Clicked", Logs.Entities.UserEventType.user_action);
        // The pop is not awaited and leads back to the page that pushed this basket.
        this.Navigation.PopAsync();
    }

    protected override void OnAppearing()
    {
        // The list is rebuilt on every appearance, so selection changes made on other pages are
        // picked up. New DishGroup objects are created, but they hold the same dish items.
        base.OnAppearing();
        Note.IsVisible = UserConfig.ActiveNote;

        var groupedDishes = new List<DishGroup>();
        foreach (var group in this.DishesGroup)
        {
            var filteredDishes = group.Dishes
                .Where(d => d.Selected && d.piattoDesc != "Nulla")
                .ToList();

            if (filteredDishes.Any())
            {
                groupedDishes.Add(new DishGroup
                {
                    Id = group.Id,
                    Description = group.Description,
                    Dishes = filteredDishes
                });
            }
        }

        // Imposta il nuovo ItemsSource con solo i gruppi che hanno piatti selezionati
        primi.ItemsSource = groupedDishes;
    }

    /// <summary>
    /// Uses the same filter as OnAppearing and is public so it can be triggered without the page
    /// reappearing.
    /// </summary>
    public void RefreshGroupedDishes()
    {
        // Filtra i piatti selezionati nei gruppi
        var groupedDishes = new List<DishGroup>();
        foreach (var group in this.DishesGroup)
        {
            var filteredDishes = group.Dishes
                .Where(d => d.Selected && d.piattoDesc != "Nulla")
                .ToList();

            if (filteredDishes.Any())
            {
                groupedDishes.Add(new DishGroup
                {
                    Id = group.Id,
                    Description = group.Description,
                    Dishes = filteredDishes
                });
            }
        }

        // Imposta il nuovo ItemsSource con solo i gruppi che hanno piatti selezionati
        primi.ItemsSource = groupedDishes;

    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }
}
