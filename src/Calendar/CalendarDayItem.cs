using System;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace com.albedex.fendaria.Calendar
{
    /// <summary>One day of the dashboard's month grid (a cellCalendar's BindingContext).</summary>
    public class CalendarDayItem
    {
        public DateTime Date { get; set; }
        /// <summary>The day selected on the calendar when the grid was built.</summary>
        public DateTime pDate { get; set; }
        public bool IsEnabled { get; set; }
        public bool OutOfMonthView { get; set; }
        public Color Color { get; set; }
        public bool Reserved { get; set; }
        public bool ReservedLunch { get; set; }
        public bool ReservedDinner { get; set; }
        public List<string> ReservedIDs { get; set; }
    }
}
