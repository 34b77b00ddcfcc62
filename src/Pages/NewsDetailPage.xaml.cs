/*
 * Shows one news item that is held in a static field and set before the page appears. When the
 * page appears it fills in the title, the date and the attachments panel. It wraps the item's
 * decoded HTML in a styled page for the WebView and, if the item is unread, reports it as read to
 * the server. When the server confirms, the item is removed from the shared to-read list and
 * marked read in the shared news list. Web links tapped inside the WebView open in the system
 * browser.
 */
using com.albedex.comunicapp;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using Microsoft.Maui.Controls;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Input;

namespace com.albedex.fendaria.Pages;

public partial class NewsDetailPage : ContentPage
{

    /// <summary>
    /// Must be set before the page appears, because OnAppearing and the read-confirmation handler
    /// both dereference it without a null check.
    /// </summary>
    public static NewsItem SelectedNews;

    /// <summary>
    /// A new command is built on each property read, and its string parameter is the URL passed to
    /// FileManager.OpenBrowser.
    /// </summary>
    public ICommand AttachmentCommand => new Command<string>(async (url) => await FileManager.OpenBrowser(url));
    
    public NewsDetailPage()
	{

        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();
        AttachEvents();

	}
	private void AttachEvents()
	{
        lblText.Navigating += lblText_Navigating;
        imgBack.Clicked += ImgBack_Clicked;
    }

    private void ImgBack_Clicked(object sender, EventArgs e)
    {
        this.Navigation.PopAsync();
    }

    private async void lblText_Navigating(object sender, WebNavigatingEventArgs e)
	{
        // Only URLs beginning with "http", which includes "https", are cancelled and handed to the
        // system browser; other schemes navigate inside the WebView as usual.
        if(e.Url.StartsWith("http") == true)
        {
            e.Cancel = true;
            await Browser.OpenAsync(e.Url, BrowserLaunchMode.SystemPreferred);
        }
    }

    private async void BtnDownload_Clicked(object sender, EventArgs e)
    {
        await FileManager.OpenBrowser(SelectedNews.ContentURL);
    }

    private byte[] DownloadFileFromUrl(string url)
	{
        var request = WebRequest.Create(url);
        var response = request.GetResponse();
        return Utils.ReadFully(response.GetResponseStream(), response.ContentLength);
    }
    #region request


    private void StartHTTPSetReadNews()
    {
        HTTPSetReadNews request = new HTTPSetReadNews()
        {
            UserID = APPWorkSpace.userLogged.userID ,
            NewsID = SelectedNews.ID.ToString(),
        };
        request.OnComplete += requestSetReadNews_OnComplete;
        request.Execute();
    }

    void requestSetReadNews_OnComplete(object sender, EventArgs e)
    {
        // Local state changes only on a positive reply, so an unread item is reported again the
        // next time the page appears.
        if((sender as HTTPSetReadNews).NewsReaded == true)
        {
            APPWorkSpace.NewsToRead.Remove(SelectedNews.ID);
            // First throws if no item in News has the selected ID.
            APPWorkSpace.News.Where(x => x.ID == SelectedNews.ID).First().IsReaded = true;
        }
    }
    #endregion
    protected override void OnAppearing()
	{
        base.OnAppearing();
        // The request runs on its own, and the page is filled regardless of its outcome.
        if (SelectedNews.IsReaded == false)
		{
            StartHTTPSetReadNews();
        }

        lblTitle.Text = SelectedNews.Title;
        if (SelectedNews.Attachments != null && SelectedNews.Attachments.Count > 0)
        {

            AttachmentsPanel.IsVisible = true;
            AttachmentsPanel.BindingContext = SelectedNews;



        }
        // Only the exact single-quoted attribute is removed, and this happens before decoding, so
        // an HTML-encoded form of it is not matched.
        string html = System.Web.HttpUtility.HtmlDecode(SelectedNews.HtmlText.Replace("target='_blank'",""));

        string htmlStyle = @"
<!DOCTYPE html>
<html>
<head>
    <meta name='viewport' content='width=device-width, initial-scale=1.0'>
    <style>
        body {
            font-size: 18px; /* Dimensione del font */
            line-height: 1.6; /* Altezza della linea per migliorare la leggibilità */
            margin: 0;
            padding: 0;
            overflow-y: scroll;
        }
    </style>
</head>
<body>
    " + html + @"
</body>
</html>";
       
        NewContent newContent  = new NewContent();
        newContent.Html = htmlStyle;

        ///CONTENT RAPPRESENTA L'HTML

        MainThread.BeginInvokeOnMainThread(() =>
        {
             // The WebView source is assigned on the main thread.
             lblText.Source = new HtmlWebViewSource() { Html = newContent.Html };
        });

        lblDate.Text = "pubblicato il " + SelectedNews.PublishingDateSTR;
	}

	public async Task OpenBrowser(Uri uri)
	{
		try
		{
			// Any exception is caught and dropped, so callers never see a failure to open the
			// browser.
			await Browser.OpenAsync(uri, BrowserLaunchMode.External);
		}
		catch (Exception ex)
		{

		}
	}

}
