/*
 * A day of the list, with its appointments as HTML and its day name and day number ready for
 * display.
 */
using System;
using System.Globalization;

namespace com.albedex.fendaria.Entities
{
    /// <summary>One day of PageCalendar's list.</summary>
    public class CalendarItem
    {
        public DateTime Date { get; set; }
        public string AppointmentsHTML { get; set; }

        public CalendarItem(DateTime date)
        {
            Date = date;
        }

        /// <summary>
        /// The Italian three-letter day name in capitals; a Monday gives "LUN".
        /// </summary>
        public string ShortDayName => Date.ToString("ddd", new CultureInfo("it-IT")).ToUpper();
        public string DayNumber => Date.Day.ToString();
    }
}
