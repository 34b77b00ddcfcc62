/*
 * Builds one row of the SPID choice list as a ViewCell: an image bound to Img beside a medium-size
 * label bound to Name, both resolved against the row's item.
 */
#pragma warning disable
namespace com.albedex.fendaria.Pages
{
    public partial class PageLoginDayLunch : global::Microsoft.Maui.Controls.ContentPage
    {
        private static object? LoadSpidRowTemplate() {
            var grid = new global::Microsoft.Maui.Controls.Grid();
            var cell = new global::Microsoft.Maui.Controls.ViewCell();
            // Two default star columns split the row width evenly, so the image and the name each
            // get half.
            grid.ColumnDefinitions.Add(new global::Microsoft.Maui.Controls.ColumnDefinition());
            grid.ColumnDefinitions.Add(new global::Microsoft.Maui.Controls.ColumnDefinition());
            {
                var image = new global::Microsoft.Maui.Controls.Image();
                image.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 0);
                image.SetBinding(global::Microsoft.Maui.Controls.Image.SourceProperty, new global::Microsoft.Maui.Controls.Binding("Img"));
                grid.Children.Add(image);
            }
            {
                var label = new global::Microsoft.Maui.Controls.Label();
                label.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
                // The named Medium size is looked up for the label's own type, the same as
                // typeof(Label) here.
                label.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, global::Microsoft.Maui.Controls.Device.GetNamedSize(global::Microsoft.Maui.Controls.NamedSize.Medium, label.GetType()));
                label.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("Name"));
                label.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
                grid.Children.Add(label);
            }
            // Every call builds a new grid and cell, so rows never share views.
            cell.View = grid;
            return cell;
        }
    }
}
#pragma warning restore
