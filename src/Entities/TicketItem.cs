using Newtonsoft.Json.Linq;

namespace com.albedex.fendaria.Entities
{
    /// <summary>A meal ticket of an EASY_LUNCH user (config and badge scan).</summary>
    public class TicketItem
    {
        public string ID { get; set; }
        public string Description { get; set; }

        public static TicketItem FromJSON(JObject json)
        {
            return new TicketItem
            {
                ID = (string)json["id"],
                Description = (string)json["description"]
            };
        }
    }
}
