/*
 * Holds the result of a lunch booking as filled by HTTPSetBookingDayLunch.DecodeResponse from the
 * server reply, including an optional structured error message.
 */
using System;
using com.albedex.fendaria.HTTP;
using Newtonsoft.Json;

namespace com.albedex.fendaria.Entities
{
    public class BookingDayLunch
    {
        public bool Code { get; set; }
        public string Guid { get; set; }
        public string Message { get; set; }

        public string MessageShow { get; set; }

        public MessageError MessageShowError { get; set; }

        public bool SeatsNotAvailable { get; set; }
    }
}
