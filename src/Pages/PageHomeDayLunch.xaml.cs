/*
 * The DAY_LUNCH root page after login when the site has newsOnApp: it leads to the news list and
 * to the calendar (opened with its back button, which returns here).
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;

namespace com.albedex.fendaria.Pages;

public partial class PageHomeDayLunch : ContentPage
{
    public PageHomeDayLunch()
    {
        InitializeComponent();

        btnMenu.Clicked += btnMenu_Clicked;
        btnCalendar.Clicked += btnCalendar_Clicked;
        btnNews.Clicked += btnNews_Clicked;
    }

    private void btnMenu_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageHomeDayLunch), "btnMenu_Clicked", UserEventType.user_action);
        App.MenuIsPresented = true;
    }

    private void btnCalendar_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageHomeDayLunch), "btnCalendar_Clicked", UserEventType.user_action);
        ((App)Application.Current).OpenDashboardWithNews();
    }

    private void btnNews_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PageHomeDayLunch), "btnNews_Clicked", UserEventType.user_action);
        Navigation.PushAsync(new NewsPage());
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        lblClient.Text = APPWorkSpace.UserConfig.FullName;
    }
}
