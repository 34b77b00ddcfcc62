/*
 * Builds, in code, the view tree for one list row and returns it as a ViewCell. The row is a white
 * grid card with the bold description in a stretching left column and an arrow image in a fixed
 * right column, wrapped in a padded Border. The text comes from a binding, so each cell shows the
 * item it is bound to.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace com.albedex.fendaria.Pages;

public partial class PageLoginDayLunch : ContentPage
{
    private sealed partial class SiteRowTemplate
    {
        internal object LoadDataTemplate()
        {
            // Star width takes all space the 50-unit second column leaves.
            ColumnDefinition descriptionColumn = new ColumnDefinition
            {
                Width = GridLength.Star
            };
            ColumnDefinition arrowColumn = new ColumnDefinition
            {
                Width = new GridLength(50.0, GridUnitType.Absolute)
            };
            // Text color is a dark gray, each channel 0.1254902, about 32 of 255.
            Label descriptionLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = new Color(0.1254902f, 0.1254902f, 0.1254902f, 1f),
                VerticalOptions = LayoutOptions.Center
            };
            // The path resolves against the cell's binding context, the row's item.
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Descrizione"));
            StackLayout descriptionStack = new StackLayout
            {
                Children = { descriptionLabel }
            };
            Grid.SetColumn(descriptionStack, 0);
            // A 36-unit image leaves 14 spare units in the 50-unit column, split by centering.
            Image arrowImage = new Image
            {
                HeightRequest = 36.0,
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("freccia_dx_blue.png"),
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 36.0
            };
            Grid.SetColumn(arrowImage, 1);
            Grid card = new Grid
            {
                Margin = new Thickness(10.0, 5.0, 10.0, 5.0),
                BackgroundColor = Colors.White,
                ColumnDefinitions = { descriptionColumn, arrowColumn },
                Children = { descriptionStack, arrowImage }
            };
            // Zero stroke draws no outline; the Border only adds 4 units of padding around the
            // card.
            Border border = new Border
            {
                Padding = new Thickness(4.0),
                StrokeThickness = 0.0,
                Content = card
            };
            // Each call creates new views, so rows never share controls.
            return new ViewCell
            {
                View = border
            };
        }
    }
}
