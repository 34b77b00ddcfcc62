/*
 * Code-behind for the flyout menu page; the constructor loads its XAML layout.
 */
namespace com.albedex.fendaria.Pages.PasswordOptionsDayLunch;

public partial class DLMasterPassword : FlyoutPage
{
    public DLMasterPassword()
    {
        InitializeComponent();
    }
}
