using com.albedex.fendaria.Calendar;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace com.albedex.fendaria.ViewCells
{
    /// <summary>
    /// A day of the dashboard's month grid: the day number on the colour of its booking (BindingContext is a
    /// CalendarDayItem); days of other months are greyed, the selected day is framed. A tap raises Tapped.
    /// </summary>
    public class cellCalendar : ContentView
    {
        public static Page ParentView { get; set; }

        public event EventHandler Tapped;

        readonly Label lblDay;

        public cellCalendar()
        {
            lblDay = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            Content = new Border { Content = lblDay, StrokeThickness = 2, Stroke = Colors.Transparent, Margin = new Thickness(2) };

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Tapped?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is not CalendarDayItem item)
                return;

            lblDay.Text = item.Date.Day.ToString();
            lblDay.TextColor = item.OutOfMonthView ? Colors.LightGray : Colors.Black;
            Content.BackgroundColor = item.Reserved && item.Color != null ? item.Color : Colors.Transparent;
            if (item.Date.Date == item.pDate.Date) Focus(); else LostFocus();
        }

        public new void Focus()
        {
            ((Border)Content).Stroke = Color.FromArgb("#30784C");
        }

        public void LostFocus()
        {
            ((Border)Content).Stroke = Colors.Transparent;
        }
    }
}
