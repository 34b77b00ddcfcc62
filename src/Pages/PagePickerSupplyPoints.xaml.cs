/*
 * A modal picker that loads supply points over HTTP and hands the user's choice back to the page
 * that opened it, through IPageSupplyPointFilter. The constructor reads the title, description and
 * reset support from that parent. Each appearance starts a request; on completion the list is
 * stored and bound to the list view on the main thread. Tapping an item, or the reset button,
 * calls SetSupplyPointFilter and then closes the modal.
 */
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;
using Microsoft.Maui.ApplicationModel;

namespace com.albedex.fendaria.Pages;

public partial class PagePickerSupplyPoints : ContentPage
{
    /// <summary>
    /// Static flag shared by all instances; this page only ever clears it, in OnDisappearing.
    /// </summary>
    public static bool IsPresentedInView { get; set; }

    #region [ Properties ]
    private IPageSupplyPointFilter pParentPage;

    private List<SupplyPointItem> pSupplyPoints { get; set; }
    #endregion

    #region [ PUBLIC ]

    public PagePickerSupplyPoints(IPageSupplyPointFilter ParentPage)
    {
        InitializeComponent();

        AttachEvents();

        // Black at alpha 0.5 lets the underlying page show through the modal.
        BackgroundColor = new Color(0f, 0f, 0f, 0.5f);

        pParentPage = ParentPage;

        // The reset button appears only when the parent says its filter can be cleared.
        btnSetNullAndClose.IsVisible = pParentPage.SupportReset;

        lblFilterTitle.Text = pParentPage.FilterTitle;
        lblFilterDescription.Text = pParentPage.FilterDescription;
    }
    #endregion
    #region [ PRIVATE ]

    private void AttachEvents()
    {
        btnClose.Clicked += btnClose_Clicked;
        btnSetNullAndClose.Clicked += BtnSetNullAndClose_Clicked;
    }


    #endregion
    #region [ EventHandlers ]
    #region [ CONTROLS ]
    private void BtnSetNullAndClose_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PagePickerSupplyPoints), nameof(BtnSetNullAndClose_Clicked), UserEventType.user_action);

        // Passing null clears the parent's filter rather than selecting an item.
        pParentPage.SetSupplyPointFilter(null);
        Navigation.PopModalAsync();
    }


    private void btnClose_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(PagePickerSupplyPoints), nameof(btnClose_Clicked), UserEventType.user_action);

        Navigation.PopModalAsync();
    }
    #endregion

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        // Navigating away is routed through OnDisappearing so the flag is cleared on either path.
        OnDisappearing();
    }

    protected override void OnDisappearing()
    {
        IsPresentedInView = false;
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        // Forwarding to OnAppearing means each of these callbacks starts a new request with its
        // own handler subscriptions.
        OnAppearing();
    }

    protected override void OnAppearing()
    {
        HTTPGetConfigSupplyPoints http = new HTTPGetConfigSupplyPoints();
        http.OnComplete += HttpGetSupplyPoints_OnComplete;
        http.OnError += HttpGetSupplyPoints_OnError;
        http.Execute();
    }

   private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        if (e.Item == null)
            return;

        // The tapped item is cast to SupplyPointItem and passed to the parent before the modal
        // closes.
        pParentPage.SetSupplyPointFilter((SupplyPointItem)e.Item);

        Navigation.PopModalAsync();
    }

    #region [ HTTP ]
    private void HttpGetSupplyPoints_OnComplete(object sender, EventArgs e)
    {
        HTTPGetConfigSupplyPoints conf = (HTTPGetConfigSupplyPoints)sender;

        pSupplyPoints = conf.Result;

        UpdateUI();
    }
    private void HttpGetSupplyPoints_OnError(object sender, EventArgs e)
    {
        DisplayAlert("Errore caricamento", "Non sono riuscito a caricare le informazioni richieste", "OK");
    }
    #endregion
    #endregion
    #region [ METHODS ]
    private void UpdateUI()
    {
        // Binding is marshalled to the main thread, whichever thread raised OnComplete.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            lvSupplyPoins.ItemsSource = pSupplyPoints;
        });
    }
    #endregion
}
