/*
 * Lists the user's configured services, rebinding them on each appearance, and logs every
 * selection change as a user action before clearing the selection.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;

namespace com.albedex.fendaria.Pages;

public partial class pageServicesDayLunch : ContentPage
{
	public pageServicesDayLunch()
	{
		InitializeComponent();
        // Needs the XAML-created lstServices, so it runs after InitializeComponent.
        AttachEvents();
    }

    #region Events Management
    private void AttachEvents()
    {
        this.lstServices.ItemSelected += lstServices_ItemSelected;
    }

    private void lstServices_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(pageServicesDayLunch), nameof(this.lstServices_ItemSelected), UserEventType.user_action);

        // Clearing the selection below raises this event again with a null item, which stops here.
        if (this.lstServices.SelectedItem == null)
            return;

        var selectedItem = (ServiceItem)this.lstServices.SelectedItem;

        this.lstServices.SelectedItem = null;
    }
    #endregion

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Reassigned each time so the list shows the current configuration.
        this.lstServices.ItemsSource = APPWorkSpace.UserConfig.Services;
    }
}
