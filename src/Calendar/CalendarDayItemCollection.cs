using System.Collections.Generic;

namespace com.albedex.fendaria.Calendar
{
    /// <summary>The days of the grid in order, one for each cell.</summary>
    public class CalendarDayItemCollection : List<CalendarDayItem>
    {
    }
}
