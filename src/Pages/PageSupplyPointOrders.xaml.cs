/*
 * Shows the orders of supply points for a date range and an optional supply point, with their
 * count and total value. Each load builds a new HTTP request from the current filter fields. Its
 * completion handler stores the result and calls UpdateUI, which rebuilds the filter button
 * labels, the empty-state panel, the totals and the list on the main thread. The modal pickers
 * receive this page through its filter interfaces and call SetDateFilter or SetSupplyPointFilter,
 * which store the new filter and reload.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;
using System;

namespace com.albedex.fendaria.Pages;

public partial class PageSupplyPointOrders : ContentPage, IPageDateRangeFilter, IPageSupplyPointFilter
{
    /// <summary>
    /// Starts as an empty list so UpdateUI can read Count before any response has arrived.
    /// </summary>
    List<OrderItem> pOrders = new List<OrderItem>();
    OrderItem pSelectedOrder;
    SupplyPointItem pSupplyPoint;
    /// <summary>
    /// A null bound leaves that side of the range open; when both bounds are null the button reads
    /// "&lt;tutte le date&gt;".
    /// </summary>
    DateTime? pOrderFrom;
    DateTime? pOrderTo;

    public PageSupplyPointOrders()
    {
        InitializeComponent();
        AttachEvents();
        // Both bounds start at today, so the first load covers a single day.
        pOrderFrom = DateTime.Today;
        pOrderTo = DateTime.Today;
        // For the "Esercente" role the supply point filter is preselected from the login data.
        if (APPWorkSpace.UserConfig.RoleName == "Esercente")
        {
            pSupplyPoint = LoginData.GetCurrentSupplyPoint();
        }
    }
    /// <summary>
    /// Navigation events are routed into the disappearing and appearing overrides, so navigating
    /// back to this page reloads with the current filters.
    /// </summary>
    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        OnDisappearing();
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        OnAppearing();
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The supply point filter button is shown only for the "Esercente" role.
        btnFilterSupplyPoints.IsVisible = APPWorkSpace.UserConfig.RoleName == "Esercente";
        LoadOrders();

    }
    private void AttachEvents()
    {
        btnFilterDate.Clicked += btnFilterDate_Clicked;
        btnFilterSupplyPoints.Clicked += btnFilterSupplyPoints_Clicked;
        btnBack.Clicked += BtnBack_Clicked;
    }

    void BtnBack_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageSupplyPointOrders", "BtnBack_Clicked", UserEventType.user_action);
        Navigation.PopAsync();
    }

    private void btnFilterSupplyPoints_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageSupplyPointOrders", "btnFilterSupplyPoints_Clicked", UserEventType.user_action);
        // The picker gets this page as its callback target and reports the choice through
        // SetSupplyPointFilter.
        Navigation.PushModalAsync(new PagePickerSupplyPoints(this));
    }

    private void btnFilterDate_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageSupplyPointOrders", "btnFilterDate_Clicked", UserEventType.user_action);
        Navigation.PushModalAsync(new PagePickerDate(this));
    }

    void LoadOrders()
    {
        // Each load uses a new request object, so its handlers are attached only to that instance.
        HTTPGetSupplyPointsOrders _Http = new HTTPGetSupplyPointsOrders();
        _Http.From = pOrderFrom;
        _Http.To = pOrderTo;
        if (pSupplyPoint != null)
        {
            _Http.SupplyPointId = pSupplyPoint.ID;
        }
        _Http.OnError += HttpGetOrders_OnError;
        _Http.OnComplete += HttpGetOrders_OnComplete;
        _Http.Execute();
    }

    private void HttpGetOrders_OnError(object sender, EventArgs e)
    {
        DisplayAlert("Errore caricamento", "Non sono riuscito a caricare le informazioni richieste", "OK");
    }

    private void HttpGetOrders_OnComplete(object sender, EventArgs e)
    {
        // The cast holds because this handler is attached only to HTTPGetSupplyPointsOrders
        // requests.
        HTTPGetSupplyPointsOrders _Http = (HTTPGetSupplyPointsOrders)sender;
        pOrders = _Http.Result;
        UpdateUI();
    }

    void UpdateUI()
    {
        // The request callbacks may run off the UI thread, so every control update is marshalled
        // to the main thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (!pOrderFrom.HasValue && !pOrderTo.HasValue)
            {
                btnFilterDate.Text = "<tutte le date>";
            }
            else
            {
                string _Testo = "";
                if (pOrderFrom.HasValue && pOrderTo.HasValue)
                {
                    // Equal bounds show a single day, as "Oggi" when it is today and as dd/MM/yyyy
                    // otherwise; different bounds show "dd/MM - dd/MM" without the year.
                    if (pOrderFrom == pOrderTo)
                    {
                        if (pOrderFrom == DateTime.Today)
                        {
                            _Testo += "Oggi";
                        }
                        else
                        {
                            _Testo += pOrderFrom.Value.ToString("dd/MM/yyyy");
                        }
                    }
                    else
                    {
                        _Testo += pOrderFrom.Value.ToString("dd/MM") + " - " + pOrderTo.Value.ToString("dd/MM");
                    }
                }
                else
                {
                    if (pOrderFrom.HasValue)
                    {
                        _Testo += "Dal:" + pOrderFrom.Value.ToString("dd/MM");
                    }
                    if (pOrderTo.HasValue)
                    {
                        if (String.IsNullOrEmpty(_Testo))
                        {
                            _Testo += " ";
                        }
                        _Testo += "Al:" + pOrderTo.Value.ToString("dd/MM");
                    }

                }
                btnFilterDate.Text = _Testo;

            }
            if (pSupplyPoint == null)
            {
                btnFilterSupplyPoints.Text = "<tutti i PdV>";
            }
            else
            {
                btnFilterSupplyPoints.Text = pSupplyPoint.Title;
            }
            panelNoOrders.IsVisible = pOrders.Count == 0;

            // After the loop _Counts equals pOrders.Count, and _Totals is the sum of each order's
            // Value.
            int _Counts = 0;
            double _Totals = 0;
            for (int i = 0; i < pOrders.Count; i++)
            {
                _Totals += pOrders[i].Value;
                _Counts += 1;
            }
            lblCounts.Text = _Counts.ToString();
            // The "#,##0.00" format uses the current culture's separators and always shows two
            // decimals.
            lblTotals.Text = _Totals.ToString("#,##0.00") + " €";
            lvOrders.ItemsSource = pOrders;
        });
    }
    void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        if (e.Item == null)
        {
            return;
        }
        // The selection is cleared after storing the order so the same row can be tapped again.
        pSelectedOrder = (OrderItem)e.Item;
        ((ListView)sender).SelectedItem = null;
    }

    public void SetDateFilter(DateTime? from, DateTime? to)
    {
        pOrderFrom = from;
        pOrderTo = to;
        LoadOrders();
        // UpdateUI runs before the response arrives, so the labels show the new filter with the
        // previous orders until completion calls UpdateUI again.
        UpdateUI();
    }

    public void SetSupplyPointFilter(SupplyPointItem Item)
    {
        pSupplyPoint = Item;
        LoadOrders();
        UpdateUI();
    }

    /// <summary>
    /// The pickers read these members: the title and description text, and the current bounds as
    /// their starting values.
    /// </summary>
    public bool SupportReset => true;

    public string FilterTitle => "FILTRO PUNTO VENDITA ";

    public string FilterDescription => "Seleziona il punto vendita per la quale vuoi vedere gli ordini";

    public DateTime? CurrentFrom => pOrderFrom;

    public DateTime? CurrentTo => pOrderTo;
}
