/*
 * Builds, in code, the row template for the order list: a framed grid with a fixed icon column, a
 * stretching column of four stacked detail labels, and a column for the amount. Every label binds
 * by property name to the row's data item, so the template reads DateStr, ProfileNumeroMatricola,
 * ProfileFullname, Location and ValueStr from whatever object the list sets as the cell's binding
 * context. CreateDetailLabel gives the four detail lines the same alignment and binding setup, and
 * the cell factory is static, so it keeps no page state.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace com.albedex.fendaria.Pages
{
    public partial class PageSupplyPointOrders2 : ContentPage, IPageDateRangeFilter, IPageSupplyPointFilter, IPageStateFilter
    {
        private static ViewCell CreateOrderItemCell()
        {
            var grid = new Grid
            {
                Margin = new Thickness(10, 5, 10, 5),
                BackgroundColor = Colors.White
            };
            // The 50-unit column leaves room around the 36-unit icon, Star takes what is left, and
            // Auto sizes the last column to the amount text, so a long amount narrows the details
            // column.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var icon = new Image
            {
                HeightRequest = 36,
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("orders1.png"),
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 36
            };
            Grid.SetColumn(icon, 0);
            grid.Children.Add(icon);

            var details = new StackLayout { Spacing = 0 };
            // Grid.SetColumn only sets an attached property, so it may run before the child is
            // added to the grid.
            Grid.SetColumn(details, 1);
            details.Children.Add(CreateDetailLabel("DateStr", NamedSize.Small, Color.FromRgb(80, 80, 80)));
            details.Children.Add(CreateDetailLabel("ProfileNumeroMatricola", NamedSize.Medium, Color.FromRgb(32, 32, 32)));
            details.Children.Add(CreateDetailLabel("ProfileFullname", NamedSize.Medium, Color.FromRgb(32, 32, 32)));
            details.Children.Add(CreateDetailLabel("Location", NamedSize.Medium, Color.FromRgb(32, 32, 32)));
            grid.Children.Add(details);

            var value = new Label
            {
                Margin = new Thickness(0, 0, 10, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromRgb(48, 120, 76),
                VerticalOptions = LayoutOptions.Center
            };
            // Binding paths are plain strings, so renaming a property on the item leaves the label
            // blank instead of failing to compile.
            value.SetBinding(Label.TextProperty, new Binding("ValueStr"));
            Grid.SetColumn(value, 2);
            grid.Children.Add(value);

            var frame = new Frame
            {
                Margin = new Thickness(20, 0, 20, 10),
                Padding = new Thickness(0, 0, 0, 1),
                CornerRadius = 10,
                HasShadow = false,
                VerticalOptions = LayoutOptions.Center,
                Content = grid
            };

            return new ViewCell { View = frame };
        }

        private static Label CreateDetailLabel(string path, NamedSize size, Color textColor)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(size, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = textColor
            };
            label.SetBinding(Label.TextProperty, new Binding(path));
            return label;
        }
    }
}
