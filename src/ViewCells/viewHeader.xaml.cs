/*
 * Wires a tap on the back image to pop one page from navigation, and passes Title and
 * BackIsVisible straight through to the XAML controls.
 */
using System;
using Microsoft.Maui.Controls;

namespace com.albedex.fendaria.ViewCells;

public partial class viewHeader : ContentView
{
	public viewHeader()
	{
		InitializeComponent();
		// Needs imgBack, so it must follow InitializeComponent.
		AttachEvents();
	}
	void AttachEvents() {
		imgBack.GestureRecognizers.Add(imgBack_tap);
		imgBack_tap.Tapped += btnBack_Clicked;
	}
	private void btnBack_Clicked(object? sender, EventArgs e)
	{
		Navigation.PopAsync();
	}

	Element pParentPage;
	TapGestureRecognizer imgBack_tap = new TapGestureRecognizer();


	public string Title { get { return lblTitle.Text; } set { lblTitle.Text = value; } }

	public bool BackIsVisible { get { return imgBack.IsVisible; } set { imgBack.IsVisible = value; } }
}
