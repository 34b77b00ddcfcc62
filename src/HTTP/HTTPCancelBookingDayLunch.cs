/*
 * Cancels a lunch booking by calling the CancelBookingDayLunch URL with its {guid} placeholder
 * replaced by Guid; no body is set. The reply's Code, Message and MessageToShow are copied into
 * CancelBooking.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using Newtonsoft.Json.Linq;
using System;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPCancelBookingDayLunch : HTTPBase<Boolean>
    {
        public string Guid
        {
            get;
            set;
        }

        public CancelBookingDayLunch CancelBooking;

        public override bool DecodeResponse(string Response)
        {
            JObject jrisposta = JObject.Parse(Response);
            CancelBooking = new CancelBookingDayLunch();
            CancelBooking.Code = (string)jrisposta["Code"];
            CancelBooking.Message = (string)jrisposta["Message"];
            CancelBooking.MessageShow = (string)jrisposta["MessageToShow"];
            // Always true once parsing succeeds; callers read the outcome from CancelBooking.Code
            // and its messages.
            return true;
        }

        public override IHTTPRequest Prepare()
        {
            JSONRequest vRequestInfo = new JSONRequest();
            vRequestInfo.ShowLoader = true;
            vRequestInfo.URL = ServiceURL.CancelBookingDayLunch.Replace("{guid}", Guid);
            return vRequestInfo;
        }
    }
}
