/*
 * Shows one lunch place's details and, when the place has a map pin, puts it on the map; otherwise
 * it hides the map and the navigate button. The constructor copies the item's text fields into the
 * labels and wires both buttons. Each click is logged through HonestlyticsManager before it acts.
 * Back pops the page, and navigate opens the phone's map app with driving directions to the pin's
 * coordinates.
 */
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.Logs;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;

namespace com.albedex.fendaria.Pages;

public partial class PageSupplyPointInfo : ContentPage
{
   
    /// <summary>
    /// Set once in the constructor, then read by OnAppearing and the navigate handler.
    /// </summary>
    SupplyPointItem pSupplyPoint;
    public PageSupplyPointInfo(SupplyPointItem supplyPoint )
	{
		InitializeComponent();
        pSupplyPoint = supplyPoint;
        Title = pSupplyPoint.Title;
        lblTitle.Text =  pSupplyPoint.Title;
        lblDescription.Text = pSupplyPoint.Description;
        lblAddress.Text = pSupplyPoint.Address;
        lblCity.Text = pSupplyPoint.City;
        lblOffert.Text = pSupplyPoint.Offert;
        AttachEvents();
    }

    public void AttachEvents()
    {
        btnOpenInMap.Clicked += BtnOpenInMap_Clicked;
        btnBack.Clicked += BtnBack_Clicked;
    }

    private void BtnBack_Clicked(object? sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(GetType().Name, nameof(BtnBack_Clicked), Logs.Entities.UserEventType.user_action);
        Navigation.PopAsync();
    }

    private async void BtnOpenInMap_Clicked(object? sender, EventArgs e)
    {
        
        HonestlyticsManager.RegisterEvent(GetType().Name, nameof(BtnOpenInMap_Clicked), Logs.Entities.UserEventType.user_action);
        // OnAppearing hides this button when MapPin is null.
        var location = new Location(pSupplyPoint.MapPin.Location.Latitude, pSupplyPoint.MapPin.Location.Longitude);
        var options = new MapLaunchOptions { NavigationMode = NavigationMode.Driving };

        await Map.OpenAsync(location, options);
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        OnDisappearing();
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        // Calls OnAppearing, so the pin-adding code below also runs when the page is navigated to.
        OnAppearing();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // A place without a pin gets no map or navigate button.
        if(pSupplyPoint.MapPin != null)
        {
            mainMap.CustomPins.Clear();
            mainMap.Pins.Clear();
            mainMap.CustomPins.Add(pSupplyPoint.MapPin);
            mainMap.Pins.Add(pSupplyPoint.MapPin);
            // Centers the view on the pin with a 5 km radius.
            mainMap.MoveToRegion(
                MapSpan.FromCenterAndRadius(
                    new Location(pSupplyPoint.MapPin.Location.Latitude, pSupplyPoint.MapPin.Location.Longitude),
                    Distance.FromKilometers(5)));
        }
        else
        {
            mainMap.IsVisible = false;
            btnOpenInMap.IsVisible = false;
        }
        


    }
}
