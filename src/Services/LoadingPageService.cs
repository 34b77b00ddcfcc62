using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace com.albedex.fendaria
{
    /// <summary>
    /// The loading indicator: while a request with ShowLoader runs, the page on screen shows a veil
    /// with a running ActivityIndicator (loadingIndicator) and the label "Caricamento..." (lblLoading)
    /// over its own content; HideLoadingPage gives the page its content back.
    /// </summary>
    public class LoadingPageService : Services.ILodingPageService
    {
        ContentPage _page;
        View _content;
        Grid _layer;

        public void ShowLoadingPage()
        {
            if (_page != null)
                return;

            var page = CurrentPage(Application.Current?.MainPage) as ContentPage;
            if (page == null || page.Content == null)
                return;

            _page = page;
            _content = page.Content;
            page.Content = null;

            var loadingIndicator = new ActivityIndicator { StyleId = "loadingIndicator", AutomationId = "loadingIndicator", IsRunning = true, Color = Color.FromArgb("#268A60") };
            var lblLoading = new Label { StyleId = "lblLoading", AutomationId = "lblLoading", Text = "Caricamento...", TextColor = Colors.White, HorizontalOptions = LayoutOptions.Center };
            _layer = new Grid();
            _layer.Add(_content);
            _layer.Add(new Grid
            {
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.4),
                Children =
                {
                    new VerticalStackLayout
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Spacing = 10,
                        Children = { loadingIndicator, lblLoading }
                    }
                }
            });
            page.Content = _layer;
        }

        public void HideLoadingPage()
        {
            if (_page == null)
                return;

            _layer.Remove(_content);
            if (_page.Content == _layer)
                _page.Content = _content;
            _page = null;
            _content = null;
            _layer = null;
        }

        /// <summary>The page the user sees: the top modal page, else the shown page inside menus and navigation.</summary>
        static Page CurrentPage(Page page)
        {
            if (page == null)
                return null;
            if (page.Navigation.ModalStack.Count > 0)
                page = page.Navigation.ModalStack[page.Navigation.ModalStack.Count - 1];

            while (true)
            {
                if (page is FlyoutPage flyout)
                    page = flyout.Detail;
                else if (page is NavigationPage navigation && navigation.CurrentPage != null)
                    page = navigation.CurrentPage;
                else if (page is TabbedPage tabbed && tabbed.CurrentPage != null)
                    page = tabbed.CurrentPage;
                else
                    return page;
            }
        }
    }
}
