/*
 * Builds an order from the server's JSON and formats its date, amount and count for display.
 */
using Newtonsoft.Json.Linq;

namespace com.albedex.fendaria.Entities
{
    /// <summary>An EASY_LUNCH order (a meal paid with tickets): the employee's and the supply point's archive.</summary>
    public class OrderItem
    {
        public DateTime Date { get; set; }
        public string Location { get; set; }
        public double Value { get; set; }
        public int Qty { get; set; }
        public int QtyTotal { get; set; }
        public string State { get; set; }
        public string ProfileNumeroMatricola { get; set; }
        public string ProfileFullname { get; set; }

        public string DateStr => Date.ToString("dd/MM/yyyy HH:mm");
        /// <summary>
        /// Two decimals with thousands grouping, using the current culture's separators: 1234.5
        /// gives "1,234.50 €" under an English culture.
        /// </summary>
        public string ValueStr => Value.ToString("#,##0.00") + " €";
        public string QtyTotalStr => "x " + QtyTotal;

        public static OrderItem FromJSON(JObject json)
        {
            // The profile object may be absent; in that case the badge number and the full name
            // stay null.
            JObject profile = json["profile"] as JObject;
            return new OrderItem
            {
                Date = (DateTime)json["date"],
                Location = (string)json["location"],
                Value = (double)json["value"],
                Qty = (int)json["qty"],
                State = (string)json["state"],
                ProfileNumeroMatricola = (string)profile?["numeroMatricola"],
                ProfileFullname = profile == null ? null : (string)profile["name"] + " " + (string)profile["surname"]
            };
        }
    }
}
