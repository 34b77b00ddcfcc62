/*
 * Code-behind for the supply page: the constructor only builds the page's layout, and no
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
