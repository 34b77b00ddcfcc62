/*
 * Indexes the grid's days by date alone, stripping the time of day both when adding and when
 * looking up.
 */
using System;
using System.Collections.Generic;

namespace com.albedex.fendaria.Calendar
{
    /// <summary>The days of the grid by date.</summary>
    public class CalendarDayItemGroups : Dictionary<DateTime, CalendarDayItem>
    {
        public bool ContainsDate(DateTime date)
        {
            return ContainsKey(date.Date);
        }

        public void AddItem(CalendarDayItem item)
        {
            // Replaces any item already stored for that date.
            this[item.Date.Date] = item;
        }
    }
}
