/*
 * Shows a supply point's news in a modal page, either all of it or only the items still to be
 * read, and lets the user open attachments and mark items as read. Marking sends an HTTP request,
 * and its completion handler flags the matching item as read, removes it from the list and closes
 * the page once no items remain.
 */
using com.albedex.fendaria.Entities;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Web;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.HTTP;

namespace com.albedex.fendaria.Pages;

public partial class dialogSupplyPointNews : ContentPage
{
    private NewsItem _newsSelected;

    public ObservableCollection<NewsItem> News { get; set; }

    public ICommand AttachmentCommand { get; }

    public dialogSupplyPointNews(SupplyPointDayLunch supplyPoint, bool onlyToRead)
    {
        InitializeComponent();

        this.BindingContext = this;

        News = new ObservableCollection<NewsItem>();
        for (int a = 0; a < supplyPoint.News.Count; a++)
        {
            if (onlyToRead)
            {
                // In the to-read mode, items whose ID is not in NewsToRead are skipped, and kept
                // items get ToRead set on the supply point's own NewsItem object.
                if (!supplyPoint.NewsToRead.Contains(supplyPoint.News[a].ID)) continue;

                supplyPoint.News[a].ToRead = true;
            }

            News.Add(supplyPoint.News[a]);
        }

        NewsCollection.ItemsSource = News;

        AttachmentCommand = new Command<string>(async (url) =>
        {
            if (string.IsNullOrWhiteSpace(url))
                return;

            try
            {
                // The bound URL is URL-decoded before the Uri is built, so a malformed address or
                // a failed launch shows an alert instead of throwing.
                await Launcher.Default.OpenAsync(new Uri(HttpUtility.UrlDecode(url)));
            }
            catch
            {
                await DisplayAlert("Errore", "Impossibile aprire l'allegato.", "OK");
            }
        });
    }

    private async void BtnClose_Clicked(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }

    private void BtnMarkAsRead_Clicked(object sender, EventArgs e)
    {
        var button = sender as Button;
        if (button == null) return;

        var newsItem = button.CommandParameter as NewsItem;
        if (newsItem == null) return;

        _newsSelected = newsItem;

        StartHTTPSetReadNews(newsItem);
    }

    private void StartHTTPSetReadNews(NewsItem selectedNews)
    {
        HTTPSetReadNews request = new HTTPSetReadNews();
        request.UserID = APPWorkSpace.userLogged.userID;
        request.NewsID=selectedNews.ID.ToString();
        request.OnComplete += requestSetReadNews_OnComplete;
        request.Execute();
    }

    void requestSetReadNews_OnComplete(object sender, EventArgs e)
    {
        // Finds the item by comparing the request's NewsID string with each ID's string form, and
        // falls back to the most recently clicked item if none matches.
        _newsSelected = News.FirstOrDefault(n => n.ID.ToString() == ((HTTPSetReadNews)sender).NewsID) ?? _newsSelected;
        _newsSelected.IsReaded = true;
        _newsSelected.ToRead = false;
        News.Remove(_newsSelected);
        // Closes the modal once every shown item has been marked as read.
        if (News.Count == 0)
        {
            this.Navigation.PopModalAsync();
        }
    }
}
