/*
 * Lists thirty days in a row starting today, one CalendarItem each, and rebuilds the list on every
 * appearance so it follows the current date.
 */
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.Pages;

public partial class PageCalendar : ContentPage
{
	List<CalendarItem> CalendarDays;
    public PageCalendar()
	{
		InitializeComponent();
	}

    protected override void OnAppearing()
    {
		CalendarDays = new List<CalendarItem>();
		for(int i = 0; i < 30; i++)
		{
			CalendarDays.Add(new CalendarItem(DateTime.Today.AddDays(i)));
		}
		lvCalendar.ItemsSource = CalendarDays;
    }
}
