/*
 * The reply to a booking cancellation: a code and its messages.
 */
namespace com.albedex.fendaria.Entities
{
    public class CancelBookingDayLunch
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public string MessageShow { get; set; }
    }
}
