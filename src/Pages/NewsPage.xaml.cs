/*
 * Lists the news items held in Core.APPWorkSpace.News, re-reading them each time the page appears.
 * Tapping an item stores it in NewsDetailPage.SelectedNews and then pushes a new detail page.
 */
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.Pages;


public partial class NewsPage : ContentPage
{
    List<NewsItem> News;

    public NewsPage()
	{
        NavigationPage.SetHasNavigationBar(this, false);

        InitializeComponent();
		AttachEvents();
	}

    public void AttachEvents()
    {
        lstNews.ItemTapped += lstNews_ItemTapped;

        imgBack.Clicked += ImgBack_Clicked;
    }

    private void ImgBack_Clicked(object sender, EventArgs e)
    {
        Navigation.PopAsync(); 
    }

    void lstNews_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        if (e.Item != null)
        {
            // The item goes through a static property, so it is set before the detail page is
            // created.
            NewsDetailPage.SelectedNews = (NewsItem)e.Item;

            Navigation.PushAsync(new NewsDetailPage());
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Reassigned on every appearance, including returns from the detail page.
        News = Core.APPWorkSpace.News;

        lstNews.ItemsSource = News;
    }
}
