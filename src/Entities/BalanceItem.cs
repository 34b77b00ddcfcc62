/*
 * Holds a balance and an active flag that Json.NET reads from the IsActive and balance keys.
 */
using Newtonsoft.Json;

namespace com.albedex.fendaria.Entities
{
    public class BalanceItem
    {
        [JsonProperty("IsActive")]
        public bool Active { get; set; }

        [JsonProperty("balance")]
        public double Balance { get; set; }
    }
}
