/*
 * Builds the visual tree for one order row in code: a ViewCell holding a Frame that holds a
 * four-column Grid. LoadDataTemplate first creates every element. It then sets properties on the
 * frame, the grid and its columns, configures each child and adds it to its parent, and last puts
 * the grid in the frame and the frame in the cell. The icon and the word BUONO are fixed, while
 * the two bold labels bind to ValueStr and QtyTotalStr on the cell's binding context. No state is
 * kept between calls, so each call returns a new, independent cell.
 */
using com.albedex.fendaria.Controls;
using com.albedex.fendaria.Services;
namespace com.albedex.fendaria.Pages;

public partial class PageSupplyPointOrders2 : ContentPage, IPageDateRangeFilter, IPageSupplyPointFilter, IPageStateFilter
{
    private sealed partial class OrderRowTemplate
    {
        /// <summary>
        /// Returns the ViewCell as object, and nothing else happens at call time. The values shown
        /// come from the bindings once the list sets the cell's BindingContext to an order.
        /// </summary>
        internal object LoadDataTemplate() {
            // All elements are created first and wired together further down. The four column
            // definitions only take effect after they are added to grid0's collection.
            Microsoft.Maui.Controls.ColumnDefinition col0 = new Microsoft.Maui.Controls.ColumnDefinition();
            
            Microsoft.Maui.Controls.ColumnDefinition col1 = new Microsoft.Maui.Controls.ColumnDefinition();
            
            Microsoft.Maui.Controls.ColumnDefinition col2 = new Microsoft.Maui.Controls.ColumnDefinition();
            
            Microsoft.Maui.Controls.ColumnDefinition col3 = new Microsoft.Maui.Controls.ColumnDefinition();
            
            Microsoft.Maui.Controls.Image img0 = new Microsoft.Maui.Controls.Image();
            
            Microsoft.Maui.Controls.Label lbl0 = new Microsoft.Maui.Controls.Label();
            
            Microsoft.Maui.Controls.StackLayout sl0 = new Microsoft.Maui.Controls.StackLayout();
            
            Microsoft.Maui.Controls.Label lbl1 = new Microsoft.Maui.Controls.Label();
            
            Microsoft.Maui.Controls.StackLayout sl1 = new Microsoft.Maui.Controls.StackLayout();
            
            Microsoft.Maui.Controls.Label lbl2 = new Microsoft.Maui.Controls.Label();
            
            Microsoft.Maui.Controls.StackLayout sl2 = new Microsoft.Maui.Controls.StackLayout();
            
            Microsoft.Maui.Controls.Grid grid0 = new Microsoft.Maui.Controls.Grid();
            
            Microsoft.Maui.Controls.Frame frame0 = new Microsoft.Maui.Controls.Frame();
            
            Microsoft.Maui.Controls.ViewCell viewcell0 = new Microsoft.Maui.Controls.ViewCell();
            
            // The frame is inset 20 on the left and right and leaves 10 below, which separates
            // consecutive cards.
            frame0.SetValue(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness(20, 0, 20, 10));
            
            frame0.SetValue(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new Microsoft.Maui.Thickness(0, 0, 0, 1));
            
            // The corner radius is a float, and the white grid inside gives the card its colour.
            frame0.SetValue(Microsoft.Maui.Controls.Frame.CornerRadiusProperty, 10f);
            
            frame0.SetValue(Microsoft.Maui.Controls.Frame.HasShadowProperty, false);
            
            // The card asks for a fixed height of 45, so longer text is not given extra rows.
            frame0.SetValue(Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 45d);
            
            frame0.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
            
            // For example, in a list 400 wide the frame is 360 wide after its 20 and 20 margins,
            // and the grid is 340 after its own 10 and 10.
            grid0.SetValue(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness(10, 5, 10, 5));
            
            grid0.SetValue(Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, Microsoft.Maui.Graphics.Colors.White);
            
            // Columns get their index from the order in which they are added, so col0 to col3
            // become indices 0 to 3, which the Grid.Column values below refer to. With the
            // 340-wide grid above, the star column gets 340 - 50 - 70 - 70 = 150.
            col0.SetValue(Microsoft.Maui.Controls.ColumnDefinition.WidthProperty, new Microsoft.Maui.GridLength(50d));
            ((Microsoft.Maui.Controls.DefinitionCollection<Microsoft.Maui.Controls.ColumnDefinition>)grid0.GetValue(Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty)).Add(col0);
            
            col1.SetValue(Microsoft.Maui.Controls.ColumnDefinition.WidthProperty, Microsoft.Maui.GridLength.Star);
            ((Microsoft.Maui.Controls.DefinitionCollection<Microsoft.Maui.Controls.ColumnDefinition>)grid0.GetValue(Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty)).Add(col1);
            
            col2.SetValue(Microsoft.Maui.Controls.ColumnDefinition.WidthProperty, new Microsoft.Maui.GridLength(70d));
            ((Microsoft.Maui.Controls.DefinitionCollection<Microsoft.Maui.Controls.ColumnDefinition>)grid0.GetValue(Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty)).Add(col2);
            
            col3.SetValue(Microsoft.Maui.Controls.ColumnDefinition.WidthProperty, new Microsoft.Maui.GridLength(70d));
            ((Microsoft.Maui.Controls.DefinitionCollection<Microsoft.Maui.Controls.ColumnDefinition>)grid0.GetValue(Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty)).Add(col3);
            
            // The icon sits in the fixed 50-wide column. Its 36-by-36 request fits the width, and
            // it is centred across the column and aligned to the top.
            img0.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 0);
            
            img0.SetValue(Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 36d);
            
            img0.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
            
            // Loaded by file name from the app's bundled images, and the same image is used on
            // every row.
            img0.SetValue(Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile("orders1.png"));
            
            img0.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Start);
            
            img0.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 36d);
            grid0.Children.Add(img0);
            
            // The text goes in the star column, so it takes whatever width the two fixed 70-wide
            // columns leave.
            sl0.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
            
            sl0.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
            
            lbl0.SetValue(Microsoft.Maui.Controls.Label.FontSizeProperty, Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Medium, typeof(Microsoft.Maui.Controls.Label) ));
            
            lbl0.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.FillAndExpand);
            
            lbl0.SetValue(Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Start);
            
            // This text is constant, and it is the only label with no binding and no bold.
            lbl0.SetValue(Microsoft.Maui.Controls.Label.TextProperty, "BUONO");
            
            // The channels are 32/255 each at full opacity, a dark grey.
            lbl0.SetValue(Microsoft.Maui.Controls.Label.TextColorProperty, new Microsoft.Maui.Graphics.Color(0.1254902f, 0.1254902f, 0.1254902f, 1f));
            
            lbl0.SetValue(Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Center);
            sl0.Children.Add(lbl0);
            grid0.Children.Add(sl0);
            
            // Column 2 holds the order value, centred within its fixed width of 70.
            sl1.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 2);
            
            sl1.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
            
            lbl1.SetValue(Microsoft.Maui.Controls.Label.FontAttributesProperty, Microsoft.Maui.Controls.FontAttributes.Bold);
            
            lbl1.SetValue(Microsoft.Maui.Controls.Label.FontSizeProperty, Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Medium, typeof(Microsoft.Maui.Controls.Label) ));
            
            lbl1.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.FillAndExpand);
            
            lbl1.SetValue(Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Center);
            
            // The binding path is looked up on the row's binding context at run time, and the
            // label shows whatever ValueStr holds, already formatted as text.
            lbl1.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("ValueStr"));
            
            // The channels are 48, 120 and 76 out of 255, a green that the quantity label below
            // uses too.
            lbl1.SetValue(Microsoft.Maui.Controls.Label.TextColorProperty, new Microsoft.Maui.Graphics.Color(0.1882353f, 0.47058824f, 0.29803923f, 1f));
            
            lbl1.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
            sl1.Children.Add(lbl1);
            grid0.Children.Add(sl1);
            
            // Column 3 holds the total quantity and is styled the same way as the value column, so
            // the two numbers line up as a pair.
            sl2.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 3);
            
            sl2.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
            
            lbl2.SetValue(Microsoft.Maui.Controls.Label.FontAttributesProperty, Microsoft.Maui.Controls.FontAttributes.Bold);
            
            lbl2.SetValue(Microsoft.Maui.Controls.Label.FontSizeProperty, Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Medium, typeof(Microsoft.Maui.Controls.Label) ));
            
            lbl2.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.FillAndExpand);
            
            lbl2.SetValue(Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Center);
            
            // This works the same way as the ValueStr binding above, reading the text of
            // QtyTotalStr from the same context.
            lbl2.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("QtyTotalStr"));
            
            lbl2.SetValue(Microsoft.Maui.Controls.Label.TextColorProperty, new Microsoft.Maui.Graphics.Color(0.1882353f, 0.47058824f, 0.29803923f, 1f));
            
            lbl2.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
            sl2.Children.Add(lbl2);
            grid0.Children.Add(sl2);
            
            // The grid becomes the frame's only content, and only after all of its children have
            // been added.
            frame0.SetValue(Microsoft.Maui.Controls.ContentView.ContentProperty, grid0);
            
            // The frame becomes the cell's view, so the list row contains the card with its
            // margins.
            viewcell0.View = frame0;
            // A new cell is returned on every call, so rows never share elements.
            return viewcell0;
        }
    }
}
