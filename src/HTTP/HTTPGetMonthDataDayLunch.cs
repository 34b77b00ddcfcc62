/*
 * Builds the month request from date, then parses the JSON reply into a new BookingOfDayDayLunch
 * with one DayBooked per booked day. Set date before Prepare, and read BookingOfDayDayLunch only
 * after DecodeResponse.
 */
using com.albedex.fendaria.Entities;
using Newtonsoft.Json.Linq;
using System;
using com.albedex.fendaria.Core;
using System.Net.Http;
using System.Globalization;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPGetMonthDataDayLunch : HTTPBase<bool>
    {
        public DateTime date { get; set; }

        public BookingOfDayDayLunch BookingOfDayDayLunch;

        /// <summary>
        /// Always returns true. A reply without a GiorniPrenotati array, or with non-boolean flags,
        /// throws instead.
        /// </summary>
        public override bool DecodeResponse(string Response)
        {
            // Replaced on every call, so a second decode drops the earlier days.
            BookingOfDayDayLunch  = new BookingOfDayDayLunch();

            foreach (JObject item in (JArray)JObject.Parse(Response)["GiorniPrenotati"])
            {
                DayBooked dayBooked = new DayBooked();

                dayBooked.serviceId = (string)item["serviceid"];
                dayBooked.Guid = (string)item["guid"];
                dayBooked.Day = (string)item["day"];
                dayBooked.IdMenu = (string)item["idmenu"];
                dayBooked.IdSupplyPoint = (string)item["idsupplypoint"];
                dayBooked.SupplyPointDescription = (string)item["supplypointdescription"];
                dayBooked.Note= (string)item["note"];

                // A missing flag leaves the field as DayBooked sets it rather than forcing false.
                if (item["Consumato"] != null)
                {
                    dayBooked.Consumato = (bool)item["Consumato"];
                }

                if (item["ConsumoDiretto"] != null)
                {
                    dayBooked.ConsumoDiretto = (bool)item["ConsumoDiretto"];
                }

                BookingOfDayDayLunch.DayBookeds.Add(dayBooked);
            }

            return true;
        }

        public override IHTTPRequest Prepare()
        {
            JSONRequest request = new JSONRequest { ShowLoader = true };

            // The invariant culture makes the date separator a slash, which Replace then strips,
            // leaving eight digits in year, month, day order.
            string dt = date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture).Replace("/","");
            request.URL = ServiceURL.GetMonthDataDayLunch.Replace("{date}", dt);

            return request;
        }
    }
}
