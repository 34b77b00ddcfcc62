/*
 * Builds a supply point from JSON and, when both coordinates are present, a map pin that points
 * back to the item. A click on the pin's info window is passed on as the item's own
 * InfoWindowClicked, with the item as sender. Listeners therefore subscribe to the item rather
 * than to the pin.
 */
using com.albedex.fendaria.MapRender;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json.Linq;

namespace com.albedex.fendaria.Entities
{
    /// <summary>A supply point (EASY_LUNCH store) and, when it has a position, its map pin.</summary>
    public class SupplyPointItem
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Offert { get; set; }
        public CustomPin MapPin { get; set; }

        public event EventHandler InfoWindowClicked;

        public static SupplyPointItem FromJSON(JObject json)
        {
            SupplyPointItem rv = new SupplyPointItem
            {
                ID = (int)json["id"],
                Title = (string)json["title"],
                Description = (string)json["description"],
                Address = (string)json["address"],
                City = (string)json["city"],
                Offert = (string)json["offert"]
            };

            // Nullable casts turn a missing or null coordinate into no value instead of an
            // exception.
            double? lat = (double?)json["latitude"];
            double? lng = (double?)json["longitude"];
            // A single coordinate is not enough; such an item keeps MapPin null.
            if (lat.HasValue && lng.HasValue)
            {
                rv.MapPin = new CustomPin
                {
                    Label = rv.Title,
                    Address = rv.Address,
                    Location = new Location(lat.Value, lng.Value),
                    Name = rv.Title,
                    Offer = rv.Offert,
                    SupplyPointItem = rv
                };
                rv.MapPin.InfoWindowClicked += (s, e) => rv.InfoWindowClicked?.Invoke(rv, EventArgs.Empty);
            }

            return rv;
        }
    }
}
