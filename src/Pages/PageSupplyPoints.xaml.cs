/*
 * Shows supply points either as pins on a map or as a searchable list, switching between the two
 * with a pair of toggle buttons. When the map is visible on appearing, it requests coordinates
 * only; the search button requests full records filtered by the typed text. Both requests share
 * one completion handler, which stores the result in pSupplyPoints and rebuilds the pins and the
 * list together. Tapping a list row or an Android info window stores pSelectedSupplyPoint and
 * opens the detail page. ZoomOnUser centres the map on the user once per page instance, and its
 * cts field is shared with OnDisappearing so that a pending location fix can be cancelled.
 */
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;
using com.albedex.fendaria.MapRender;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using ZXing;
using ZXing.Net.Maui;

namespace com.albedex.fendaria.Pages;

public partial class PageSupplyPoints : ContentPage
{
    #region Private Members
    /// <summary>
    /// Created only when ZoomOnUser has to ask for a fresh fix; kept as a field so OnDisappearing
    /// can cancel that request if the page leaves first.
    /// </summary>
    private CancellationTokenSource cts;
    /// <summary>
    /// Replaced as a whole by each completed request, whichever one it was, and read by UpdateUI
    /// for both the map and the list.
    /// </summary>
    private List<SupplyPointItem> pSupplyPoints;
    /// <summary>
    /// Written just before OpenSupplyPointPage, which passes it to the detail page.
    /// </summary>
    private SupplyPointItem pSelectedSupplyPoint;
    /// <summary>
    /// Captured from the search box at click time and may be null or empty.
    /// </summary>
    private string pSearchText;
    /// <summary>
    /// Starts true and is cleared on the first ZoomOnUser call, so later appearances leave the map
    /// where the user moved it.
    /// </summary>
    private bool pPerformZoomOnUser = true;
    #endregion

    /// <summary>
    /// PageSupplyPoints initialize
    /// </summary>
    public PageSupplyPoints()
    {
        this.InitializeComponent();
        this.AttachEvents();
    }

    /// <summary>
    /// Runs the disappearing logic when the page is navigated away from.
    /// </summary>
    /// <param name="args">The navigation event arguments.</param>
    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);
        // Routes navigation away through OnDisappearing so the location cancellation also runs
        // here.
        this.OnDisappearing();
    }

    /// <summary>
    /// Navigatedto.
    /// </summary>
    /// <param name="args">The args.</param>
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        this.OnAppearing();
    }

    /// <summary>
    /// Called when the element is Appearing.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        if (this.mainMap.IsVisible) // The list mode keeps the buttons that BtnList_Clicked set.
        {
            // Map mode styling: the map button is outlined and the list button filled, the same as
            // BtnMap_Clicked sets.
            this.btnMap.BorderColor = Colors.White;
            this.btnMap.BorderWidth = 1;
            this.btnMap.BackgroundColor = Colors.Transparent;

            this.btnList.BorderWidth = 0;
            this.btnList.BorderColor = Colors.Transparent;
            this.btnList.BackgroundColor = Color.FromHex("#4F8C67");
        }

        if (this.mainMap.IsVisible) // If map is visible, then load supply points.
        {
            // Coordinates only, enough for pins; list mode gets its full records from a search
            // instead.
            this.LoadSupplyPointsForMap();
        }
        // Called on every appearance, but pPerformZoomOnUser makes only the first call do any
        // work.
        this.ZoomOnUser();
    }

    /// <summary>
    /// Attaches the events.
    /// </summary>
    private void AttachEvents()
    {
        this.btnMap.Clicked += BtnMap_Clicked;
        this.btnList.Clicked += BtnList_Clicked;

        this.btnSearch.Clicked += BtnSearch_Clicked;
        this.btnBack.Clicked += BtnBack_Clicked;
    }

    private void BtnBack_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageSupplyPoints), nameof(BtnBack_Clicked), UserEventType.user_action);

        // The returned task is discarded, so the handler returns before navigation finishes.
        _ = this.Navigation.PopAsync(); // Goes to the previous page.
    }

    private void BtnSearch_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageSupplyPoints), nameof(BtnSearch_Clicked), UserEventType.user_action);

        this.pSearchText = this.tbSearch.Text;
        this.SearchSupplyPoints();
    }

    private void BtnList_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageSupplyPoints), nameof(BtnList_Clicked), UserEventType.user_action);

        this.btnMap.BorderWidth = 0;
        this.btnMap.BorderColor = Colors.Transparent;
        this.btnMap.BackgroundColor = Color.FromHex("#4F8C67");

        this.btnList.BorderColor = Colors.White;
        this.btnList.BorderWidth = 1;
        this.btnList.BackgroundColor = Colors.Transparent;

        // Switching to the list fetches nothing; it shows whatever the last request returned until
        // a search runs.
        this.searchLayer.IsVisible = true;
        this.mainMap.IsVisible = false;
    }

    private void BtnMap_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageSupplyPoints), nameof(BtnMap_Clicked), UserEventType.user_action);

        this.btnList.BorderWidth = 0;
        this.btnList.BorderColor = Colors.Transparent;
        this.btnList.BackgroundColor = Color.FromHex("#4F8C67");

        this.btnMap.BorderColor = Colors.White;
        this.btnMap.BorderWidth = 1;
        this.btnMap.BackgroundColor = Colors.Transparent;

        this.mainMap.IsVisible = true;
        this.searchLayer.IsVisible = false;
    }

    private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        if (e.Item == null)
            return;

        // Row taps and pin info-window taps both end in OpenSupplyPointPage through this field.
        this.pSelectedSupplyPoint = (SupplyPointItem)e.Item;
        this.OpenSupplyPointPage();

        //Deselect Item
        ((ListView)sender).SelectedItem = null;
    }
    #region HTTP Requests
    private void LoadSupplyPointsForMap()
    {
        // A new request per call, with the shared handlers attached to that instance only.
        HTTPGetSupplyPoints lHttpRequest = new HTTPGetSupplyPoints();
        lHttpRequest.OnComplete += HttpGetSupplyPoints_OnComplete;
        lHttpRequest.OnError += HttpGetSupplyPoints_OnError;
        lHttpRequest.OnlyLatLng = true;
        lHttpRequest.Execute();
    }
    private void SearchSupplyPoints()
    {
        HTTPGetSupplyPoints lHttpRequest = new HTTPGetSupplyPoints();
        lHttpRequest.OnComplete += HttpGetSupplyPoints_OnComplete;
        lHttpRequest.OnError += HttpGetSupplyPoints_OnError;
        // Full records rather than coordinates, filtered by the captured search text.
        lHttpRequest.OnlyLatLng = false;
        lHttpRequest.SearchText = this.pSearchText;
        lHttpRequest.Execute();
    }
    #endregion
    #region HTTP Requests Callbacks
    private void HttpGetSupplyPoints_OnError(object sender, EventArgs e)
    {
        // The alert is not awaited and nothing is cleared, so the previous results stay on screen.
        DisplayAlert("Errore caricamento", "Non sono riuscito a caricare le informazioni richieste", "OK");
        return;
    }
    private void HttpGetSupplyPoints_OnComplete(object sender, EventArgs e)
    {
        // The sender is the request that finished, and both request kinds land here, so whichever
        // completes last decides what is shown.
        HTTPGetSupplyPoints lRequest = (HTTPGetSupplyPoints)sender;
        this.pSupplyPoints = lRequest.Result;
        this.UpdateUI();
        return;
    }
    #endregion

    private void SupplyPoint_InfoWindowClicked(object sender, EventArgs e)
    {
        // For this event the sender is the supply point item itself, not a map control.
        this.pSelectedSupplyPoint = (SupplyPointItem)sender;
        this.OpenSupplyPointPage();
    }

    private async void ZoomOnUser()
    {
        if(!this.pPerformZoomOnUser)
            return;

        // Cleared before the first await, so an appearance during the lookup cannot start a second
        // one.
        this.pPerformZoomOnUser = false;
        try
        {
            // A cached fix is tried first; only if none exists is a medium-accuracy fix requested
            // with a 10 second limit.
            var lLocation = await Geolocation.GetLastKnownLocationAsync();
            if (lLocation == null)
            {
                GeolocationRequest _GeolocationRequest = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                cts = new CancellationTokenSource();
                lLocation = await Geolocation.GetLocationAsync(_GeolocationRequest, cts.Token);
            }

            if (lLocation != null)
            {
                // Centres the map on the user with a 5 km radius.
                this.mainMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Location(lLocation.Latitude, lLocation.Longitude), Distance.FromKilometers(5)));
            }
        }
        catch (Exception e)
        {
            // Unable to get location
            Console.WriteLine(e.ToString());
        }
    }

    private void OpenSupplyPointPage()
    {
        // Pushes onto the app-wide navigation page rather than this page's own Navigation.
        App.NavigationPage.Navigation.PushAsync(new PageSupplyPointInfo(this.pSelectedSupplyPoint)); // Supply Point page
    }

    private void UpdateUI()
    {
        // Request callbacks may arrive off the UI thread, so all map and list changes are
        // marshalled to the main thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Both pin collections are cleared so pins from an earlier result do not remain.
            this.mainMap.CustomPins.Clear();
            this.mainMap.Pins.Clear();

            foreach (SupplyPointItem lSupplyPointItem in this.pSupplyPoints)
            {
                // Items without a pin are left off the map but still appear in the list through
                // ItemsSource.
                if(lSupplyPointItem.MapPin != null)
                {
                    // The info-window handler is attached only on Android.
                    if (Device.RuntimePlatform == Device.Android) // Android Info Window
                        lSupplyPointItem.InfoWindowClicked += SupplyPoint_InfoWindowClicked;
                    this.mainMap.CustomPins.Add(lSupplyPointItem.MapPin);
                    this.mainMap.Pins.Add(lSupplyPointItem.MapPin);
                }
            }

            // The list is bound to the same collection that produced the pins.
            this.lvSupplyPoins.ItemsSource = this.pSupplyPoints;
        });
    }

    protected override void OnDisappearing() 
    {
        // cts is null when the cached location was enough, so there is then nothing to cancel.
        if (cts != null && !cts.IsCancellationRequested)
        {
            cts.Cancel(); // Cancel location operation
        }
        base.OnDisappearing();
    }
}
