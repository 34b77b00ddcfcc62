/*
 * Holds a news item as deserialized from JSON and derives its display text, dates and colours from
 * it. Read items are dimmed through Opacity and the two colour properties.
 */
using Newtonsoft.Json.Linq;

namespace com.albedex.fendaria.Entities
{
    /// <summary>A DAY_LUNCH news item (of the site or of a supply point), as the server sends it.</summary>
    public class NewsItem
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string HtmlText { get; set; }
        public DateTime PublishingDate { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
        public string ContentURL { get; set; }
        public bool IsReaded { get; set; }
        public bool ToRead { get; set; }
        public List<NewsAttachment> Attachments { get; set; } = new List<NewsAttachment>();

        public string PublishingDateSTR => PublishingDate.ToString("dd/MM/yyyy");
        /// <summary>
        /// Either bound may be missing: with only ValidTo set the text starts with " al ", and with
        /// neither bound it is empty.
        /// </summary>
        public string ValidityText => (ValidFrom == null ? "" : "Valido dal " + ValidFrom.Value.ToString("dd/MM/yyyy"))
            + (ValidTo == null ? "" : " al " + ValidTo.Value.ToString("dd/MM/yyyy"));
        /// <summary>
        /// HTML entities in the text are decoded, and the result is wrapped in a page with a
        /// device-width viewport; null text gives an empty body.
        /// </summary>
        public string HtmlTextCompatibilyWithIOS =>
            "<html><head><meta name='viewport' content='width=device-width, initial-scale=1.0'></head><body>"
            + System.Web.HttpUtility.HtmlDecode(HtmlText ?? "") + "</body></html>";
        public double Opacity => IsReaded ? 0.6 : 1;
        public Color TitleColor => IsReaded ? Colors.DimGray : Colors.Black;
        public Color DateColor => IsReaded ? Colors.DimGray : Colors.Gray;

        public static List<NewsItem> FromJArray(JArray array)
        {
            // Maps the JSON keys to the properties by name through Newtonsoft's ToObject.
            return array.ToObject<List<NewsItem>>();
        }
    }

    public class NewsAttachment
    {
        public string Key { get; set; }
        public string Url { get; set; }
    }
}
