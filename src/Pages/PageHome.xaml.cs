namespace com.albedex.fendaria.Pages;

/// <summary>The EASY_LUNCH root page of the dashboard's navigation page; the menu opens the functions.</summary>
public partial class PageHome : ContentPage
{
    public PageHome()
    {
        InitializeComponent();
    }
}
