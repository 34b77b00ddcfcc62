/*
 * Shows the user's orders: each time the page appears it starts an HTTPGetOrders request, and the
 * completion handler stores the returned list in pOrders and binds it to the list view on the main
 * thread. A request error shows an alert, the back button logs a user action and pops the page,
 * and tapping a row records it in pSelectedOrder.
 */
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;

namespace com.albedex.fendaria.Pages;

public partial class PageOrders : ContentPage
{
    private List<OrderItem> pOrders;
    private OrderItem pSelectedOrder;

    public PageOrders()
    {
        InitializeComponent();
        AttachEvents();
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args) 
    {
        base.OnNavigatedFrom(args);
        OnDisappearing();
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args) 
    {
        base.OnNavigatedTo(args);
        OnAppearing();
    }

    protected override void OnAppearing() 
    {
        base.OnAppearing();
        LoadOrders();
    }

    private void LoadOrders() 
    {
        // A fresh request object is built per load, so each load's handlers attach only to that
        // request.
        HTTPGetOrders httpGetOrders = new HTTPGetOrders();
        httpGetOrders.OnError += HttpGetOrders_OnError;
        httpGetOrders.OnComplete += HttpGetOrders_OnComplete;
        httpGetOrders.Execute();
    } 

    private void AttachEvents() 
    {
        btnBack.Clicked += BtnBack_Clicked;
    }

    private void BtnBack_Clicked(object sender, EventArgs e) 
    {
        HonestlyticsManager.RegisterEvent(nameof(PageOrders), nameof(BtnBack_Clicked), UserEventType.user_action);
        Navigation.PopAsync();
    }

    private void HttpGetOrders_OnError(object sender, EventArgs e) 
    {
        DisplayAlert("Errore caricamento", "Non sono riuscito a caricare le informazioni richieste", "OK");
    }

    private void HttpGetOrders_OnComplete(object sender, EventArgs e) 
    {
        // The finished request is read back from sender because LoadOrders keeps no reference to
        // it.
        HTTPGetOrders httpGetOrders = ((HTTPGetOrders)sender);
        pOrders = httpGetOrders.Result;
        UpdateUI();
    }

    private void UpdateUI() 
    {
        // UI properties are set here so they change on the main thread whichever thread raises
        // OnComplete.
        MainThread.BeginInvokeOnMainThread(() => 
        {
            // For example, a result with Count 0 shows the empty-state panel over an empty list.
            panelNoOrders.IsVisible = pOrders.Count == 0;
            lvOrders.ItemsSource = pOrders;
        });
    }

    private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // A null item leaves the previous pSelectedOrder unchanged.
        if (e.Item == null)
        {
            return;
        }
        // The selection is cleared right after storing the order, so the tapped row does not stay
        // highlighted.
        pSelectedOrder = (OrderItem)e.Item;
        ((ListView)sender).SelectedItem = null;
    }
}
