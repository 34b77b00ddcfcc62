/*
 * Holds a list of booked days, each describing one booking with its service, menu, supply point,
 * note and two consumption flags.
 */
using System;
using System.Collections.Generic;
using com.albedex.fendaria.HTTP;
using Newtonsoft.Json;

namespace com.albedex.fendaria.Entities
{
    public class BookingOfDayDayLunch
    {
        /// <summary>
        /// Created with the object, so callers can add entries without a null check.
        /// </summary>
        public List<DayBooked> DayBookeds = new List<DayBooked>();
    }

    public class DayBooked
    {
        public string serviceId { get; set; }
        public string Guid { get; set; }
        public string Day { get; set; }
        public string IdMenu { get; set; }
        public string IdSupplyPoint { get; set; }

        public string SupplyPointDescription { get; set; }

        public string Note { get; set; }
        public bool Consumato { get; set; }
        public bool ConsumoDiretto { get; set; }
    }
}
