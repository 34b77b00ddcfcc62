/*
 * One entry of the giorniPrenotati array: its Day text and Consumato flag.
 */
namespace com.albedex.fendaria.HTTP
{
    public class DayBookedConfig
    {
        public string Day { get; set; }
        public bool Consumato { get; set; }
    }
}
