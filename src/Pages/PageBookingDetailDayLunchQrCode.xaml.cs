/*
 * Shows a booked day's Guid as a full-screen QR code in a modal page that closes when its grid is
 * tapped. On appearing it saves the current screen brightness and raises it to 0.90; on
 * disappearing it restores the saved value.
 */
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Services;
using System;
using Microsoft.Maui.Graphics;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ZXing.Net.Maui;

namespace com.albedex.fendaria.Pages;

public partial class PageBookingDetailDayLunchQrCode : ContentPage
{
	DayBooked day;
	/// <summary>
	/// Read in OnAppearing and written back in OnDisappearing, so it holds 0 until the page first
	/// appears.
	/// </summary>
	float pBrightness;
	TapGestureRecognizer squareGrid_tap = new TapGestureRecognizer();

	public PageBookingDetailDayLunchQrCode(DayBooked day)
	{
		InitializeComponent();
        this.day = day;

		AttachEvents();
	}

	private void AttachEvents()
	{
        gridQrCode.GestureRecognizers.Add(squareGrid_tap);
        squareGrid_tap.Tapped += squareGrid_tap_Tapped;
    }

    private void squareGrid_tap_Tapped(object sender, EventArgs e)
    {
		HonestlyticsManager.RegisterEvent("PageBookingDetailDayLunchQrCode", "CloseModal", com.albedex.fendaria.Logs.Entities.UserEventType.user_action);
        Navigation.PopModalAsync();
    }

    protected override void OnAppearing()
	{
		base.OnAppearing();
        IBrightnessService brightnessService = DependencyService.Get<IBrightnessService>();
		pBrightness = brightnessService.GetBrightness();
		DependencyService.Get<IBrightnessService>().SetBrightness(0.90f);
        // The generator starts hidden with a "-1" value, so it only appears once the real Guid is
        // set.
        qrCode.Value = day.Guid;
		qrCode.IsVisible = true;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        DependencyService.Get<IBrightnessService>().SetBrightness(pBrightness);
    }
}
