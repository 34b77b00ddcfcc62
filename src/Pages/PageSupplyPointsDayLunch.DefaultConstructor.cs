/*
 * Code-behind for the supply page: the constructor only loads the XAML order list, and no
 * BindingContext is assigned here.
 */
using com.albedex.fendaria.Pages.PasswordOptionsDayLunch;

namespace com.albedex.fendaria.Pages;

public partial class PageSupplyPointsDayLunch : ContentPage
{
    public PageSupplyPointsDayLunch()
    {
        this.InitializeComponent();
    }
}
