/*
 * Runs a day-lunch booking page: on appearing it fetches the supply points and turns for the given
 * service and date, lists the points, and after a point is picked either lists the turns that
 * serve it or moves straight to menu choice. Picking a menu, directly or from the menu panel,
 * pushes a dishes page with the chosen point, menu, turn, date and service. The fields pSupply,
 * TurnoSelected and pMenus carry choices between handlers, so a point must be chosen before a turn
 * or menu. A second path loads a menu's dish groups, collects the selected dishes, posts a booking
 * and closes the page.
 */
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Logs.Entities;
using com.albedex.fendaria.Logs;

namespace com.albedex.fendaria.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]

public partial class PageSupplyPointsDayLunch : ContentPage
{
    /// <summary>
    /// Sent as the id of the supply-point request and passed to the menu request and the dishes
    /// page.
    /// </summary>
    private string service;
    private List<SupplyPointDayLunch> _listPoints;
    /// <summary>
    /// Filled only by Sp_OnComplete and filtered per point in Points_ItemSelected.
    /// </summary>
    private List<Turni> _listTurni;
    public SupplyPointDayLunch pSupply;
    public List<DishGroup> dishGroups;
    public IdMenu pMenus;
    public MenuItemDayLunch pMenu;
    /// <summary>
    /// Stays null when the chosen point has no turns, and the dishes page then receives that null.
    /// </summary>
    public Turni TurnoSelected {get; set;}
    public DateTime date { get; set; }
    
    public PageSupplyPointsDayLunch(string service, DateTime date)
    {
        // Must run before AttachEvents, since it creates the controls that get subscribed.
        InitializeComponent();
        this.date = date;
        AttachEvents();
        this.service = service;
    }

    private void AttachEvents()
    {
        btnAnnulla.Clicked += BtnAnnulla_Clicked;
        points.ItemSelected += Points_ItemSelected;
        turni.ItemSelected += Turni_ItemSelected;
        btnCancel.Clicked += BtnCancel_Clicked;
        btnBook.Clicked += BtnBook_Clicked;
        lstMenus.ItemSelected += LstMenus_ItemSelected;
        btnCancelMenu.Clicked += BtnCancelMenu_Clicked;
    }
    /// <summary>
    /// Relies on pSupply set by Points_ItemSelected; with more than one menu it shows the menu
    /// panel, otherwise it opens the dishes page with the first menu.
    /// </summary>
    private async void Turni_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        if (turni.SelectedItem != null)
        {
            TurnoSelected = turni.SelectedItem as Turni;
            if(pSupply.Menus.Count > 1)
            {
                panelMenu.IsVisible = true;
                scMenu.IsVisible = true;
                lblRist.Text = pSupply.Description;
                lstMenus.ItemsSource = pSupply.Menus;
            }
            else
            {
                pMenus = pSupply.Menus[0];
                OpenDishesDayLunch();
            }
        }
        // Clearing the selection lets the same row be tapped again; the null-selection event this
        // raises is skipped by the check above.
        turni.SelectedItem = null;
    }
    private void BtnCancelMenu_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageSupplyPointsDayLunch), nameof(BtnCancelMenu_Clicked), UserEventType.user_action);
        Menu.IsVisible = false;
        btnBook.IsVisible = false;
        btnCancelMenu.IsVisible = false;
        btnCancel.IsVisible = true;      
    }
    /// <summary>
    /// Requests the dish groups of one menu for this page's date and service; the result arrives in
    /// Menu_OnComplete.
    /// </summary>
    private void StartHTTPMenu(IdMenu pMenus)
    {
        HTTPGetMenuDayLunch menu = new HTTPGetMenuDayLunch
        {
            id = pMenus.IDMenu.ToString(),
            date = date,
            services = service,
        };
        menu.OnComplete += Menu_OnComplete;
        menu.Execute();
    }
    private void LstMenus_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        if (lstMenus.SelectedItem != null)
        {
            HonestlyticsManager.RegisterEvent(nameof(PageSupplyPointsDayLunch), nameof(LstMenus_ItemSelected), UserEventType.user_action);
            pMenus = (IdMenu)lstMenus.SelectedItem;
            OpenDishesDayLunch();
        }
            lstMenus.SelectedItem = null;
    }
    private async void BtnBook_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageSupplyPointsDayLunch), nameof(BtnBook_Clicked), UserEventType.user_action);
        List<string> list = new List<string>();
        // Keeps ids of selected dishes in every group but skips the "Nulla" placeholders added by
        // Menu_OnComplete, so picking only placeholders counts as no choice.
        for (int i = 0; i < dishGroups.Count; i++)
        {
            for (int j = 0; j < dishGroups[i].Dishes.Count; j++)
            {
                if (dishGroups[i].Dishes[j].Selected)
                {
                    if(dishGroups[i].Dishes[j].piattoDesc!= "Nulla")
                        list.Add(dishGroups[i].Dishes[j].piattoID);
                }
            }
        }
        if (list.Count == 0)
        {
            await this.DisplayAlert("", "Per prenotare devi selezionare almeno un piatto.", "Ok");
            return;
        }
        HTTPSetBookingDayLunch httpsetBookingDayLunch = new HTTPSetBookingDayLunch();
        httpsetBookingDayLunch.ServiceId = pMenu.serviceID;
        // Formats with the invariant culture, then strips the slashes, giving an eight-digit
        // yyyyMMdd string.
        httpsetBookingDayLunch.Date = this.date.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture).Replace("/", "");
        httpsetBookingDayLunch.dishes = list;
        httpsetBookingDayLunch.SupplyPointID = pSupply.ID;
        // pMenu comes from the menu response and pMenus from the user's menu choice, so both must
        // be set before booking.
        httpsetBookingDayLunch.IdMenu = pMenus.IDMenu;
        if (!String.IsNullOrEmpty(this.Note.Text))
        {
            httpsetBookingDayLunch.Note = this.Note.Text;
        }
        httpsetBookingDayLunch.OnComplete += Booking_OnComplete;
        httpsetBookingDayLunch.Execute();
    }
    /// <summary>
    /// Checks the success flag first, then a structured error with title and description, else the
    /// plain message; the page is popped whatever the outcome.
    /// </summary>
    private async void Booking_OnComplete(object sender, EventArgs e)
    {
        HTTPSetBookingDayLunch http = (HTTPSetBookingDayLunch)sender;
        if (http.booking.Code)
        {
            await this.DisplayAlert($"AVVISO", $"Pasto prenotato", "Ok");
        }
        else if (http.booking.MessageShowError != null)
        {
            await this.DisplayAlert($"{http.booking.MessageShowError.Title}", $"{http.booking.MessageShowError.Description}", "Ok");
        }
        else
        {
            await this.DisplayAlert($"AVVISO", $"{http.booking.MessageShow}", "Ok");
        }
        this.Navigation.PopAsync();
    }
    private void BtnCancel_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageSupplyPointsDayLunch), nameof(BtnCancel_Clicked), UserEventType.user_action);
        lblRist.Text = "";
        panelMenu.IsVisible = false;
        primi = null;
    }
    private async void Points_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        if (points.SelectedItem != null)
        {
            pSupply = (SupplyPointDayLunch)points.SelectedItem;
            HonestlyticsManager.RegisterEvent(nameof(PageSupplyPointsDayLunch), nameof(Points_ItemSelected), UserEventType.user_action);
            // Keeps only turns listing the chosen point and stores that point's entry in
            // SelectedSupplyPoint on the shared Turni objects; First cannot fail because Where
            // already required a match.
            List<Turni> turniFiltrati = _listTurni
                .Where(t => t.SupplyPoints.Any(sp => sp.SupplyPointId == pSupply.ID)) // Filtra per SupplyPointId
                .Select(t =>
                {
                    t.SelectedSupplyPoint = t.SupplyPoints.First(sp => sp.SupplyPointId == pSupply.ID); // Recupera il TurnoSupplyPoint corrispondente
                    return t;
                })
                .ToList();
            // With no turn for this point, menu choice follows at once with no turn.
            if (turniFiltrati == null || turniFiltrati.Count == 0)
            {
                TurnoSelected = null;
                if (pSupply.Menus.Count > 1)
                {
                    panelMenu.IsVisible = true;
                    scMenu.IsVisible = true;
                    lblRist.Text = pSupply.Description;
                    lstMenus.ItemsSource = pSupply.Menus;
                }
                else
                {
                    pMenus = pSupply.Menus[0];
                    OpenDishesDayLunch();
                }
            }
            else
            {
                // Swaps the point list for the turn list; BtnAnnulla_Clicked reverses this.
                points.IsVisible = false;
                turni.IsVisible = true;
                viewTitle.Text = $"Seleziona il Turno";
                turni.ItemsSource = turniFiltrati;
            }
        }
        points.SelectedItem = null;
    }

    /// <summary>
    /// APPWorkSpace.DetailedMenuPage chooses between two dishes pages taking the same arguments.
    /// </summary>
    private void OpenDishesDayLunch()
    {
        if (APPWorkSpace.DetailedMenuPage)
        {
            this.Navigation.PushAsync(new PageDishesDayLunchNew(pMenus, date, service, pSupply, TurnoSelected));
            return;
        }
        this.Navigation.PushAsync(new PageDishesDayLunch(pMenus, date, service, pSupply, TurnoSelected));
    }

    private void Menu_OnComplete(object sender, EventArgs e)
    {
        Menu.IsVisible = true;
        btnBook.IsVisible = true;
        HTTPGetMenuDayLunch http = (HTTPGetMenuDayLunch)sender;
        dishGroups = http.servicesDetails;
        pMenu = http.pMenuServices;
        // Appends to each group a "Nulla" placeholder so nothing can be picked from it; it copies
        // the first dish's Description (the loop breaks after one pass) and leaves Description
        // unset for an empty group.
        for (int i = 0; i < dishGroups.Count; i++)
        {
            ServiceDetail serviceDetail = new ServiceDetail();
            serviceDetail.piattoDesc = "Nulla";
            for(int z = 0; z< dishGroups[i].Dishes.Count;z++)
            {
                serviceDetail.Description = dishGroups[i].Dishes[z].Description;
                break;
            }
            dishGroups[i].Dishes.Add(serviceDetail);
        }
        primi.ItemsSource = dishGroups;
    }

    private void BtnAnnulla_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageSupplyPointsDayLunch),nameof(BtnAnnulla_Clicked), UserEventType.user_action);
        // Acts as back: from the turn list it returns to the point list, otherwise it closes the
        // page.
        if (turni.IsVisible)
        {
            turni.ItemsSource = null;
            turni.IsVisible = false;
            viewTitle.Text = $"Seleziona il Punto di Consumo";
            points.IsVisible = true;
        }
        else
        {
            this.Navigation.PopAsync();
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (APPWorkSpace.UserConfig.ActiveNote)
        {
            Note.IsVisible = true;
        }
        // Runs on every appearance, including return from the dishes page, so points are refetched
        // and the lists reset each time.
        HTTPGetSypplyPointDayLunch http = new HTTPGetSypplyPointDayLunch
        {
            id = service,
            date = date,
        };
        http.OnComplete += Sp_OnComplete;
        http.Execute();
    }

    private async void Sp_OnComplete(object sender, EventArgs e)
    {
        HTTPGetSypplyPointDayLunch http = (HTTPGetSypplyPointDayLunch)sender;
        _listPoints = http.points;
        _listTurni = http.Turni;
        viewTitle.Text = $"Seleziona il Punto di Consumo";
        // With no points the user is alerted and the page closes.
        if (_listPoints.Count == 0)
        {
            await this.DisplayAlert("AVVISO", "Impossibile prenotare, nessun punto di erogazione abilitato per questo giorno", "Continua");
            this.Navigation.PopAsync();
            return;
        }
        points.IsVisible = true;
        turni.ItemsSource = null;
        points.ItemsSource = _listPoints;
    }
}
