/*
 * Shows a modal date-range picker over a dimmed backdrop, with both pickers seeded from the parent
 * page's current range. Each button logs a user action, then sends the picked dates, sends nulls
 * or changes nothing, and closes the modal.
 */
using com.albedex.fendaria.Logs.Entities;
using com.albedex.fendaria.Logs;
using Microsoft.Maui.Controls.Xaml;

namespace com.albedex.fendaria.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PagePickerDate : ContentPage
{
    /// <summary>
    /// The parent's current range is read only at construction, and the new range goes back through
    /// SetDateFilter.
    /// </summary>
    IPageDateRangeFilter parentPage;
    public PagePickerDate(IPageDateRangeFilter ParentPage)
	{
        InitializeComponent();
        AttachEvents();

        // Half-transparent black lets the page behind show around the centred frame.
        BackgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);

        this.parentPage = ParentPage;

        // A null bound leaves that picker at its default date, so Apply then sends that date
        // instead of null.
        if (parentPage.CurrentFrom != null) dtFrom.Date = (DateTime)parentPage.CurrentFrom;
        if (parentPage.CurrentTo != null) dtTo.Date = (DateTime)parentPage.CurrentTo;
    }

    private void AttachEvents()
    {
        btnApply.Clicked += btnApply_Clicked;
        btnClose.Clicked += btnClose_Clicked;
        btnSetNullAndClose.Clicked += btnSetNullAndClose_Clicked;
    }

    private void btnSetNullAndClose_Clicked(object? sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PagePickerDate), nameof(btnSetNullAndClose_Clicked), UserEventType.user_action);

        // Null for both bounds clears the parent's filter.
        parentPage.SetDateFilter(null, null);

        // The returned task is not awaited, so the handler returns before the modal finishes
        // closing.
        Navigation.PopModalAsync();
    }

    private void btnApply_Clicked(object? sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PagePickerDate), nameof(btnApply_Clicked), UserEventType.user_action);

        parentPage.SetDateFilter(dtFrom.Date, dtTo.Date);

        Navigation.PopModalAsync();
    }

    private void btnClose_Clicked(object? sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PagePickerDate), nameof(btnClose_Clicked), UserEventType.user_action);

        // Leaves the parent's filter as it was.
        Navigation.PopModalAsync();
    }
}
