/*
 * Builds the visual for one supply-point list row: a ViewCell whose view is a padded, strokeless
 * Border around a white two-column Grid, with the bound label on the left and a fixed-size arrow
 * image on the right. Each call creates new controls, so every cell gets its own instances.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace com.albedex.fendaria.Pages;

public partial class PageSupplyPointsDayLunch : ContentPage
{
    private sealed class SupplyPointRowTemplate
    {
        internal object[] parentValues;
        internal PageSupplyPointsDayLunch root;

        internal object LoadDataTemplate()
        {
            Label label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = new Color(0.1254902f, 0.1254902f, 0.1254902f, 1f)
            };
            // The path is resolved against each row's BindingContext, so items need a Description
            // property.
            label.SetBinding(Label.TextProperty, "Description");

            StackLayout stackLayout = new StackLayout();
            stackLayout.Children.Add(label);

            Image image = new Image
            {
                HeightRequest = 36d,
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("freccia_dx_blue.png"),
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 36d
            };

            Grid grid = new Grid
            {
                Margin = new Thickness(10d, 5d, 10d, 5d),
                BackgroundColor = Colors.White
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The star column gets whatever width the fixed 50-unit arrow column leaves; a
            // 300-unit-wide grid gives the label 250.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50d) });
            Grid.SetColumn(stackLayout, 0);
            grid.Children.Add(stackLayout);
            Grid.SetColumn(image, 1);
            grid.Children.Add(image);

            Border border = new Border
            {
                Padding = new Thickness(4d),
                StrokeThickness = 0d,
                Content = grid
            };

            // The row is returned as object, but it is a ViewCell.
            return new ViewCell { View = border };
        }
    }

    /// <summary>A row of the menu list: the menu's name and its description.</summary>
    private sealed class MenuRowTemplate
    {
        internal object[] parentValues;
        internal PageSupplyPointsDayLunch root;

        internal object LoadDataTemplate()
        {
            Label name = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = new Color(0.1254902f, 0.1254902f, 0.1254902f, 1f)
            };
            name.SetBinding(Label.TextProperty, "Description");

            Label description = new Label { TextColor = Colors.DimGray };
            description.SetBinding(Label.TextProperty, "MenuDescription");

            StackLayout stackLayout = new StackLayout { Margin = new Thickness(0d, 10d) };
            stackLayout.Children.Add(name);
            stackLayout.Children.Add(description);

            return new ViewCell { View = stackLayout };
        }
    }

    /// <summary>A row of the dishes list: one course and its dishes, one of which can be chosen.</summary>
    private sealed class DishGroupRowTemplate
    {
        internal object[] parentValues;
        internal PageSupplyPointsDayLunch root;

        internal object LoadDataTemplate()
        {
            return new MyViewCellOld();
        }
    }
}
