/*
 * Books a lunch. Prepare posts the user code, service, date, chosen dishes, supply point, menu,
 * note and optional shift as JSON, and DecodeResponse stores the server's answer in the booking
 * field. dishes has to be set before Prepare, and booking holds the outcome after decoding,
 * because the method's own return value is always true.
 */
using System;
using System.Collections.Generic;

using System.Net.Http;
using Newtonsoft.Json.Linq;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPSetBookingDayLunch : HTTPBase<bool>
    {
        /// <summary>
        /// A new object replaces this on every decode.
        /// </summary>
        public BookingDayLunch booking;
        public string ServiceId { get; set; }
        public List<string> dishes { get; set; }
        public int? TurnoID { get; set; }
        public int SupplyPointID { get; set; }
        public int IdMenu { get; set; }
        public string Date { get; set; }

        public string Note { get; set; }

        public override bool DecodeResponse(string Response)
        {
            JObject res = JObject.Parse(Response);

            booking = new BookingDayLunch();
            // The bool cast throws if Code is missing, while the string casts give null for
            // missing keys.
            booking.Code = (bool)res["Code"];
            booking.Guid = (string)res["Guid"];
            booking.Message = (string)res["Message"];
            booking.MessageShow = (string)res["MessageToShow"];
            // The error block is read only when it is present. Its Titolo, Sottotitolo and
            // Descrizione keys map to title, subtitle and description.
            if (res["MessageToShowError"] != null)
            {
                booking.MessageShowError = new MessageError
                {
                    Title = (string)res["MessageToShowError"]["Titolo"],
                    Subtitle = (string)res["MessageToShowError"]["Sottotitolo"],
                    Description = (string)res["MessageToShowError"]["Descrizione"],
                };
            }
            if (res["SeatsNotAvailable"] != null)
            {
                booking.SeatsNotAvailable =(bool)res["SeatsNotAvailable"];
            }

            return true;
        }

        public override IHTTPRequest Prepare()
        {
            JSONRequest rv = new JSONRequest()
            {
                ShowLoader = true,
                URL = ServiceURL.SetBookingDaylunch,
                Method = Method.Post
            };

            JObject payload = new JObject();
           
            payload["CodeUser"] = ServiceURL.userId;
            payload["ServiceId"] = ServiceId;
            payload["CurrentDate"] = Date;
            JArray piattiJson = new JArray();
            // Throws if dishes is null. An empty list sends an empty Piatti array.
            for(int i = 0; i < dishes.Count; i++)
            {
                piattiJson.Add(dishes[i]);
            }
            payload["Piatti"] = piattiJson;
            payload["SupplyPointId"] = SupplyPointID;
            payload["IdMenu"] = IdMenu;
            
            // A null or empty note is sent as an empty string, never as null.
            if(!string.IsNullOrEmpty(Note))
            {
                payload["Note"] = Note;
            }
            else
            {
                payload["Note"] = "";
            }

            // A null TurnoID is sent as a JSON null.
            payload["turnoId"] = TurnoID;
            rv.Parameters = payload.ToString();
            return rv;
        }

    }
}
