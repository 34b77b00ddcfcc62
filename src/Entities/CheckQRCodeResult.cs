namespace com.albedex.fendaria.Entities
{
    /// <summary>The answer to a virtual badge scan: the badge's owner and the tickets the merchant can apply.</summary>
    public class CheckQRCodeResult
    {
        public int ReturnCode { get; set; }
        public string ReturnDescription { get; set; }
        public ProfileItem Profile { get; set; } = new ProfileItem();
        public List<TicketItem> AvailableTickets { get; set; } = new List<TicketItem>();
    }
}
