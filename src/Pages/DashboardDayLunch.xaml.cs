/*
 * Code-behind for a flyout page that only loads its XAML layout.
 */
using Microsoft.Maui.Controls;

namespace com.albedex.fendaria.Pages;

public partial class DashboardDayLunch : FlyoutPage
{
	public DashboardDayLunch()
	{
        InitializeComponent();
    }
}
