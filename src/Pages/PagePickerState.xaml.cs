/*
 * Shows a half-transparent modal list of order states. Choosing one passes it to the parent page's
 * state filter and closes the modal, while the close button only closes it. Both actions are
 * logged as user actions first.
 */
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;

namespace com.albedex.fendaria.Pages;

public partial class PagePickerState : ContentPage
{
	private IPageStateFilter parentPage;
	public List<OrderState> States;
	public PagePickerState(IPageStateFilter ParentPage,List<OrderState> states)
	{
		// Required to initialize the components in XAML.
		InitializeComponent();
		AttachEvents();
		// Black at 0.5 alpha lets the underlying page show through.
		this.BackgroundColor = new Color(0, 0, 0, 0.5f);
		parentPage = ParentPage;
		States = states;
		// The list displays the same list object exposed as States.
		this.lstStates.ItemsSource = States;
	}
	private void AttachEvents()
	{
		this.btnClose.Clicked += btnClose_Clicked;
		this.lstStates.ItemSelected += lstStates_ItemSelected;
	}

    private void lstStates_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
		HonestlyticsManager.RegisterEvent(nameof(PagePickerState), nameof(lstStates_ItemSelected), UserEventType.user_action);
        // The selected item is passed untyped as object.
        parentPage.SetStateFilter(this.lstStates.SelectedItem);
        this.Navigation.PopModalAsync();
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
		HonestlyticsManager.RegisterEvent(nameof(PagePickerState), nameof(btnClose_Clicked), UserEventType.user_action);
		this.Navigation.PopModalAsync();
    }
}
