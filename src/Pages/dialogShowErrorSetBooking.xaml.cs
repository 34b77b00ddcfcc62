/*
 * Fills a modal error page from a MessageError and wires its two buttons: the arrow button shows
 * or hides the description and swaps its own icon, and OK pops the page off the modal stack.
 */
using com.albedex.fendaria.HTTP;

namespace com.albedex.fendaria.Pages;

public partial class dialogShowErrorSetBooking : ContentPage
{
    /// <summary>
    /// Starts false, matching the hidden description and down-arrow icon set in the markup; each
    /// arrow tap flips it.
    /// </summary>
    bool pDown;
    public dialogShowErrorSetBooking(MessageError item)
    {
        this.InitializeComponent();
        lblTitle.Text = item.Title;
        lblSubTitle.Text = item.Subtitle;
        lblDesc.Text = item.Description;

        btnOk.Clicked += btnOk_Clicked;
        btnDownUp.Clicked += btnDownUp_Clicked;
    }

    private void btnDownUp_Clicked(object? sender, EventArgs e)
    {
        pDown = !pDown;
        if (pDown)
        {
            btnDownUp.Source = ImageSource.FromFile("icon_arrowup.png");
            lblDesc.IsVisible = true;
        }
        else
        {
            btnDownUp.Source = ImageSource.FromFile("icon_arrowdown.png");
            lblDesc.IsVisible = false;
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }
    private void btnOk_Clicked(object? sender, EventArgs e)
    {
        Navigation.PopModalAsync();
    }
}
