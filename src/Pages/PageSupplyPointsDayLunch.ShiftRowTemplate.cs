/*
 * Builds, in code rather than XAML, the look of one row in the shift list: a bold name, a
 * line with booked places over capacity, and a rounded status badge on the right. Each call
 * creates a new two-row, two-column grid and wraps it in a ViewCell, so every row gets its own
 * controls. Bindings to the row's item fill all of them.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace com.albedex.fendaria.Pages
{
    public partial class PageSupplyPointsDayLunch : ContentPage
    {
        /// <summary>
        /// Holds no state, so each call to LoadDataTemplate returns a new, independent cell.
        /// </summary>
        private sealed class ShiftRowTemplate
        {
            internal object[] parentValues;
            internal PageSupplyPointsDayLunch root;

            /// <summary>
            /// Returns object to match the Func&lt;object&gt; factory that a DataTemplate
            /// constructor takes; the result is always a ViewCell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 10),
                    RowSpacing = 6
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Column 0 takes the remaining width for the name. Column 1 is Auto, so it is as
                // wide as the widest of the arrow and the badge placed in it.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // Supply point description
                var descriptionLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromArgb("#1F2937")
                };
                descriptionLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                // This path is relative to the row's binding context, while the seat bindings
                // below go through its SelectedSupplyPoint property.
                descriptionLabel.SetBinding(Label.TextProperty, "Descrizione");
                Grid.SetRow(descriptionLabel, 0);
                Grid.SetColumn(descriptionLabel, 0);
                grid.Children.Add(descriptionLabel);

                // Starts hidden and shares outer column 1 with the status badge, so while hidden
                // only the badge sets that column's width.
                var arrowImage = new Image
                {
                    HeightRequest = 24,
                    WidthRequest = 24,
                    IsVisible = false,
                    Source = ImageSource.FromFile("freccia_dx_blue.png"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(arrowImage, 0);
                Grid.SetColumn(arrowImage, 1);
                grid.Children.Add(arrowImage);

                // Booked places / capacity
                var seatsGrid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection(
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Star))
                };
                Grid.SetRow(seatsGrid, 1);
                // Spans both outer columns so the seat line runs under the badge column too.
                Grid.SetColumnSpan(seatsGrid, 2);

                var peopleLabel = new Label
                {
                    FontSize = 12,
                    Text = "👥",
                    VerticalOptions = LayoutOptions.Center
                };
                seatsGrid.Children.Add(peopleLabel);

                var bookedLabel = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    FontSize = 14,
                    TextColor = Color.FromArgb("#374151"),
                    VerticalOptions = LayoutOptions.Center
                };
                // With PostiPrenotati 12 the label shows "12 /".
                bookedLabel.SetBinding(Label.TextProperty, new Binding("SelectedSupplyPoint.PostiPrenotati", stringFormat: "{0} /"));
                Grid.SetColumn(bookedLabel, 1);
                seatsGrid.Children.Add(bookedLabel);

                var capacityLabel = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    FontSize = 14,
                    TextColor = Color.FromArgb("#374151"),
                    VerticalOptions = LayoutOptions.Center
                };
                capacityLabel.SetBinding(Label.TextProperty, new Binding("SelectedSupplyPoint.Capacita", stringFormat: "{0} posti"));
                // The column after the booked label, so with Capacita 40 the line reads "👥 12 / 40
                // posti".
                Grid.SetColumn(capacityLabel, 2);
                seatsGrid.Children.Add(capacityLabel);

                grid.Children.Add(seatsGrid);

                // Status badge
                var statusBorder = new Border
                {
                    Padding = new Thickness(6, 2),
                    HorizontalOptions = LayoutOptions.End,
                    Stroke = Brush.White,
                    StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) },
                    StrokeThickness = 1,
                    VerticalOptions = LayoutOptions.Center
                };
                // Colour and text both come from the item, so a change of status restyles the
                // badge through bindings alone.
                statusBorder.SetBinding(VisualElement.BackgroundColorProperty, "StatoColor");
                // Spanning both rows with vertical centring keeps the badge midway between the
                // name and the seat line.
                Grid.SetRowSpan(statusBorder, 2);
                Grid.SetColumn(statusBorder, 1);

                var statusLabel = new Label
                {
                    FontSize = 12,
                    TextColor = Colors.White
                };
                statusLabel.SetBinding(Label.TextProperty, "StatoText");
                statusBorder.Content = statusLabel;

                grid.Children.Add(statusBorder);

                return new ViewCell
                {
                    View = grid
                };
            }
        }
    }
}
