/*
 * Day options page whose layout only shows a coming-soon label.
 */
namespace com.albedex.fendaria.Pages;

public partial class PageCalendarDay : ContentPage
{
    public PageCalendarDay()
    {
        InitializeComponent();
    }
}
