/*
 * Shows the orders in a date range in one of two views: every order, or orders grouped by value
 * with their quantities summed. A supply point filter and a state filter can narrow the orders.
 * Modal picker pages return filter changes through the three filter interfaces, and each change
 * stores the new filter and calls LoadOrders. The HTTP completion handler replaces the order
 * lists, rebuilds the state choices, groups the orders and calls UpdateUI. UpdateUI refreshes the
 * filter buttons, the empty panels, the list sources and the count and total labels on the main
 * thread.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.ApplicationModel;

namespace com.albedex.fendaria.Pages;

public partial class PageSupplyPointOrders2 : ContentPage, IPageDateRangeFilter, IPageSupplyPointFilter, IPageStateFilter
{
 
    /// <summary>
    /// Orders as last received, after the state filter has been applied; shown by lvOrders in the
    /// all-orders view.
    /// </summary>
    private List<OrderItem> pOrders = new List<OrderItem>();
    /// <summary>
    /// After CompattaOrdini this holds one order per distinct Value; shown by lvOrdersCT in the
    /// grouped view.
    /// </summary>
    private List<OrderItem> pOrdersCalculated = new List<OrderItem>();
    private OrderItem pSelectedOrder;

    /// <summary>
    /// True while the grouped view is shown, and UpdateUI uses it to choose which list and labels
    /// to fill.
    /// </summary>
    private bool OrdersCalculetedTotals;
    /// <summary>
    /// Maps each Value to the first order found with that Value, which also carries the summed
    /// QtyTotal.
    /// </summary>
    private Dictionary<double, OrderItem> dicCalculatedTotals;

    /// <summary>
    /// Null means no supply point filter, so LoadOrders sends no SupplyPointId.
    /// </summary>
    private SupplyPointItem pSupplyPoint;

    /// <summary>
    /// Either bound may be null, and UpdateUI then shows a one-sided or open range on the date
    /// button.
    /// </summary>
    private DateTime? pOrderFrom;
    private DateTime? pOrderTo;

    private bool isStateFilter;
    /// <summary>
    /// The chosen state, or null for all states; SetStateFilter turns the TUTTI entry back into
    /// null.
    /// </summary>
    private OrderState ItemSelected = null;
    /// <summary>
    /// State choices handed to PagePickerState, rebuilt after every load with TUTTI first.
    /// </summary>
    List<OrderState> States = new List<OrderState>();

    public PageSupplyPointOrders2()
	{
		InitializeComponent();
        AttachEvents();

        // Both bounds start at today, so the first load asks for today's orders and the date
        // button reads Oggi.
        pOrderFrom = DateTime.Today;
        pOrderTo = DateTime.Today;
        // A user with this role is limited from the start to the supply point of the current
        // login.
        if (APPWorkSpace.UserConfig.RoleName == "Esercente")
        {
            pSupplyPoint = LoginData.GetCurrentSupplyPoint();
        }
    }

    public DateTime? CurrentFrom { get { return pOrderFrom; } }
    public DateTime? CurrentTo { get { return pOrderTo; } }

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

        // The supply point filter button is shown only for the Esercente role.
        btnFilterSupplyPoints.IsVisible = APPWorkSpace.UserConfig.RoleName == "Esercente";
        // When a state is selected no reload happens here, because SetStateFilter already calls
        // LoadOrders when the state picker returns.
        if (ItemSelected == null)
        {
            LoadOrders();
        }
    }

    private void AttachEvents()
    {
        btnFilterDate.Clicked += btnFilterDate_Clicked;
        btnFilterSupplyPoints.Clicked += btnFilterSupplyPoints_Clicked;
        btnState.Clicked += btnState_Clicked;
        btnBack.Clicked += BtnBack_Clicked;
        btnCalculatedTotals.Clicked += btnCalculatedTotals_Clicked;
        btnAllOrder.Clicked += btnAllOrder_Clicked;
    }


    /// <summary>
    /// Switches to the all-orders view and redraws from the data already loaded, without a new
    /// request.
    /// </summary>
    private void btnAllOrder_Clicked(object sender, EventArgs e)
    {
        btnAllOrder.BackgroundColor = Colors.DarkGreen;
        btnCalculatedTotals.BackgroundColor = Colors.LightGray;
        gridCalculatedTotals.IsVisible  =false;
        gridAll.IsVisible = true;
        OrdersCalculetedTotals = false;
        UpdateUI();
    }

    private void btnCalculatedTotals_Clicked(object sender, EventArgs e)
    {
        btnAllOrder.BackgroundColor = Colors.LightGray;
        btnCalculatedTotals.BackgroundColor = Colors.DarkGreen;
        gridCalculatedTotals.IsVisible = true;
        gridAll.IsVisible = false;
        OrdersCalculetedTotals = true;
        UpdateUI();
    }

    private void BtnBack_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageSupplyPointOrders2", "BtnBack_Clicked", UserEventType.user_action);
        Navigation.PopAsync();
    }

    private void btnState_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageSupplyPointOrders2", "btnState_Clicked", UserEventType.user_action);
        // The picker receives this page and the current States list, and its choice comes back
        // through SetStateFilter.
        Navigation.PushModalAsync(new PagePickerState(this, States));
    }

    private void btnFilterSupplyPoints_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageSupplyPointOrders2", "btnFilterSupplyPoints_Clicked", UserEventType.user_action);
        Navigation.PushModalAsync(new PagePickerSupplyPoints(this));
    }

    private void btnFilterDate_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageSupplyPointOrders2", "btnFilterDate_Clicked", UserEventType.user_action);
        Navigation.PushModalAsync(new PagePickerDate(this));
    }
   
    /// <summary>
    /// Each call creates a new request with its own handlers. The results are handled in
    /// HttpGetOrders_OnComplete.
    /// </summary>
    private void LoadOrders()
    {
        HTTPGetSupplyPointsOrders httpGetOrders = new HTTPGetSupplyPointsOrders();
        httpGetOrders.From = pOrderFrom;
        httpGetOrders.To = pOrderTo;
        if (pSupplyPoint != null)
        {
            httpGetOrders.SupplyPointId = pSupplyPoint.ID;
        }

        httpGetOrders.OnError += HttpGetOrders_OnError;
        httpGetOrders.OnComplete += HttpGetOrders_OnComplete;
        httpGetOrders.Execute();
    }

    private void HttpGetOrders_OnError1(object sender, EventArgs e)
    {
        DisplayAlert("Errore caricamento", "Non sono riuscito a caricare le informazioni richieste", "OK");
    }

    private void HttpGetOrders_OnError(object sender, EventArgs e)
    {
        DisplayAlert("Errore caricamento", "Non sono riuscito a caricare le informazioni richieste", "OK");
    }

    /// <summary>
    /// The sender is the request that finished, and its Result replaces pOrders.
    /// </summary>
    private void HttpGetOrders_OnComplete(object sender, EventArgs e)
    {
        HTTPGetSupplyPointsOrders pGetOrders = (HTTPGetSupplyPointsOrders)sender;

        pOrders = pGetOrders.Result;

        // Each distinct State is collected once from all orders before the state filter, so the
        // picker keeps offering every state found in the range.
        Dictionary<string, string> dicStates = new Dictionary<string, string>();

        //Calculated orders
        pOrdersCalculated = new List<OrderItem>();

        for (int i = 0; i < pOrders.Count; i++)
        {
            if (dicStates.ContainsKey(pOrders[i].State) == false)
            {
                dicStates.Add(pOrders[i].State, pOrders[i].State);
            }

            pOrdersCalculated.Add(pOrders[i]);
        }

        // Both lists are filtered by comparing each order's State with the chosen DisplayName.
        // pOrdersCalculated is a separate list, so filtering it leaves pOrders unchanged.
        if (ItemSelected != null)
        {
            pOrdersCalculated = pOrdersCalculated.Where(w => w.State == ItemSelected.DisplayName).ToList();
        }

        if (ItemSelected != null)
        {
            pOrders = pOrders.Where(w => w.State == ItemSelected.DisplayName).ToList();
        }

        // TUTTI always comes first, followed by the states in the order they were first found.
        States.Clear();
        States.Add(new OrderState() { DisplayName = "TUTTI" });
        foreach (var item in dicStates.Values)
        {
            States.Add(new OrderState() { DisplayName = item });
        }
        CompattaOrdini();
        UpdateUI();
    }

    /// <summary>
    /// Groups pOrdersCalculated by exact Value. For example, orders with Value 5 and Qty 2, Value 5
    /// and Qty 3, and Value 7.5 and Qty 1 give two entries: the first Value 5 order with QtyTotal 5
    /// and the Value 7.5 order with QtyTotal 1.
    /// </summary>
    private void CompattaOrdini()
    {
        dicCalculatedTotals = new Dictionary<double, OrderItem>();

        for (int i=0;i< pOrdersCalculated.Count; i++)
        {
            OrderItem currentOrder = pOrdersCalculated[i];
            if (dicCalculatedTotals.ContainsKey(currentOrder.Value))
            {
                dicCalculatedTotals[currentOrder.Value].QtyTotal += currentOrder.Qty;
            }else
            {
                // The first order with a given Value becomes the accumulator, so its own QtyTotal
                // is overwritten; this is the same object that pOrders holds.
                currentOrder.QtyTotal = currentOrder.Qty;

                dicCalculatedTotals.Add(currentOrder.Value, currentOrder);
            }
        }

        // The list is refilled with the grouped orders, one per distinct Value.
        pOrdersCalculated.Clear();
        foreach (var item in dicCalculatedTotals.Values)
        {
            pOrdersCalculated.Add(item);
        }
    }

    /// <summary>
    /// All of this work is posted through BeginInvokeOnMainThread, so the method can be called from
    /// the request's completion handler whatever thread that runs on.
    /// </summary>
    private void UpdateUI()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Date button text: no bounds gives <tutte le date>. Equal bounds give Oggi for today
            // or otherwise the full date. Different bounds give both as day/month joined by a
            // dash, and a single bound gives Dal: or Al: with day/month.
            if (pOrderFrom.HasValue == false && pOrderTo.HasValue == false)
            {
                btnFilterDate.Text = "<tutte le date>";
            }
            else
            {
                string dateFilterText = "";

                if (pOrderFrom.HasValue && pOrderTo.HasValue)
                {
                    if (pOrderFrom == pOrderTo)
                    {
                        if (pOrderFrom == DateTime.Today)
                        {
                            dateFilterText += "Oggi";
                        }
                        else
                        {
                            dateFilterText += pOrderFrom.Value.ToString("dd/MM/yyyy");
                        }
                    }
                    else
                    {
                        dateFilterText += pOrderFrom.Value.ToString("dd/MM") + " - " + pOrderTo.Value.ToString("dd/MM");
                    }
                }
                else
                {
                    if (pOrderFrom.HasValue)
                    {
                        dateFilterText += "Dal:" + pOrderFrom.Value.ToString("dd/MM");
                    }

                    if (pOrderTo.HasValue)
                    {
                        if (!string.IsNullOrEmpty(dateFilterText))
                        {
                            dateFilterText += " ";
                        }

                        dateFilterText += "Al:" + pOrderTo.Value.ToString("dd/MM");
                    }
                }

                btnFilterDate.Text = dateFilterText;
            }

            if (pSupplyPoint == null)
            {
                btnFilterSupplyPoints.Text = "<tutti i PdV>";
            }
            else
            {
                btnFilterSupplyPoints.Text = pSupplyPoint.Title;
            }

            if (OrdersCalculetedTotals == false)
            {
                if (pOrders == null || pOrders.Count == 0)
                {
                    panelNoOrders.IsVisible = false;
                }
                else
                {
                    panelNoOrders.IsVisible = true;
                }
            }
            else
            {
                if (pOrdersCalculated == null || pOrdersCalculated.Count == 0)
                {
                    panelNoOrdersCT.IsVisible = false;
                }
                else
                {
                    panelNoOrdersCT.IsVisible = true;
                }

            }

            // These two lines set the final visibility of the empty panels, so each panel shows
            // only when its list is empty.
            panelNoOrders.IsVisible = pOrders.Count == 0;
            panelNoOrdersCT.IsVisible = pOrdersCalculated.Count == 0;

            if (OrdersCalculetedTotals == false)
            {
                lvOrders.ItemsSource = pOrders;
            }
            else
            {
                lvOrdersCT.ItemsSource = pOrdersCalculated;
            }



            // Counts pOrders and sums their Value with two decimals and digit grouping. For
            // example, orders of 10, 20 and 1234.5 give 3 and 1,264.50 € with comma grouping.
            int pCount;
            double pTotals;
            if (OrdersCalculetedTotals == false)
            {
                pCount = 0;
                pTotals = 0;

                for (int i = 0; i < pOrders.Count; i++)
                {
                    pTotals += pOrders[i].Value;

                    pCount += 1;
                }

                lblCounts.Text = pCount.ToString();
                lblTotals.Text = pTotals.ToString("#,##0.00") + " €";
            }
            else
            {
                int pCountCT = 0;
                double pTotalsCT = 0;

                for (int i = 0; i < pOrders.Count; i++)
                {
                    pTotalsCT += pOrders[i].Value;

                    pCountCT += 1;
                }

                lblCountsCT.Text = pCountCT.ToString();
                lblTotalsCT.Text = pTotalsCT.ToString("#,##0.00") + " €";
            }


        });
    }

    private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        if (e.Item == null)
            return;

        // The tapped order is stored and the selection is cleared, so the row does not stay
        // highlighted.
        pSelectedOrder = (OrderItem)e.Item;
        ((ListView)sender).SelectedItem = null;
    }
    #region IPageStateFilter


    /// <summary>
    /// A null choice leaves the filter unchanged and loads nothing.
    /// </summary>
    public void SetStateFilter(object itemSelected)
    {
        if (itemSelected != null)
        {
            ItemSelected = (OrderState)itemSelected;
            if (ItemSelected.DisplayName == "TUTTI")
            {
                btnState.Text = "Stato";
                isStateFilter = false;
                ItemSelected = null;
            }
            else
            {
                btnState.Text = ItemSelected.DisplayName;
                isStateFilter = true;
            }
            LoadOrders();
        }
    }

    #endregion

    #region IPageDateRangeFilter

    /// <summary>
    /// UpdateUI shows the new range on the button, and the completion handler calls UpdateUI again
    /// once the new orders arrive.
    /// </summary>
    public void SetDateFilter(DateTime? from, DateTime? to)
    {
        pOrderFrom = from;
        pOrderTo = to;

        LoadOrders();
        UpdateUI();
    }

    #endregion

    #region IPageSupplyPointFilter

    /// <summary>
    /// A null Item removes the supply point filter, and the button then reads &lt;tutti i PdV&gt;.
    /// </summary>
    public void SetSupplyPointFilter(SupplyPointItem Item)
    {
        pSupplyPoint = Item;
        LoadOrders();
        UpdateUI();
    }

    #endregion

    #region Properties
    /// <summary>
    /// SupportReset is always true, and the title and description are fixed text.
    /// </summary>
    public bool SupportReset => true;

    public string FilterTitle => $"FILTRO PUNTO VENDITA ";

    public string FilterDescription => $"Seleziona il punto vendita per la quale vuoi vedere gli ordini";
    #endregion
}
